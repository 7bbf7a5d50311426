/*
 * Keeps the dining table page's summary figures and long-press menu in step with the shared table
 * data. GetTableData copies the table list from TableOrderDataManager, rebuilds the order, guest
 * and amount totals from occupied tables, then reapplies the search and redraws.
 * TableMenuForLongPress stores the press position and table, redraws, waits for the menu component
 * to render and then triggers its click handler.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Handover;
using Point = System.Drawing.Point;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

/// <summary>
/// 桌台界面
/// </summary>
public partial class DiningTablePage : BasePage, IOrderDishInteractive
{
    private async void GetTableData()
    {
        try
        {
            allTables = TableOrderDataManager.AllTables;
            // The totals are reset first so that repeated refreshes do not add onto earlier
            // figures.
            totalOrderCount = 0;
            totalPeopleNum = 0;
            totalAmount = 0;
            foreach (var table in allTables)
            {
                // Only occupied tables count: with three tables where two hold 4 and 2 guests,
                // totalOrderCount ends at 2 and totalPeopleNum at 6.
                if (!table.IsEmpty)
                {
                    totalOrderCount++;
                    totalPeopleNum += table.CurrentOrder.PeopleNum;
                    totalAmount += table.CurrentOrder.TotalActualAmount;
                }
            }

            await DoSearchTable();
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            LogUtil.Error("获取桌台数据错误！", ex);
        }
    }
    private async Task DragHandleQrScannerEvent(bool isFromRegisterDevice, string scanValue)
    {
        if (isFromRegisterDevice)
        {
            //闪卡充值，直接进入查询
            var dallalinBarcode = new DecodeBarcodeRule(scanValue);
            if (dallalinBarcode.IsDallalinBarcode && dallalinBarcode.IsDespositBarcode)
            {
                await InvokeAsync(async () =>
                {
                });
            }
        }
    }
    private async Task TableMenuForLongPress(Point point, TableOrderVModel table)
    {
        leftMenuTable = new LongPressTableEvent
        {
            Left = point.X,
            Top = point.Y,
            Table = table
        };
        await InvokeAsync(StateHasChanged);
        int times = 0;
        // Polls every 10 ms for at most 200 rounds, roughly two seconds, then falls through
        // whether or not the component has rendered.
        while (tableLongPressMenuComp == null || !tableLongPressMenuComp.IsRender) //等待组件创建并加载
        {
            times++;
            if (times > 200)
            {
                break;
            }
            await Task.Delay(10).ConfigureAwait(false);
        }
        // The ConfigureAwait(false) above may resume off the UI context, so the click handler is
        // marshalled back with InvokeAsync.
        await InvokeAsync(async () => await tableLongPressMenuComp.OnClickEvent());
    }
}

/// <summary>
/// Holds the pending long-press menu's position and table, with Left and Top taken from the press
/// point's X and Y.
/// </summary>
internal class LongPressTableEvent
{
    public TableOrderVModel Table { get; set; }

    public int Left { get; set; }

    public int Top { get; set; }
}

public class ExecuteTablePageOrderFuncParam
{
    /// <summary>
    /// 功能类型
    /// </summary>
    public TableOrderDetailFuncType FuncType { get; set; }
    /// <summary>
    /// 当前桌台标识
    /// </summary>
    public string TableFlag { get; set; }

    /// <summary>
    /// 是否为开台后，直接打开操作，处理提示创建好订单后无法结算的问题 
    /// </summary>
    public bool IsFromOpenTable { get; set; } = false;

    public object Tag { get; set; }
}
