/*
 * Renders a credit customer's summary card by writing the render tree by hand. The left block
 * holds the name, a type tag, the phone and the remark. When a customer is set, a right block
 * shows three amounts, each formatted to two decimals. OpenScoped opens each element and attaches
 * the shared scope attribute, and RenderMoneyItem builds one amount cell from it. The phone stays
 * masked until its icon is clicked, which flips hideMobile and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.POS.Pages.Credit;

public class CreditRepaymentCustomerPage : ComponentBase
{
    /// <summary>
    /// Valueless attribute put on every element this component emits, including the raw label
    /// markup, so style rules keyed on it match.
    /// </summary>
    private const string ScopeAttribute = "b-6b6afziwat";

    [Parameter] public string Classname { get; set; }
    [Parameter] public CreditCustomerListViewModel Customer { get; set; } = new CreditCustomerListViewModel();

    /// <summary>
    /// Starts true, so the phone is first shown through CommonUtil.HideMoblie; ToggleMobile flips
    /// it.
    /// </summary>
    private bool hideMobile = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per code location so the diff can match elements across
        // renders; each OpenScoped call with a class uses three numbers, so the next call starts
        // three higher (0, 3, 6).
        OpenScoped(builder, 0, "div", "customer-info " + Classname);

        OpenScoped(builder, 3, "div", "customer-info__left");

        OpenScoped(builder, 6, "div", "customer-info__name");
        OpenScoped(builder, 9, "span", "customer-info__name-text");
        builder.AddContent(12, Customer?.Name);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n            ");
        OpenScoped(builder, 14, "span", "customer-info__tag");
        // A null customer, or any type other than Personal, gets the second tag.
        var isPersonal = Customer != null && Customer.Type == CreditCustomerType.Personal;
        builder.AddContent(17, isPersonal ? "个人" : "企业");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(18, "\r\n\r\n        ");
        OpenScoped(builder, 19, "div", "customer-info__info");
        // The whole phone row, icon included, is skipped when the phone is null, empty or
        // whitespace.
        if (!string.IsNullOrWhiteSpace(Customer?.Phone))
        {
            OpenScoped(builder, 22, "div", "customer-info__phone");
            if (hideMobile)
            {
                // With no class, OpenScoped uses only two sequence numbers (25 and 26), so the
                // content takes 27.
                OpenScoped(builder, 25, "span", null);
                builder.AddContent(27, CommonUtil.HideMoblie(Customer?.Phone));
                builder.CloseElement();
            }
            else
            {
                OpenScoped(builder, 28, "span", null);
                builder.AddContent(30, Customer?.Phone);
                builder.CloseElement();
            }
            builder.OpenElement(31, "i");
            builder.AddAttribute(32, "class", "iconfont " + (hideMobile ? "icon-hide" : "icon-show"));
            // Created with this component as the receiver, so the component re-renders after
            // ToggleMobile runs.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMobile));
            builder.AddAttribute(34, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
        }
        OpenScoped(builder, 35, "div", "customer-info__desc");
        builder.AddMarkupContent(38, "备注: ");
        builder.AddContent(39, Customer?.Remark);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // The amount block exists only for a non-null customer, so its cells are simply absent
        // otherwise.
        if (Customer != null)
        {
            OpenScoped(builder, 40, "div", "customer-info__right");
            OpenScoped(builder, 43, "div", "money-info");
            RenderMoneyItem(builder, 46, Customer?.PendingRepaymentAmount.ToString("F2"), "已挂账金额(元)");
            builder.AddMarkupContent(55, "\r\n                ");
            RenderMoneyItem(builder, 56, Customer?.CreditLimitAmount.ToString("F2"), "总挂账额度(元)");
            builder.AddMarkupContent(65, "\r\n                ");
            RenderMoneyItem(builder, 66, Customer?.RemainAmount.ToString("F2"), "剩余可挂账额度(元)");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private static void OpenScoped(RenderTreeBuilder builder, int sequence, string element, string cssClass)
    {
        builder.OpenElement(sequence, element);
        if (cssClass != null)
        {
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, ScopeAttribute);
        }
        else
        {
            builder.AddAttribute(sequence + 1, ScopeAttribute);
        }
    }

    /// <summary>
    /// Uses nine sequence numbers, from sequence to sequence+8, so callers space their bases ten
    /// apart and put markup in the gap (46 to 54, then 55, then 56).
    /// </summary>
    private static void RenderMoneyItem(RenderTreeBuilder builder, int sequence, string value, string label)
    {
        OpenScoped(builder, sequence, "div", "money-info__item");
        OpenScoped(builder, sequence + 3, "div", "money-info__value");
        builder.AddContent(sequence + 6, value);
        builder.CloseElement();
        builder.AddMarkupContent(sequence + 7, "\r\n                    ");
        // The label is concatenated into raw markup rather than added as encoded text.
        builder.AddMarkupContent(sequence + 8, "<div class=\"money-info__label\" " + ScopeAttribute + ">" + label + "</div>");
        builder.CloseElement();
    }

    private void ToggleMobile()
    {
        hideMobile = !hideMobile;
    }
}
