/*
 * Backs a dialog for returning ordered dishes. On initialization it expands the passed Dishes into
 * individual order items, copies them with DeepCloneByEmit, and builds two maps keyed by item Id:
 * the editable return quantity as text and the ordered quantity as the maximum. It also reads the
 * auto-print setting. Submit validates the reason and quantities, runs the permission check, and
 * closes the dialog with only the positive quantities. Changing the kitchen-print toggle needs its
 * own permission check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using SqlSugar;
using DALLALIN.RMS.Business;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// 退菜页面
/// </summary>
public partial class ReturnOrderItemDialog : BaseDialog<ReturnOrderItemParamVModel>
{
    /// <summary>
    /// 打印配置
    /// </summary>
    private bool printKitBill = true;

    /// <summary>
    /// 退菜理由id
    /// </summary>
    private long reasonId;

    /// <summary>
    /// 退菜理由
    /// </summary>
    private string reasonText;

    /// <summary>
    /// 已点菜品数据
    /// </summary>
    private List<OrderItemData> items;

    /// <summary>
    /// 键：已点菜品数据的bengingId、菜品Id。值：退菜数量
    /// </summary>
    private Dictionary<long, string> itemNumMaps = new();

    /// <summary>
    /// 键：已点菜品数据的bengingId、菜品Id。值：退菜最大数量
    /// </summary>
    private Dictionary<long, decimal> itemMaxNumMaps = new();
    
    
    #region 参数
    
    /// <summary>
    /// 菜品种类数据
    /// </summary>
    [Parameter]
    public List<ShowOrderItemVModel> Dishes { get; set; }

    [Parameter]
    public ConsumptionLogic OrderLogic { get; set; }


    /// <summary>
    /// A new Lazy is built on every access. It is true only when Dishes has more than one row, and
    /// false when Dishes is null, since a null count compared with 1 is false.
    /// </summary>
    private Lazy<bool> isBatchReturn => new Lazy<bool>(() => Dishes?.Count > 1);
    
    #endregion

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }
    
    protected override async Task OnInitializedAsync()
    {
        await Invoke(() =>
        {
            // A merged row adds all its OriginItems and any other row adds its single Item, so the
            // maps below hold one entry per underlying order item.
            items = Dishes.SelectMany(t => t.IsMerge ? t.OriginItems : new List<OrderItemData>() { t.Item! })
                .ToList().DeepCloneByEmit();

            // Quantities are held as text so they can be edited, and start at the full ordered
            // amount. ToDictionary throws if two items share an Id.
            itemNumMaps = items.ToDictionary(k => k.Id, v => v.ItemNum.ToString("g0"));
            // Records the ordered quantity of each item, before any edits, as its return maximum.
            itemMaxNumMaps = items.ToDictionary(k => k.Id, v => v.ItemNum);

            //打印厨打小票配置
            printKitBill = DataCache.Instance.OnlineConfig.OrderRefundAutoPrint;

            return Task.CompletedTask;
        });

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 保存修改的数据
    /// </summary>
    /// <returns></returns>
    public override async Task Submit()
    {
        await Invoke(async () =>
        {
            //判断修改理由是否为空
            LocalBusiness.CheckIsEmptyReason(reasonText, ReasonTypeEnum.退菜);

            // At least one item needs a quantity above zero. Otherwise an error is shown and the
            // dialog stays open.
            if (!itemNumMaps.Any(t => t.Value.ToDecimal() > 0))
            {
                await AlertDialog.ShowErrorMessage("退菜数量必需大于0");
                return;
            }
            
            // The first callback checks special return permission for the current user and the
            // second for the authorizing staff member. Both use the same map of item Id to
            // positive quantity.
            bool hasPermission = await RightVerifyPower(PosOperateType.POS_REFUND_ORDER_ITEM, 0, string.Empty, async () =>
                await UIHelper.CheckReturnItemsSpecialPermission(AlertDialog, OrderLogic.Consumption.Id, OrderLogic.OrderItems.DeepCloneByEmit(),
                    itemNumMaps.Where(t => t.Value.ToDecimal() > 0).ToDictionary(k => k.Key, v => v.Value.ToDecimal()), LocalData.CurrentUser
                ), async (authStaff)
                => await UIHelper.CheckReturnItemsSpecialPermission(AlertDialog,OrderLogic.Consumption.Id, OrderLogic.OrderItems.DeepCloneByEmit(),
                    itemNumMaps.Where(t => t.Value.ToDecimal() > 0).ToDictionary(k => k.Key, v => v.Value.ToDecimal()), authStaff));
            
            // If either check fails the dialog stays open. On success the result keeps only items
            // with a quantity above zero, so an item set to 0 is not returned.
            if (!hasPermission)
            {
                return;
            }

            //批量修改接口
            await Close(new ReturnOrderItemParamVModel
            {
                ReasonId = reasonId,
                ReasonName = reasonText,
                PrintKitBill = printKitBill,
                ItemIdNumMaps = itemNumMaps.Where(t => t.Value.ToDecimal() > 0).ToDictionary(k => k.Key, v => v.Value.ToDecimal())
            });
        });

    }


    /// <summary>
    /// 更改打印配置
    /// </summary>
    /// <param name="v1"></param>
    /// <returns></returns>
    private async Task OnPrintSetChanged(bool v1)
    {
        // If this check fails, printKitBill keeps its earlier value and the toggle change is
        // ignored.
        if (!await RightVerifyPower(PosOperateType.POS_ORDER_ITEMS_RETURN_PRINT))
        {
            return;
        }

        printKitBill = v1;
    }

}
