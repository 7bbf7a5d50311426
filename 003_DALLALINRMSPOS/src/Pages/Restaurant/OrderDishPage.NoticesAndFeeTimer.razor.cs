/*
 * Holds this page's timer-driven refresh of per-minute service fees, along with its prompts for
 * when another device places or checks out the same order. The notify methods marshal through
 * InvokeAsync onto the component's synchronization context before showing the confirm dialog, then
 * either refresh consumption and dish data or close the page. The timer callback pauses the timer
 * while it works and re-arms it in finally.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Print;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class OrderDishPage : BaseDialog<OrderDishPageResult>, IOrderDishInteractive
    {
        /// <summary>
        /// Milliseconds; 60000 means the fee refresh runs about once a minute. It is used as both
        /// due time and period when the timer is re-armed.
        /// </summary>
        private int refreshInterval = 60000; // 刷新间隔，默认为1分钟
        private string lastSelectedItemId = string.Empty; // 上次选中的订单项ID

        private List<SelectedItem> groupOrders = new();

        private string keyword = String.Empty;


        List<BiStaffInfo> commissStaffs = new();

        List<BiFloorInfo> floors = new();

        /// <summary>
        /// 商品Id->出单机器
        /// </summary>
        private Dictionary<long, List<BiPrinterInfo>> orderDishPrintRecords = new();

        #region 节点状态检查
        private string _zhiPanErrMsg = String.Empty;
        #endregion

        /// <summary>
        /// 提示订单已被其他设备下单，并刷新点菜数据
        /// </summary>
        private async Task NotifyOrderPlacedByOtherDevice()
        {
            // Runs the core on the renderer's context, so the dialog and rendering happen there
            // rather than on the caller's thread.
            await InvokeAsync(NotifyOrderPlacedByOtherDeviceCore);
        }

        private async Task NotifyOrderPlacedByOtherDeviceCore()
        {
            await AlertDialog.ShowConfirm("订单已被其他设备下单", "操作提示", false, true, Size.Small, "确认", "取消");
            // Runs only after the user dismisses the prompt: consumption data is reloaded first so
            // RefreshDishData redraws from current values.
            await orderDishInteractive.RefreshConsumptionService();
            await InvokeAsync(RefreshDishData);
        }

        /// <summary>
        /// 提示订单已被其他设备结账，并关闭点菜页面
        /// </summary>
        private async Task NotifyOrderCheckedOutByOtherDevice()
        {
            await InvokeAsync(NotifyOrderCheckedOutByOtherDeviceCore);
        }

        private async Task NotifyOrderCheckedOutByOtherDeviceCore()
        {
            await AlertDialog.ShowConfirm("订单已被其他设备结账", "操作提示", false, true, Size.Small, "确认", "取消");
            await Close();
        }

        /// <summary>
        /// Being async void, anything thrown here would escape; the empty catch keeps such failures
        /// inside the callback.
        /// </summary>
        private async void OnTimerCallback(object? stateInfo)
        {
            try
            {
                if (refreshTimer == null) return; // 如果定时器已注销则跳出
                // Stops further ticks so a slow refresh cannot overlap the next callback.
                refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
                // This early return still passes through finally, so the timer resumes.
                if (consumptionService is null)
                    return;
                // 统计服务时间功能费
                if (consumptionService.OrderLogic.OrderFees.Any(t => t.FeeType == OrderFeeType.服务费 &&
                          t.ServiceFeeType == ServiceFeePlanType.分钟服务费 &&
                          t.ServiceTimeRecord.Status == ServiceFeeTimeStatus.进行中))
                {
                    // Skipped unless some service fee is per-minute and still running, avoiding
                    // needless re-renders.
                    await consumptionService.RefreshTimeServiceFeeAmount();
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch { }
            finally
            {
                if (refreshTimer != null)
                {
                    try
                    {
                        // Timer.Change can throw if the timer was disposed meanwhile; the catch
                        // swallows it.
                        refreshTimer.Change(refreshInterval, refreshInterval);
                    }
                    catch { }
                }
            }
        }
    }
}
