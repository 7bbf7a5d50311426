/*
 * Lets the user choose which order items with a changed dish price should switch to the new
 * original price. Each selection change toggles the item, matched by Id, in a private list, and
 * Submit closes the dialog with the chosen items' GroupUniFlag values.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class OrderDishPriceConfirmDialog : BaseDialog<OrderDishPriceConfirmDialogResult>
{
    /// <summary>
    /// 商品及更新价格集合
    /// </summary>
    [Parameter]
    public Dictionary<DishPriceModel, List<OrderItemData>> ChangedPriceItemMaps { get; set; }

    private List<OrderItemData> useNewOriginalPriceItems = new List<OrderItemData>();


    private Task OnSelectedChange(OrderItemData item, bool isSelected)
    {
        // The toggle depends only on whether the Id is already present, so two changes for one
        // item add it and then remove it.
        if (useNewOriginalPriceItems.Any(t => t.Id == item.Id))
        {
            useNewOriginalPriceItems.RemoveAll(t => t.Id == item.Id);
        }
        else
        {
            useNewOriginalPriceItems.Add(item);
        }

        return Task.CompletedTask;
    }

    public override Task Submit()
    {
        // Keys follow selection order. If nothing is selected, the dialog closes with an empty
        // list.
        return Close(new OrderDishPriceConfirmDialogResult()
        {
            ChangePriceItemKeys = useNewOriginalPriceItems.Select(t => t.GroupUniFlag).ToList()
        });
    }
}

public class OrderDishPriceConfirmDialogResult
{
    /// <summary>
    /// 需要更新为最新价的商品GroupUniFlag集合
    /// </summary>
    public List<string> ChangePriceItemKeys { get; set; }
}
