/*
 * Shows a dialog listing order items that belong to another device or account, grouped by the
 * terminal and creator of each item's first origin item. Its result type carries a single integer
 * back to the caller through the base dialog.
 */
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class OrderDishDimensionMsgDialog : BaseDialog<OrderDishDimensionMsgDialogResult>
{
    [Parameter]
    public System.Collections.Generic.List<ShowOrderItemVModel> OtherDimensionItems { get; set; }

    [Parameter]
    public System.Collections.Generic.List<ShowOrderItemVModel> CurrentItems { get; set; }

    [Parameter]
    public int DimensionType { get; set; }  // 维度类型，1 ：设备，2 ：账号

    /// <summary>
    /// Holds an empty map until initialization fills it, so the markup can read it before the
    /// grouping has run.
    /// </summary>
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ShowOrderItemVModel>> groupDisplayItems = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ShowOrderItemVModel>>();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Items sharing both terminal name and creator name form one group, and its key reads like
        // "Till1(Cashier)".
        groupDisplayItems = OtherDimensionItems.GroupBy(g => new { g.FirstOriginItem.CreatedName, g.FirstOriginItem.TerminalName })
            .ToDictionary(k => k.Key.TerminalName + "(" + k.Key.CreatedName + ")", v => v.ToList());
    }
}

/// <summary>
/// Returned as the dialog result, holding only the chosen integer in OrderDishType.
/// </summary>
public class OrderDishDimensionMsgDialogResult
{
    public int OrderDishType { get; set; }
}
