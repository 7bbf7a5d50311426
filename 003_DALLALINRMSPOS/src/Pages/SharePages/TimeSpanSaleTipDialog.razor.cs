/*
 * Asks the operator to confirm selling a dish outside its sale time span. It renders the dish and
 * spec name as a heading, then one label/value row per entry in SpecSaleResult.DisabledSaleDesc.
 * The 取消 button closes with no result, and the 确定 button closes with DialogResult.Yes, so the two
 * outcomes differ only by that result.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class TimeSpanSaleTipDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Dish and Spec are read together, and the heading appears only when Dish is set.
    /// </summary>
    [Parameter] public DishPriceModel Dish { set; get; }
    [Parameter] public DishSpecModel Spec { set; get; }
    /// <summary>
    /// Optional source of the reason rows; if it is null or its DisabledSaleDesc is empty, the
    /// detail block has no rows.
    /// </summary>
    [Parameter] public DishSpecSaleResult? SpecSaleResult { set; get; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal sale-tip-modal");
        builder.AddAttribute(2, "data-flag", "TimeSpanSaleTipDialog");

        builder.AddMarkupContent(3, "<div class=\"m-modal__header\"><div class=\"m-modal__title sale-tip-modal__title\">非本时段售卖商品，确定售卖？</div></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__body sale-tip-modal__body j-mouse-y-scroll j-wheel-y-scroll");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "detail");
        if (Dish != null)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "detail__title");
            // Example: dish 牛肉面 with spec 大份 yields 牛肉面(大份) followed by 的售卖信息.
            builder.AddContent(10, Dish.Dish.DishName + "(" + Spec.SpecName + ")");
            builder.AddContent(11, "的售卖信息");
            builder.CloseElement();
        }
        if (SpecSaleResult != null && !SpecSaleResult.DisabledSaleDesc.IsNullOrEmpty())
        {
            // Each entry is a pair: Item1 fills the label cell and Item2 the value cell. Sequence
            // numbers repeat on each pass, as Blazor expects inside loops.
            foreach (var desc in SpecSaleResult.DisabledSaleDesc)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "detail__item");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "detail__label");
                builder.AddContent(16, desc.Item1);
                builder.CloseElement();
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "detail__control");
                builder.AddContent(19, desc.Item2);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-modal__footer");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "m-modal__btn m-modal__btn--default");
        // Closing without a value is the decline path.
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddContent(27, "取消");
        builder.CloseElement();

        builder.OpenComponent<Button>(28);
        builder.AddAttribute(29, "class", "sale-tip-modal__bs-btn");
        // Confirm uses the BootstrapBlazor Button component and closes with DialogResult.Yes.
        builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Yes)));
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(32, "确定");
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
