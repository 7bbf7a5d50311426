/*
 * Shows third-party takeout orders in a point-of-sale page, grouped by status tab, and sends order
 * operations such as accept, reject, cook, refund and delivery to ThirdTakeoutService. Orders come
 * from ThirdTakeoutBusiness.FindOrderList into _takeoutOrders. FilterOrder then narrows them by
 * tab, keyword, platform and history status into _displayTakeoutOrders and selects the first row,
 * which loads its ConsumptionLogic. Every operation goes through OrderOperate, which needs a
 * selected order and reloads the whole list after success. The page also reloads on the
 * TAKEOUT_ORDER_DATA_CHANGED_EVENT message, which is subscribed after the first load and removed
 * in Dispose.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.ThirdTakeout;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout;
using DALLALIN.RMS.Models.ViewModels.ThirdTakeout;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.SharePages;
using SqlSugar;
using EnumDescription = DALLALIN.RMS.Common.Attributes.EnumDescription;

namespace DALLALIN.RMS.POS.Pages.Order;

public partial class ThirdTakeoutPage : BaseComponent, IDisposable
{
    /// <summary>
    /// Current status tab. FilterOrder keeps only orders whose OrderStatusTab equals it, and
    /// ChangeTabOrderStatus sets it and then reloads everything.
    /// </summary>
    private ThirdTakeoutOrderTab _tabOrderStatus = ThirdTakeoutOrderTab.WatingAcceptOrder;

    /// <summary>
    /// The row the operation buttons act on. FilterOrder resets it to null and then to the first
    /// displayed order, so after any reload the selection returns to the top row.
    /// </summary>
    private ThirdTakeoutOrderVModel _selectedOrder;

    /// <summary>
    /// 用于展示消费单的结算逻辑
    /// </summary>
    public ConsumptionLogic _consumptionLogic = null;

    /// <summary>
    /// Sub-filter used only on the history tab: 1 hides 完成 orders, 3 keeps only 完成 orders, and any
    /// other value, such as the initial 0, applies no status filter.
    /// </summary>
    private int _historyStatus = 0;

    /// <summary>
    /// Per-tab order counts, rebuilt on each query from the freshly loaded list.
    /// </summary>
    private List<TakeoutOrderTab> tabCounts = new List<TakeoutOrderTab>();

    /// <summary>
    /// Full list from the last FindOrderList call; every filter pass starts from this list.
    /// </summary>
    private List<ThirdTakeoutOrderVModel> _takeoutOrders = new List<ThirdTakeoutOrderVModel>();

    /// <summary>
    /// Orders after the tab and keyword filters only, captured before the platform and history
    /// filters are applied.
    /// </summary>
    private List<ThirdTakeoutOrderVModel> _filterTakeoutOrders = new List<ThirdTakeoutOrderVModel>();
    /// <summary>
    /// Final rows after all filters; its first item becomes the selected order.
    /// </summary>
    private List<ThirdTakeoutOrderVModel> _displayTakeoutOrders = new List<ThirdTakeoutOrderVModel>();

    /// <summary>
    /// Search text matched against ReceiverPhone or ThirdDaySeq. FilterOrder trims it in place, and
    /// blank or null text turns the keyword filter off.
    /// </summary>
    private string _keyword = string.Empty;

    /// <summary>
    /// Platform filter starting at 0; FilterOrder skips platform filtering when it equals 无.
    /// </summary>
    private ThirdPlatformType _thirdPlatformType = 0;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await RefreshTakeoutOrders();

        // Subscribed only after the initial load has finished, so this handler never runs while
        // the page's first query is still in progress.
        MsgEvent.Receive("TAKEOUT_ORDER_DATA_CHANGED_EVENT", OnTakeoutOrderDataChanged);
    }

    public void Dispose()
    {
        // Removes the same handler added in OnInitializedAsync, so a disposed page no longer
        // reloads on messages.
        MsgEvent.RemoveListener("TAKEOUT_ORDER_DATA_CHANGED_EVENT", OnTakeoutOrderDataChanged);
    }

    private async Task OnTakeoutOrderDataChanged(object sender, EventArgs e)
    {
        try
        {
            // The message may arrive outside the renderer's synchronization context, so the reload
            // and StateHasChanged are dispatched through InvokeAsync. StateHasChanged is needed
            // because no UI event caused this update.
            await InvokeAsync(async () =>
            {
                await RefreshTakeoutOrders();
                StateHasChanged();
            });
        }
        catch (Exception ex)
        {
            // A failed reload is only logged; the page keeps showing the previous list.
            LogUtil.Error("刷新外卖列表数据失败", ex);
        }
    }

    //最近3天的订单
    private async Task QueryTakeoutOrders()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // This query is deferred and runs only when tabCounts is built below, after
            // _takeoutOrders has been replaced. That is why the counts come from the newly fetched
            // orders; materializing it before the fetch would count the old list.
            var ls = Enum.GetValues<ThirdTakeoutOrderTab>().Select(x => new TakeoutOrderTab()
            {
                Tab = x,
                OrderCount = _takeoutOrders.Count(order => order.OrderStatusTab == x)
            });

            _takeoutOrders = await new ThirdTakeoutBusiness().FindOrderList(7);
            tabCounts = [.. ls];
            // Re-applies the current filters and the default selection to the new list.
            await FilterOrder();
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// 历史订单列表状态
    /// </summary>
    /// <param name="status"></param>
    private async Task FilterHistoryStatus(int status)
    {
        // Clicking the active status does nothing, which avoids a refilter that would also move
        // the selection back to the first row.
        if (_historyStatus == status)
        {
            return;
        }

        _historyStatus = status;
        await FilterOrder();
    }

    private async Task FilterPlatformType(ThirdPlatformType type)
    {
        // Same guard as for the history status: an unchanged platform keeps the current rows and
        // selection.
        if (_thirdPlatformType == type)
        {
            return;
        }
        _thirdPlatformType = type;
        await FilterOrder();
    }

    private async Task FilterOrder()
    {
        // The filters are chained lazily on this sequence and are only evaluated when materialized
        // below.
        var filterTakeoutOrders = _takeoutOrders.Where(order => order.OrderStatusTab == _tabOrderStatus);

        //关键字过滤
        _keyword = _keyword?.Trim();
        if (!string.IsNullOrWhiteSpace(_keyword))
        {
            // Substring match: for example, keyword 12 keeps an order whose ReceiverPhone or
            // ThirdDaySeq contains 12 anywhere.
            filterTakeoutOrders = filterTakeoutOrders.Where(t => t.ReceiverPhone.Contains(_keyword) || t.ThirdDaySeq.Contains(_keyword));
        }

        _filterTakeoutOrders = [.. filterTakeoutOrders];

        //平台过滤
        if (_thirdPlatformType != ThirdPlatformType.无)
        {
            filterTakeoutOrders = filterTakeoutOrders.Where(t => t.ThirdPlatformType == _thirdPlatformType);
        }

        //如果是历史订单，再作状态过滤
        if (ThirdTakeoutOrderTab.HistoryOrder == _tabOrderStatus)
        {
            // Example: on the history tab with _historyStatus 3, only orders whose OrderStatus is
            // 完成 remain. On any other tab this block is skipped, whatever _historyStatus holds.
            if (_historyStatus == 1)
            {
                filterTakeoutOrders = filterTakeoutOrders.Where(t => t.OrderStatus != ThirdTakeoutOrderStatus.完成);
            }
            else if (_historyStatus == 3)
            {
                filterTakeoutOrders = filterTakeoutOrders.Where(t => t.OrderStatus == ThirdTakeoutOrderStatus.完成);
            }
        }

        _displayTakeoutOrders = [.. filterTakeoutOrders];

        //有数据，默认选中第一行
        _selectedOrder = null;
        // An empty result leaves _selectedOrder null, which the operation methods check for before
        // acting.
        if (_displayTakeoutOrders.Count > 0)
        {
            await SelectOrder(_displayTakeoutOrders?.FirstOrDefault());
        }
    }

    private async Task RefreshTakeoutOrders()
    {
        await QueryTakeoutOrders();
    }

    private async Task ChangeTabOrderStatus(ThirdTakeoutOrderTab tab)
    {
        // The tab is set first, then the list is fetched again from the service rather than only
        // refiltered, so the rows and counts are current.
        _tabOrderStatus = tab;

        //执行获取外卖订单逻辑
        await QueryTakeoutOrders();
        await Task.CompletedTask;
    }

    public async Task SelectOrder(ThirdTakeoutOrderVModel order)
    {
        _selectedOrder = order;

        // Loads the settlement logic for the chosen order's ConsumptionId each time the selection
        // changes.
        await Invoke(async () => _consumptionLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(_selectedOrder.ConsumptionId));


        await Task.CompletedTask;
    }

    /// <summary>
    /// 拒单
    /// </summary>
    /// <returns></returns>
    private async Task RejectOrder()
    {
        // The reject dialog is given 美团 as its ThirdPlatformType parameter.
        var option = new DialogCompOption()
        {
            Title = "",
            FullScreen = false,
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object>
            {
                { "ThirdPlatformType", ThirdPlatformType.美团 }
            }
        };

        var result = await AlertDialog.ShowDialog<ThirdTakeoutRejectDialog, ThirdTakeoutRejectDialog.DialogResult>(option);
        // A null result means the dialog was dismissed. No selection check happens here, so
        // OrderOperate performs it after the dialog closes.
        if (result != null)
        {
            var model = new ThirdTakeoutCancelParamModel
            {
                ReasonCode = result.ReasonCode,
                ReasonText = result.ReasonText,
            };
            // The reason code and text travel as JSON in ExtendParams.
            await OrderOperate(ThirdTakeoutOperationType.拒单, model.ToJson());
        }
    }


    /// <summary>
    /// 接单
    /// </summary>
    /// <returns></returns>
    private async Task AcceptOrder()
    {
        if (_selectedOrder == null)
        {
            await AlertDialog.ShowErrorMessage("请先选择要操作的订单");
            return;
        }
        // Accepting sends the selected order's consumption id and serial number as JSON
        // ExtendParams.
        var paramModel = new ThirdTakeoutAcceptParamModel
        {
            ConsumptionId = _selectedOrder.ConsumptionId,
            ConsumptionSerialNumber = _selectedOrder.ConsumptionSerialNumber,
            //操作
            OperationType = ThirdTakeoutConsumptionOperationType.接单,
        };
        await OrderOperate(ThirdTakeoutOperationType.接单, paramModel.ToJson());
    }

    /// <summary>
    /// 下单制作
    /// </summary>
    /// <returns></returns>
    private async Task Cook()
    {
        await OrderOperate(ThirdTakeoutOperationType.下单制作);
    }

    /// <summary>
    /// 作废申请
    /// </summary>
    /// <returns></returns>
    private async Task Cancel()
    {
        if (_selectedOrder == null)
        {
            await AlertDialog.ShowErrorMessage("请先选择要操作的订单");
            return;
        }

        var param = new DialogCompOption()
        {
            Title = "选择作废原因",
            Size = Size.ExtraExtraLarge,
        };

        var result = await AlertDialog.ShowDialog<TakeoutOrderCancelDialog, CancelOrderParamVModel>(param);
        // A null result means the dialog was dismissed; otherwise the chosen cancel model is
        // serialized unchanged as ExtendParams.
        if (result != null)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await OrderOperate(ThirdTakeoutOperationType.作废, result.ToJson());
            }, "加载中，请稍候...");
        }
    }

    /// <summary>
    /// 补打
    /// </summary>
    /// <returns></returns>
    private async Task RePrint()
    {
        // Unlike the other operations, a missing selection here is only logged and not shown to
        // the user.
        if (_selectedOrder == null)
        {
            LogUtil.Warn("请先选择要操作的订单");
            return;
        }

        try
        {
            LogUtil.Info($"补打订单: 订单ID={_selectedOrder.Id}");
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Requests all three takeout print types for the selected order.
                var param = new ThirdTakeoutPrintParamModel
                {
                    TakeoutOrderId = _selectedOrder.Id,
                    IsPrintTakeout = true,
                    IsPrintTakeoutKitchenTotal = true,
                    IsPrintTakeoutTangkou = true
                };
                await new ThirdTakeoutService().Print(param, true);

                // Shown only if Print returns without throwing.
                await AlertDialog.ShowInfoMessage("打印命令已发送");
            }, "加载中，请稍候...");
        }
        catch (Exception ex)
        {
            LogUtil.Error($"补打失败: 订单ID={_selectedOrder.Id}", ex);
        }
    }

    /// <summary>
    /// 制作完成
    /// </summary>
    /// <returns></returns>
    private async Task CookCompleted()
    {
        await OrderOperate(ThirdTakeoutOperationType.制作完成);
    }

    /// <summary>
    /// 确认出餐
    /// </summary>
    /// <returns></returns>
    private async Task MealConfirm()
    {
        await OrderOperate(ThirdTakeoutOperationType.出餐);
    }

    /// <summary>
    /// 拒退单
    /// </summary>
    /// <returns></returns>
    private async Task RejectRefund()
    {
        await OrderOperate(ThirdTakeoutOperationType.拒绝退单);
    }

    /// <summary>
    /// 同意退单
    /// </summary>
    /// <returns></returns>
    private async Task AgreeRefund()
    {
        // The selected order is handed to the dialog, and the dialog's choice about printing
        // refunded dishes is forwarded as IsPrintRefundDish.
        var param = new DialogCompOption()
        {
            Title = "",
            FullScreen = false,
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object>
            {
                { "TakeoutOrder", _selectedOrder },
            }
        };

        var result = await AlertDialog.ShowDialog<ThirdTakeoutAgreeRefundDialog, ThirdTakeoutAgreeRefundDialog.DialogResult>(param);
        if (result != null)
        {
            var paramModel = new ThirdTakeoutAgreeRefundParamModel
            {
                IsPrintRefundDish = result.IsPrintRefundDish
            };
            await OrderOperate(ThirdTakeoutOperationType.同意退单, paramModel.ToJson());
        }
    }

    /// <summary>
    /// 配送
    /// </summary>
    /// <returns></returns>
    private async Task StartDelivery()
    {
        await OrderOperate(ThirdTakeoutOperationType.开始配送);
    }

    /// <summary>
    /// 配送完成
    /// </summary>
    /// <returns></returns>
    private async Task CompleteDelivery()
    {
        await OrderOperate(ThirdTakeoutOperationType.配送完成);
    }

    /// <summary>
    /// 完结订单
    /// </summary>
    /// <returns></returns>
    private async Task OrderComplete()
    {
        await OrderOperate(ThirdTakeoutOperationType.完结订单);
    }

    private async Task OrderOperate(ThirdTakeoutOperationType orderOperateType, string extendParams = null)
    {
        if (_selectedOrder == null)
        {
            await AlertDialog.ShowErrorMessage("请先选择要操作的订单");
            return;
        }
        // The id is copied because the refresh below reassigns _selectedOrder; the copy keeps both
        // log lines naming the order that was operated on.
        var orderId = _selectedOrder.Id;
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            try
            {
                ThirdOrderOperateRequestModel request = new ThirdOrderOperateRequestModel
                {
                    OrderId = orderId,
                    OperationType = orderOperateType,
                    ExtendParams = extendParams
                };
                // Operations without extra input pass extendParams as null; the others carry JSON
                // built by their caller.
                await Invoke(async () => await new ThirdTakeoutService().OperateOrderAsync(request));
                LogUtil.Info($"{EnumDescription.GetDescription(orderOperateType)}成功: 订单ID={orderId}");

                // The reload runs only after success, so the list shows the new status and the
                // selection moves to the first row of the current tab.
                await RefreshTakeoutOrders();
            }
            catch (Exception ex)
            {
                // A failure is only logged: the list is not reloaded and the selection stays on
                // the same order.
                LogUtil.Error($"{EnumDescription.GetDescription(orderOperateType)}失败: 订单ID={orderId}", ex);
            }

        }, "加载中，请稍候...");
    }

    /// <summary>
    /// Row model for tabCounts. TabName is read from the enum's description on each access, and
    /// OrderCount is the number of loaded orders in that tab.
    /// </summary>
    public class TakeoutOrderTab
    {
        public ThirdTakeoutOrderTab Tab { get; set; }
        public string TabName => Tab.GetDescription();
        public int OrderCount { get; set; } = 0;
    }
}
