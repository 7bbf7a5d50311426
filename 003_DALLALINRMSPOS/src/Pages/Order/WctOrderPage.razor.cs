/*
 * Shows the orders for one status filter and keeps one of them selected, along with its parsed
 * order data and, when its status is 2, its consumption record. Initialization subscribes to the
 * new-order event and loads the list. The event only sets a flag and re-renders, so the list
 * itself changes only when RefreshOrders runs. RefreshOrders and OnSelectOrder share the selection
 * fields, and a refresh keeps the current selection when its id is still listed. Accepting or
 * rejecting an order reports the outcome to the cloud API, shows a message and then reloads.
 */
using System.Diagnostics.CodeAnalysis;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Wct;
using DALLALIN.RMS.Models.ParamModel.Wct;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.Models.ViewModels.Wct;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Business.Apis;

namespace DALLALIN.RMS.POS.Pages.Order;

public partial class WctOrderPage:BasePage
{
    [Inject]
    [NotNull]
    ClipboardService? ClipboardService { get; set; }

    /// <summary>
    /// Zero means nothing is selected, and RefreshOrders relies on that sentinel when it picks a
    /// default.
    /// </summary>
    long selectId;
    WctOrderDataModel? selectedOrder;
    PosWctOrderInfo? selectedWctOrder;
    /// <summary>
    /// Comes from the query's TNewOrderCount, separately from orderList, which is limited to
    /// orderStatus.
    /// </summary>
    int newOrderCount;
    bool isNewOrder;
    PosConsumptionInfo? selectedConsumption;
    List<PosWctOrderInfo> orderList = new List<PosWctOrderInfo>();
    /// <summary>
    /// Status filter passed to GetWctOrders; it starts at 1, which is also the only status
    /// RejectOrder accepts.
    /// </summary>
    int orderStatus = 1;

    public override async ValueTask DisposeAsync()
    {
        try
        {
            // A failed listener removal is swallowed so that base disposal still runs.
            MsgEvent.RemoveListener("NEW_WCT_ORDER_EVENT", NewWctOrderMessage);
        }
        catch
        { }
        await base.DisposeAsync();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Paired with the removal in DisposeAsync, so a disposed page no longer receives the
        // event.
        MsgEvent.Receive("NEW_WCT_ORDER_EVENT", NewWctOrderMessage);

        await RefreshOrders();
    }

    /// <summary>
    /// 设置订单状态
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    async Task SetOrderStatus(int status)
    {
        orderStatus = status;
        // Changing the filter reloads the list, and the selection moves to the first order if the
        // old one is not in the new list.
        await RefreshOrders();
    }

