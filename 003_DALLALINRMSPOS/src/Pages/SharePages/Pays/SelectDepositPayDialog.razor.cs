/*
 * Renders a modal that lists deposit orders and lets the user pick one to spend. The markup is
 * built by hand in BuildRenderTree: a header with a close icon, a body with one card per entry in
 * DepositOrders or a fallback message, and a footer with a close button. Clicking a card's button
 * passes that record to the inherited Close, while both close controls call Close with no
 * argument.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

/// <summary>
/// 选择订金消费弹窗
/// </summary>
public class SelectDepositPayDialog : BaseDialog<DepositOrderListViewModel>
{
    /// <summary>
    /// Added as a valueless attribute on every element opened here. The same literal is also
    /// written by hand inside each AddMarkupContent string, so any change must be made in both
    /// places or the scoped styles will stop matching those fragments.
    /// </summary>
    private const string Scope = "b-u6byx0af9z";

    /// <summary>
    /// 订金信息
    /// </summary>
    [Parameter]
    public List<DepositOrderListViewModel> DepositOrders { get; set; }

    /// <summary>
    /// Only defers to the base dialog's initialization and adds no setup of its own.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Returns the selected record through the inherited Close(value). This is the only path here
    /// that ends the dialog with a result.
    /// </summary>
    private Task UseDeposit(DepositOrderListViewModel deposit)
    {
        return Close(deposit);
    }

    /// <summary>
    /// Sequence numbers are fixed per source position rather than per rendered item, so the diff
    /// can match frames between renders. Gaps in the numbering are harmless, but a number must not
    /// be reused for a different position. Every OpenElement is paired with a CloseElement in
    /// nesting order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal select-depositpay-modal");
        builder.AddAttribute(2, "data-flag", "SelectDepositPayDialog");
        builder.AddAttribute(3, Scope);

        // 标题
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, Scope);
        builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-u6byx0af9z>订金消费</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // Uses the parameterless Close, so dismissing from the header yields no deposit.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(11, Scope);
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-u6byx0af9z></i>");
        builder.CloseElement();
        builder.CloseElement();

        // 订金列表
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body select-depositpay-modal__body");
        builder.AddAttribute(16, Scope);
        // A null list and an empty list both take the else branch and show the "no deposit found"
        // text instead of the scroll list.
        if (!IEnumerableExtend.IsNullOrEmpty(DepositOrders))
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "deposit-list j-mouse-y-scroll j-wheel-y-scroll");
            builder.AddAttribute(19, Scope);
            // All cards inside the loop reuse the same sequence numbers 20 to 81, which is the
            // expected pattern for repeated content.
            foreach (var deposit in DepositOrders)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "deposit-record");
                builder.AddAttribute(22, Scope);

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "deposit-record__main-info");
                builder.AddAttribute(25, Scope);

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "deposit-record__field");
                builder.AddAttribute(28, Scope);
                builder.AddMarkupContent(29, "<div class=\"deposit-record__field-label\" b-u6byx0af9z>顾客名称：</div>");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "deposit-record__field-value");
                builder.AddAttribute(32, Scope);
                builder.AddContent(33, deposit.CustomerName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "deposit-record__field");
                builder.AddAttribute(37, Scope);
                builder.AddMarkupContent(38, "<div class=\"deposit-record__field-label\" b-u6byx0af9z>手机号：</div>");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "deposit-record__field-value");
                builder.AddAttribute(41, Scope);
                builder.AddContent(42, deposit.CustomerPhone);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "deposit-record__field");
                builder.AddAttribute(46, Scope);
                builder.AddMarkupContent(47, "<div class=\"deposit-record__field-label\" b-u6byx0af9z>订金编号：</div>");
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "deposit-record__field-value");
                builder.AddAttribute(50, Scope);
                builder.AddContent(51, deposit.SerialNumber);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "deposit-record__field");
                builder.AddAttribute(55, Scope);
                builder.AddMarkupContent(56, "<div class=\"deposit-record__field-label\" b-u6byx0af9z>收取时间：</div>");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "deposit-record__field-value");
                builder.AddAttribute(59, Scope);
                // Uses a fixed 24-hour format, for example 2024-03-05 14:07:09, independent of the
                // current culture's date pattern.
                builder.AddContent(60, deposit.CreatedOn.ToString("yyyy-MM-dd HH:mm:ss"));
                builder.CloseElement();
                builder.CloseElement();

                // Closes the main-info block opened for this card, after the customer name, phone,
                // serial number and time fields.
                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "deposit-record__other-info");
                builder.AddAttribute(64, Scope);

                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "deposit-record__order-amount");
                builder.AddAttribute(67, Scope);
                builder.AddMarkupContent(68, "<span class=\"deposit-record__order-amount-label\" b-u6byx0af9z>订金余额：</span>");
                builder.OpenElement(69, "span");
                builder.AddAttribute(70, "class", "deposit-record__order-amount-value b-cn-money");
                builder.AddAttribute(71, Scope);
                // Adds the raw amount value; the b-cn-money class on the span is what
                // distinguishes it as money in the markup.
                builder.AddContent(72, deposit.RemainAmount);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "deposit-record__btns");
                builder.AddAttribute(76, Scope);
                builder.OpenElement(77, "button");
                builder.AddAttribute(78, "class", "m-btn m-btn--sm m-btn--primary");
                // The lambda captures the loop variable, which in C# is a fresh variable on each
                // iteration. Each button therefore returns its own card's record, not the last one
                // in the list.
                builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UseDeposit(deposit)));
                builder.AddAttribute(80, Scope);
                builder.AddMarkupContent(81, "消费使用");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.CloseElement();
            }
            // Closes the scroll container. This happens only in the non-empty branch because the
            // container is opened only there.
            builder.CloseElement();
        }
        else
        {
            // Empty-state text is added directly into the body div without its own scroll
            // container.
            builder.AddMarkupContent(82, "<div b-u6byx0af9z>未查询到可用订金,请核实后重试</div>");
        }
        // Closes the body div, which is opened in both branches.
        builder.CloseElement();

        // 底部按钮
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "m-modal__footer");
        builder.AddAttribute(86, Scope);
        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(89, Scope);
        builder.OpenElement(90, "button");
        builder.AddAttribute(91, "class", "m-modal__btn m-modal__btn--default");
        // Same parameterless Close as the header icon, so both dismiss controls behave
        // identically.
        builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(93, Scope);
        builder.AddMarkupContent(94, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Closes the outer modal div opened at the start of the method.
        builder.CloseElement();
    }
}
