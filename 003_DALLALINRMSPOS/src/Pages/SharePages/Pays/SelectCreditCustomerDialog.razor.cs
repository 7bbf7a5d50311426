/*
 * Lists the credit customers passed in by the caller, highest remaining credit first, showing
 * name, masked phone, credit limit, pending amount and remaining amount for each. Only customers
 * whose remaining credit is above zero get a select button, and pressing it closes the dialog with
 * that customer as the result. The header close button and the footer cancel button close the
 * dialog without passing a customer. CreditPaySearchCustomerDialog opens this dialog when a search
 * returns more than one customer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

/// <summary>
/// 选择挂账客户弹窗
/// </summary>
public class SelectCreditCustomerDialog : BaseDialog<CreditCustomerListViewModel>
{
    /// <summary>
    /// Scoped-style attribute added to every element and also written inline in the markup strings,
    /// so the component's isolated CSS matches all of them; any new element needs it too.
    /// </summary>
    private const string Scope = "b-qf6bly2j4h";

    /// <summary>
    /// 可选的挂账客户列表
    /// </summary>
    [Parameter]
    public List<CreditCustomerListViewModel> Customers { get; set; }

    /// <summary>
    /// Closes the dialog with the chosen customer as its result, which the caller receives from
    /// ShowDialog.
    /// </summary>
    private Task OnSelect(CreditCustomerListViewModel customer)
    {
        return Close(customer);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "SelectCreditCustomerDialog");
        builder.AddAttribute(3, Scope);

        // 标题
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, Scope);
        builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-qf6bly2j4h>请选择挂账客户</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // Close without an argument ends the dialog without passing a customer;
        // CreditPaySearchCustomerDialog treats a null result as no choice.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(11, Scope);
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-qf6bly2j4h></i>");
        builder.CloseElement();
        builder.CloseElement();

        // 客户列表
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body");
        builder.AddAttribute(16, Scope);
        // A null or empty list renders an empty body, leaving only the close and cancel buttons.
        if (!IEnumerableExtend.IsNullOrEmpty(Customers))
        {
            // Sorted by RemainAmount in descending order, so remaining amounts of 500, 0 and 120
            // display as 500, 120, 0. Ties keep their input order, and the Customers list itself
            // is not reordered.
            foreach (var customer in Customers.OrderByDescending(t => t.RemainAmount))
            {
                // Sequence numbers inside the loop are fixed per source position and repeat for
                // each customer, which is how Blazor expects loop content to be numbered.
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "customer");
                builder.AddAttribute(19, Scope);

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "customer__main-info");
                builder.AddAttribute(22, Scope);

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "customer__field");
                builder.AddAttribute(25, Scope);
                builder.AddMarkupContent(26, "<span class=\"customer__field-label\" b-qf6bly2j4h>客户名称：</span>");
                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "customer__field-value");
                builder.AddAttribute(29, Scope);
                builder.AddContent(30, customer.Name);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "customer__field");
                builder.AddAttribute(34, Scope);
                builder.AddMarkupContent(35, "<span class=\"customer__field-label\" b-qf6bly2j4h>手机号码：</span>");
                builder.OpenElement(36, "span");
                builder.AddAttribute(37, "class", "customer__field-value");
                builder.AddAttribute(38, Scope);
                // The phone number is shown through CommonUtil.HideMoblie rather than in full.
                builder.AddContent(39, CommonUtil.HideMoblie(customer.Phone));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "customer__field");
                builder.AddAttribute(43, Scope);
                builder.AddMarkupContent(44, "<span class=\"customer__field-label\" b-qf6bly2j4h>挂账限额：</span>");
                builder.OpenElement(45, "span");
                builder.AddAttribute(46, "class", "customer__field-value b-cn-money");
                builder.AddAttribute(47, Scope);
                builder.AddContent(48, customer.CreditLimitAmount);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "customer__field");
                builder.AddAttribute(52, Scope);
                builder.AddMarkupContent(53, "<span class=\"customer__field-label\" b-qf6bly2j4h>已挂金额：</span>");
                builder.OpenElement(54, "span");
                builder.AddAttribute(55, "class", "customer__field-value b-cn-money");
                builder.AddAttribute(56, Scope);
                builder.AddContent(57, customer.PendingRepaymentAmount);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "customer__field");
                builder.AddAttribute(61, Scope);
                builder.AddMarkupContent(62, "<span class=\"customer__field-label\" b-qf6bly2j4h>剩余额度：</span>");
                builder.OpenElement(63, "span");
                builder.AddAttribute(64, "class", "customer__field-value b-cn-money");
                builder.AddAttribute(65, Scope);
                builder.AddContent(66, customer.RemainAmount);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                // 仍有剩余额度才可选择
                if (customer.RemainAmount > 0)
                {
                    // A customer whose remaining credit is zero or negative is still listed but
                    // gets no button, so it can never be returned.
                    builder.OpenElement(67, "div");
                    builder.AddAttribute(68, "class", "customer__other-info");
                    builder.AddAttribute(69, Scope);
                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "customer__btns");
                    builder.AddAttribute(72, Scope);
                    builder.OpenElement(73, "button");
                    builder.AddAttribute(74, "class", "m-btn m-btn--sm m-btn--primary");
                    // The lambda captures the foreach variable, which C# creates fresh on each
                    // iteration, so each button closes the dialog with its own customer.
                    builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelect(customer)));
                    builder.AddAttribute(76, Scope);
                    builder.AddMarkupContent(77, "选择");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }
        // Closes the body element, whether or not any customers were rendered.
        builder.CloseElement();

        // 底部按钮
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "m-modal__footer");
        builder.AddAttribute(81, Scope);
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(84, Scope);
        builder.OpenElement(85, "button");
        builder.AddAttribute(86, "class", "m-modal__btn m-modal__btn--default");
        // The footer cancel button behaves like the header close button.
        builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(88, Scope);
        builder.AddMarkupContent(89, "取消");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
