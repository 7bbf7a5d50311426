/*
 * Shows a modal filter for the booking order list and hands the chosen filter back through the
 * base dialog's Close(result). Two properties hold the picked order status and pre-order flag.
 * Clicking an option only changes those properties, and the event callback re-renders the dialog
 * so the highlighted option follows. Confirm passes the current picks to the caller. Closing with
 * the header button resets both picks first, so the caller gets the unfiltered values instead.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Booking;

namespace DALLALIN.RMS.POS.Pages.Booking;

/// <summary>
/// The base dialog's type argument is the result model handed back on close, and
/// BookingOrderListParamModel carries the Status and IsOrderDish filters.
/// </summary>
public class BookingOrderFilterDialog : BaseDialog<BookingOrderListParamModel>
{
    /// <summary>
    /// Added to every element and to every inline markup fragment, so styles scoped under this
    /// attribute name match all rendered nodes.
    /// </summary>
    private const string ScopeAttribute = "b-d4r1v9ck0f";

    /// <summary>
    /// Starts at the enum's default value until Reset sets it to BookingOrderStatus.All.
    /// </summary>
    private BookingOrderStatus SelectedOrderStatus { get; set; }
    /// <summary>
    /// Three states: -1 matches the "All" option, 1 pre-ordered, 0 not pre-ordered; only these
    /// three values can be chosen in the body.
    /// </summary>
    private int SelectedIsOrderDish { get; set; } = -1;

    /// <summary>
    /// Puts both picks back to their "All" values without closing the dialog. The Cancel button
    /// uses it this way.
    /// </summary>
    private void Reset()
    {
        SelectedOrderStatus = BookingOrderStatus.All;
        SelectedIsOrderDish = -1;
    }

    /// <summary>
    /// Reset runs before the result is built, so the result always has Status = All and IsOrderDish
    /// = -1, whatever was picked before.
    /// </summary>
    public override async Task Close()
    {
        Reset();
        await base.Close(new BookingOrderListParamModel
        {
            Status = SelectedOrderStatus,
            IsOrderDish = SelectedIsOrderDish
        });
    }

    /// <summary>
    /// Passes the current picks unchanged; with nothing clicked, Status is the enum default and
    /// IsOrderDish is -1.
    /// </summary>
    private async Task Confirm()
    {
        var result = new BookingOrderListParamModel
        {
            Status = SelectedOrderStatus,
            IsOrderDish = SelectedIsOrderDish
        };

        await base.Close(result);
    }

    /// <summary>
    /// For example, true gives "filter-form__option selected" and false gives "filter-form__option
    /// " with a trailing space; CSS class matching ignores that space.
    /// </summary>
    private static string OptionClass(bool selected)
    {
        return "filter-form__option " + (selected ? "selected" : "");
    }

    /// <summary>
    /// Builds the markup by hand with fixed sequence numbers; the diff relies on these numbers
    /// staying stable between renders, so keep each number paired with its call when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal filter-modal");
        builder.AddAttribute(2, "data-flag", "BookingOrderFilterDialog");
        // The overload with only a name and no value adds the scope attribute as a valueless
        // boolean attribute.
        builder.AddAttribute(3, ScopeAttribute);

        // Header
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeAttribute}>筛选订单</div>\r\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // Receiver `this` makes the component re-render after the handler; Close awaits base.Close
        // with the reset result.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(11, ScopeAttribute);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeAttribute}></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n    ");

        // Body
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body");
        builder.AddAttribute(16, ScopeAttribute);
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "filter-form");
        builder.AddAttribute(19, ScopeAttribute);

        // Booking order status
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "filter-form__item");
        builder.AddAttribute(22, ScopeAttribute);
        builder.AddMarkupContent(23, $"<div class=\"filter-form__label\" {ScopeAttribute}>预订单状态</div>\r\n                ");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "filter-form__control");
        builder.AddAttribute(26, ScopeAttribute);
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "filter-form__options");
        builder.AddAttribute(29, ScopeAttribute);

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", OptionClass(SelectedOrderStatus == BookingOrderStatus.All));
        // The hard-coded "All" option sits before the enum loop and uses its own sequence numbers.
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedOrderStatus = BookingOrderStatus.All));
        builder.AddAttribute(33, ScopeAttribute);
        builder.AddContent(34, "全部");
        builder.CloseElement();

        // Renders one option per defined enum value, in the order Enum.GetValues returns them; the
        // option text comes from the GetDescription extension.
        foreach (BookingOrderStatus status in Enum.GetValues(typeof(BookingOrderStatus)))
        {
            // Each pass reuses sequence numbers 35–39; Blazor accepts repeated sequences inside a
            // loop, though it diffs them less precisely.
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", OptionClass(SelectedOrderStatus == status));
            // Each foreach pass has its own `status` variable, so every lambda sets its own value
            // rather than the last one.
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedOrderStatus = status));
            builder.AddAttribute(38, ScopeAttribute);
            builder.AddContent(39, status.GetDescription());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(40, "\r\n            ");

        // Pre-ordered dishes
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "filter-form__item");
        builder.AddAttribute(43, ScopeAttribute);
        builder.AddMarkupContent(44, $"<div class=\"filter-form__label\" {ScopeAttribute}>预点餐状态</div>\r\n                ");
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "filter-form__control");
        builder.AddAttribute(47, ScopeAttribute);
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "filter-form__options");
        builder.AddAttribute(50, ScopeAttribute);

        builder.OpenElement(51, "div");
        // Each option is highlighted by comparing the stored int with a literal. Adding a new
        // state means adding a new block with its own literal and new sequence numbers.
        builder.AddAttribute(52, "class", OptionClass(SelectedIsOrderDish == -1));
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedIsOrderDish = -1));
        builder.AddAttribute(54, ScopeAttribute);
        builder.AddContent(55, "全部");
        builder.CloseElement();
        builder.AddMarkupContent(56, "\r\n                        ");

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", OptionClass(SelectedIsOrderDish == 1));
        builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedIsOrderDish = 1));
        builder.AddAttribute(60, ScopeAttribute);
        builder.AddContent(61, "已预点餐");
        builder.CloseElement();
        builder.AddMarkupContent(62, "\r\n                        ");

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", OptionClass(SelectedIsOrderDish == 0));
        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedIsOrderDish = 0));
        builder.AddAttribute(66, ScopeAttribute);
        builder.AddContent(67, "未预点餐");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(68, "\r\n    ");

        // Footer
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "m-modal__footer");
        builder.AddAttribute(71, ScopeAttribute);
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(74, ScopeAttribute);

        builder.OpenElement(75, "button");
        builder.AddAttribute(76, "class", "m-modal__btn m-modal__btn--default");
        // Wired to Reset alone, so this button clears the picks, and the dialog stays open until
        // Confirm or the header close.
        builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Reset)));
        builder.AddAttribute(78, ScopeAttribute);
        builder.AddContent(79, "取消");
        builder.CloseElement();
        builder.AddMarkupContent(80, "\r\n            ");

        builder.OpenElement(81, "button");
        builder.AddAttribute(82, "class", "m-modal__btn m-modal__btn--primary");
        // Confirm closes the dialog with the current picks as the result.
        builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Confirm)));
        builder.AddAttribute(84, ScopeAttribute);
        builder.AddContent(85, "确定");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
