/*
 * Renders a modal that lists a dish's specs and returns the one the cashier picks. For each spec
 * in Specs, the render asks SaleoutStateManager.Current for that dish and spec's sold-out state.
 * Each spec shows its name, its sale price taken from Dish, and either a sold-out tag or the
 * remaining count, and the spec matching CurrentSpec is marked selected. A click on a spec goes to
 * OnSelected, which closes the dialog with that spec unless it was sold out when the list was
 * rendered, while both close buttons close with no spec.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// The generic argument DishSpecModel is the type handed to Close when a spec is chosen.
/// </summary>
public class SelectDishSpecDialog : BaseDialog<DishSpecModel>
{
    /// <summary>
    /// Attribute name added to every element, including the raw markup strings, so CSS-isolation
    /// rules scoped with this identifier also apply to this hand-built render tree.
    /// </summary>
    const string CssScope = "b-a8phegmpxc";

    [Parameter]
    public List<DishSpecModel> Specs { get; set; }

    /// <summary>
    /// Only used to mark the selected item; when null, no item gets the selected class.
    /// </summary>
    [Parameter]
    public DishSpecModel CurrentSpec { get; set; }


    /// <summary>
    /// 选择某个菜品，可售卖数量会受到选择的规格影响
    /// </summary>
    [Parameter]
    public DishPriceModel Dish { get; set; }

    protected override Task OnInitializedAsync()
        => base.OnInitializedAsync();

    /// <summary>
    /// Receives the sold-out flag computed when the item was rendered, not a fresh check, so a
    /// sold-out spec ignores the click and the dialog stays open.
    /// </summary>
    async Task OnSelected(DishSpecModel spec, bool isSaleOut)
    {
        if (isSaleOut) { return; }

        await base.Close(spec);
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, and the loop reuses the same numbers for
    /// every spec; Blazor's diff relies on this to match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal b-order-dish-modal unit-modal");
        builder.AddAttribute(2, "data-flag", "SelectDishSpecDialog");
        builder.AddAttribute(3, CssScope);

        // header
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>选择商品规格</div>\r\n");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // Closes without passing a spec, unlike OnSelected.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        // body
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body unit-modal__body");
        builder.AddAttribute(15, CssScope);
        // With null or empty Specs the body div is rendered empty, and only the close buttons do
        // anything.
        if (!Specs.IsNullOrEmpty())
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "unit-area");
            builder.AddAttribute(18, CssScope);
            builder.AddMarkupContent(19, $"<div class=\"unit-area__title\" {CssScope}>规格</div>\r\n");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "unit-options");
            builder.AddAttribute(22, CssScope);
            foreach (var spec in Specs)
            {
                // Checks stock for this dish and spec with a quantity of 0, falling back to the
                // Empty result when no SaleoutStateManager is current. Dish must be set here,
                // since Dish.Dish.DishId is read for every spec.
                var check = SaleoutStateManager.Current?.CheckDish(Dish.Dish.DishId, spec.SpecId, 0m) ?? SaleoutCheckResult.Empty;
                bool isSaleOut = check.IsSaleout;
                decimal leftNum = check.LeftNum;

                builder.OpenElement(23, "div");
                // Compares ids rather than references, so a CurrentSpec object from another list
                // still marks the matching item.
                builder.AddAttribute(24, "class", "unit-options__item " + (spec.SpecId == CurrentSpec?.SpecId ? "selected" : ""));
                // The lambda captures this iteration's spec and isSaleOut, so each item reports
                // its own spec and flag.
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelected(spec, isSaleOut)));
                builder.AddAttribute(26, CssScope);

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "unit-options__name");
                builder.AddAttribute(29, CssScope);
                builder.AddContent(30, spec.SpecName);
                builder.CloseElement();

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "unit-options__price");
                builder.AddAttribute(33, CssScope);
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, CssScope);
                // The price is looked up per spec through Dish, so specs of the same dish can show
                // different prices.
                builder.AddContent(36, Dish.GetSaleInfo(spec).SalePrice);
                builder.CloseElement();
                builder.CloseElement();

                // A sold-out tag takes precedence over a count, and a count appears only when it
                // is positive: leftNum 3 shows 剩余:3, while 0 shows no tag.
                if (isSaleOut)
                {
                    builder.AddMarkupContent(37, $"<div class=\"unit-options__tag\" {CssScope}>售罄</div>");
                }
                else if (leftNum > 0)
                {
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "unit-options__tag");
                    builder.AddAttribute(40, CssScope);
                    builder.AddMarkupContent(41, "剩余:");
                    builder.AddContent(42, leftNum.ToString("g0"));
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // footer
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-modal__footer");
        builder.AddAttribute(45, CssScope);
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(48, CssScope);
        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(52, CssScope);
        builder.AddMarkupContent(53, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
