/*
 * Renders a plus, quantity and minus stepper for the selected shopping-cart line and reports
 * clicks to the parent through OnOpeationClick. The parent must call RefreshUI with the current
 * line and the full item list; that call works out which of the three controls are live and
 * re-renders. Until the first call every flag is false, so all three controls render disabled.
 * Each control is clickable only when its flag is set and the item list is non-empty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.Components;

public class OrderDishShopCartNumOperationComp : BaseComponent
{
    /// <summary>
    /// Receives one OrderOpeationEventArg per click; this component only names the operation and
    /// leaves the quantity change itself to the handler.
    /// </summary>
    [Parameter]
    public EventCallback<OrderOpeationEventArg> OnOpeationClick { get; set; }
    /// <summary>
    /// Both fields are written only by RefreshUI; item supplies the displayed number and allItems
    /// only gates whether any control is clickable.
    /// </summary>
    ShowOrderItemVModel? item;
    List<ShowOrderItemVModel>? allItems;
    bool canAddItemNum = false;
    bool canSubtractItemNum = false;
    bool canChangeItemNum = false;

    /// <summary>
    /// A null item or a line that is not in the shop cart locks all three controls; every path
    /// reassigns all three flags, so nothing stale carries over from an earlier line.
    /// </summary>
    public void RefreshUI(ShowOrderItemVModel? item, List<ShowOrderItemVModel>? allItems)
    {
        this.allItems = allItems;
        this.item = item;
        if (item != null && item.Item.IsShopCart)
        {
            // A line that needs no weighing may be stepped freely, except for package children
            // and non-default item types, which stay fully locked.
            if (item.Item.ConfirmWeightStatus == OrderDishConfirmWeightType.Yes)
            {
                // Starts fully enabled so that the check below only has to switch everything off
                // again.
                canAddItemNum = canChangeItemNum = canSubtractItemNum = true;

                if (item.Item.PackageFlag == OrderDishPackageFlag.Child
                    || item.Item.ItemType != OrderDishItemType.Default)
                {
                    canAddItemNum = canChangeItemNum = canSubtractItemNum = false;
                }
            }
            else
            {
                // A weighed line keeps only the quantity box clickable, so the number
                // can be typed in but not stepped.
                canChangeItemNum = true;
                canAddItemNum = canSubtractItemNum = false;
            }
        }
        else
        {
            canAddItemNum = canChangeItemNum = canSubtractItemNum = false;
        }
        // Needed because the call comes from the parent rather than from an event on this
        // component, so Blazor would not re-render it on its own.
        this.StateHasChanged();
    }

    /// <summary>
    /// Each handler only raises the parent callback with its event type; no state changes here.
    /// </summary>
    Task AddItemNum() => OnOpeationClick.InvokeAsync(new OrderOpeationEventArg { EventType = OrderOpeationEventType.AddItemNum });
    Task ChangeItemNum() => OnOpeationClick.InvokeAsync(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ChangeShopCartItemNum });
    Task SubtractItemNum() => OnOpeationClick.InvokeAsync(new OrderOpeationEventArg { EventType = OrderOpeationEventType.SubtractItemNum });

    /// <summary>
    /// Enabled and disabled variants use distinct sequence numbers, so the diff treats them as
    /// different nodes; the disabled plus and minus are static markup with no click handler.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (canAddItemNum && !allItems.IsNullOrEmpty())
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-shortcut-stepper__plus");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItemNum));
            builder.AddAttribute(3, "b-e3e34k0k89");
            builder.AddMarkupContent(4, "<i class=\"iconfont icon-shortcut-stepper-plus\" b-e3e34k0k89></i>");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(5, "<div class=\"b-shortcut-stepper__plus disabled\" b-e3e34k0k89><i class=\"iconfont icon-shortcut-stepper-plus\" b-e3e34k0k89></i></div>");
        }

        // A null item, or a null Item inside it, falls back to the default value, so the box shows
        // 0.
        var itemNum = (item?.Item?.ItemNum).GetValueOrDefault().ToString("g0");
        // The number is shown in both branches; only the enabled branch attaches the click that
        // asks the parent to edit the quantity.
        if (canChangeItemNum && !allItems.IsNullOrEmpty())
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "b-shortcut-stepper__num");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeItemNum));
            builder.AddAttribute(9, "b-e3e34k0k89");
            builder.AddContent(10, itemNum);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "b-shortcut-stepper__num disabled");
            builder.AddAttribute(13, "b-e3e34k0k89");
            builder.AddContent(14, itemNum);
            builder.CloseElement();
        }

        if (canSubtractItemNum && !allItems.IsNullOrEmpty())
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "b-shortcut-stepper__minus");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubtractItemNum));
            builder.AddAttribute(18, "b-e3e34k0k89");
            builder.AddMarkupContent(19, "<i class=\"iconfont icon-shortcut-stepper-minus\" b-e3e34k0k89></i>");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(20, "<div class=\"b-shortcut-stepper__minus disabled\" b-e3e34k0k89><i class=\"iconfont icon-shortcut-stepper-minus\" b-e3e34k0k89></i></div>");
        }
    }
}