    /// <summary>
    /// 新订单
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    async Task NewWctOrderMessage(object sender, MsgEventArgs e)
    {
        // Only raises the flag; RefreshOrders clears it when it reloads.
        isNewOrder = true;
        // The event may arrive off the render thread, so InvokeAsync runs StateHasChanged on the
        // component's dispatcher.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// 刷新订单
    /// </summary>
    /// <returns></returns>
    async Task RefreshOrders()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            isNewOrder = false;

            var queryRes = await new OrderBusiness().GetWctOrders(orderStatus);
            orderList = queryRes.RList;
            newOrderCount = queryRes.TNewOrderCount;

            //当前选中的订单仍在的话
            if (selectId > 0)
            {
                // For example, with selectId 15 and new ids 12 and 14, the selection is cleared
                // here and the next block selects 12.
                if (!orderList.Any(t => t.Id == selectId))
                {
                    selectedOrder = null;
                    selectedWctOrder = null;
                    selectId = 0;
                }
                else
                {
                    // Forced because the same id may carry changed details, such as a new status,
                    // after the reload.
                    await OnSelectOrder(selectId, true);
                }
            }
            //默认选中第一个
            if (selectId == 0)
            {
                // An empty list leaves selectId at 0, so nothing is selected or loaded.
                selectId = orderList.FirstOrDefault()?.Id ?? 0;
                if (selectId > 0)
                {
                    await OnSelectOrder(selectId, true);
                }
            }
        });
    }

    /// <summary>
    /// 复制订单编号
    /// </summary>
    /// <returns></returns>
    async Task OnClipSerialNumber()
    {
        await ClipboardService.Copy(selectedWctOrder?.WctOrderSerial);
        await AlertDialog.ShowInfoMessage("已复制");
    }

    async Task OnSelectOrder(long orderId, bool forceRefresh)
    {
        // Clicking the already loaded order does nothing unless forceRefresh is set.
        if (selectId == orderId && selectedOrder != null && !forceRefresh)
        {
            return;
        }
        selectId = orderId;

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var dal = new OrderBusiness();
            selectedWctOrder = await dal.GetWctOrderDetail(selectId);
            // OrderData holds JSON, deserialized into the model that ReceiveOrder hands to the
            // import.
            selectedOrder = JsonConvert.DeserializeObject<WctOrderDataModel>(selectedWctOrder.OrderData);
            // A consumption record is loaded only for status 2; otherwise it is cleared so one
            // from an earlier selection is not shown.
            if (selectedWctOrder.Status == 2)
            {
                selectedConsumption = dal.GetConsumptionById(selectedWctOrder.ConsumptionId);
            }
            else
            {
                selectedConsumption = null;
            }
        });
    }

    /// <summary>
    /// 接单
    /// </summary>
    /// <returns></returns>
    async Task ReceiveOrder()
    {
        if (selectedWctOrder == null || selectedOrder == null)
        {
            await AlertDialog.ShowErrorMessage("请选择要处理的订单");
            return;
        }

        await InvokeInLoading(async () => {
            var result = new WctOrderImportResultVModel();
            // An empty or whitespace result means success, and any other text is the error shown
            // to the user.
            string errMsg = await ConsumptionService.BeginImportWctOrder(selectedOrder, LocalData.CurrentStaffId, LocalData.CurrentStaffName);
            //处理订单导入状态
            var dal = new OrderBusiness();
            if (!errMsg.IsNullOrWhiteSpace())
            {
                result.ErrMsg = errMsg;
                result.Status = WctOrderImportStatus.ErrorOfSystem;
            }
            else
            {
                // The import returns only an error text, so the consumption id is read back from
                // the order's row afterwards.
                result.ConsumptionId = TryConvertUtil.ToLong(dal.AdoGetScalar($"SELECT consumption_id FROM pos_wct_order WHERE id={selectedWctOrder.Id}"));
                result.Status = WctOrderImportStatus.Success;
            }
            //上报到云端接口
            await new WctApi().UploadOrderImportStatus(new UploadOrderImportStatusRequestModel()
            {
                Id = selectedWctOrder.OnlineDataId,
                Status = result.Status,
                ErrorMsg = result.ErrMsg,
                ImportLogId = result.ImportLogId,
                ConsumptionId = result.ConsumptionId
            });
            // The cloud report above is sent for failures as well, before this message.
            if (result.Status == WctOrderImportStatus.Success)
            {
                await AlertDialog.ShowInfoMessage("接单成功");
            }
            else
            {
                await AlertDialog.ShowErrorMessage(result.ErrMsg);
            }
            await RefreshOrders();
        },"处理中...");
    }

    /// <summary>
    /// 拒单
    /// </summary>
    /// <returns></returns>
    async Task RejectOrder()
    {
        await InvokeInLoading(async () => {

            var dal = new OrderBusiness();
            // Status is re-read from the store instead of the cached selection, because it may
            // have changed since the list loaded.
            var latest = await dal.GetWctOrderDetail(selectedWctOrder.Id);
            if (latest.Status != 1)
            {
                await RefreshOrders();
                // The list is refreshed first so it shows the current status, and the exception
                // then ends the action before anything is reported.
                throw new MessageException("订单状态错误");
            }

            //上报到云端接口
            await new WctApi().UploadOrderImportStatus(new UploadOrderImportStatusRequestModel()
            {
                Id = selectedWctOrder.OnlineDataId,
                Status = WctOrderImportStatus.Rejected,
                ErrorMsg = "测试",
                ImportLogId = selectedWctOrder.Id,
                ConsumptionId = selectedWctOrder.ConsumptionId
            });
            // The local status is set to 3 only after the cloud report call has returned.
            ConsumptionService.SetWctOrderStatus(selectedWctOrder.Id, 3, LocalData.CurrentStaffId, LocalData.CurrentStaffName);
            await AlertDialog.ShowInfoMessage("拒单成功");
            await RefreshOrders();
        },"处理中...");
    }
}
