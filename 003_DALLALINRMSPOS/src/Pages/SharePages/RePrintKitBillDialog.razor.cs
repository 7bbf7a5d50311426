/*
 * A dialog for picking which kitchen tickets to reprint for one or more order items. It hands the
 * choice back through Close as a pair of flags. OnInitializedAsync builds the title from Items.
 * The two flag fields start true and are bound to Switch components through RenderSwitchItem.
 * Submit reads them and refuses to close while both are off. The cancel button calls the
 * parameterless Close, so no pair is passed back.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class RePrintKitBillDialog : BaseDialog<(bool canPrintTotalBill, bool canPrintSingleBill)?>
{
    /// <summary>
    /// Added with no value to every element this dialog renders, so that the dialog's scoped style
    /// selectors match the markup.
    /// </summary>
    private const string ScopeAttribute = "b-6c1c8n6xd4";

    [Parameter]
    public List<ShowOrderItemVModel> Items { get; set; }
    private string title = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Any count above one gets the fixed batch title; only a single item gets its own name.
        if (Items.Count > 1)
        {
            title = "多个商品批量补打";
        }
        else
        {
            var item = Items.FirstOrDefault();
            // For example, item name "Rice" with spec "Large" gives the title "Rice(Large)".
            title = item.Item.ItemName + "(" + item.Item.SpecName + ")";
        }
    }

    /// <summary>
    /// Both ticket types start selected, so confirming right away asks for both.
    /// </summary>
    private bool printTotalBill = true;
    private bool printSingleBill = true;
    public override async Task Submit()
    {
        await Invoke(async () =>
        {
            // At least one ticket type must be on. Otherwise the error is shown and the dialog
            // stays open with no result.
            if (!printTotalBill && !printSingleBill)
            {
                await AlertDialog.ShowErrorMessage("请先择补打厨单类型");
                return;
            }
            // The pair is (total ticket, single ticket), matching the tuple order of the dialog's
            // result type.
            await Close((printTotalBill, printSingleBill));
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal reprint-modal");
        builder.AddAttribute(2, "data-flag", "RePrintKitBillDialog");
        builder.AddAttribute(3, ScopeAttribute);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeAttribute);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddMarkupContent(10, "\r\n            补打后厨单 - ");
        builder.AddContent(11, title);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body");
        builder.AddAttribute(15, ScopeAttribute);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-modal-form");
        builder.AddAttribute(18, ScopeAttribute);

        // Each switch is rendered inside its own region, so RenderSwitchItem can reuse its
        // sequence numbers 0 to 13 on both calls without clashing with each other or with this
        // method's numbers.
        builder.OpenRegion(19);
        RenderSwitchItem(builder, "厨总单", printTotalBill, value => printTotalBill = value, () => printTotalBill);
        builder.CloseRegion();

        builder.OpenRegion(31);
        RenderSwitchItem(builder, "厨分单", printSingleBill, value => printSingleBill = value, () => printSingleBill);
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-modal__footer");
        builder.AddAttribute(45, ScopeAttribute);
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(48, ScopeAttribute);

        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "class", "m-modal__btn m-modal__btn--default");
        // Binds the Close overload that takes no arguments, so cancelling passes back no print
        // choice.
        builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(52, ScopeAttribute);
        builder.AddContent(53, "取消");
        builder.CloseElement();

        builder.OpenElement(55, "button");
        builder.AddAttribute(56, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(58, ScopeAttribute);
        builder.AddContent(59, "确定");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Uses the value, ValueChanged and ValueExpression trio for two-way binding: the Switch shows
    /// the value, and each toggle runs the setter on this dialog's field.
    /// </summary>
    private void RenderSwitchItem(RenderTreeBuilder builder, string label, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal-form__item");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal-form__label");
        builder.AddAttribute(5, ScopeAttribute);
        builder.AddContent(6, label);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal-form__control");
        builder.AddAttribute(9, ScopeAttribute);
        builder.OpenComponent<Switch>(10);
        builder.AddComponentParameter(11, "Value", value);
        // Creating the callback with this dialog as its receiver makes the dialog re-render after
        // the field changes. The next render then passes the new value back into the Switch.
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
        builder.AddComponentParameter(13, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
