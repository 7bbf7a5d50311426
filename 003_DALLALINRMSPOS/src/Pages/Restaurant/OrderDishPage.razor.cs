/*
 * Code-behind for the restaurant dish-ordering dialog, which also serves as the settle view
 * depending on IsSettlePage. OnInitialized builds an OrderDishInteractive helper that owns the
 * ConsumptionService, and every later step reads the order through it. OnInitializedAsync loads
 * the wallpaper, sets the page type and order helper, starts sold-out monitoring, subscribes to
 * three message events and reloads all data. The first OnAfterRenderAsync then refreshes the cart
 * list, detects service fee plans and adds must-order dishes, after which it may start the deposit
 * or group-coupon flows. The helper's busy flag stays true from construction until that first
 * render finishes, which blocks Esc-close, and DisposeAsync undoes the subscriptions and the
 * timer.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Cores.ZhiPan;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

/// <summary>
/// 点菜页
/// </summary>
public partial class OrderDishPage : BaseDialog<OrderDishPageResult>, IOrderDishInteractive
{
    /// <summary>
    /// 消费单id
    /// </summary>
    [Parameter]
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 桌台Id
    /// </summary>
    [Parameter]
    public long TableId { get; set; }

    /// <summary>
    /// 是否来自结算页
    /// </summary>
    [Parameter]
    public bool IsSettlePage { get; set; }

    /// <summary>
    /// 是否可以收押金
    /// </summary>
    [Parameter]
    public bool CollectDeposit { get; set; }

    /// <summary>
    /// 是否来自附加优惠券
    /// </summary>
    [Parameter]
    public bool IsGroupCouponOrderDish { get; set; }

    /// <summary>
    /// 订单列表comp
    /// </summary>
    OrderDishListComp compOrderDishList;

    /// <summary>
    /// 菜谱列表comp
    /// </summary>
    DishDataListComp compDishList;

    /// <summary>
    /// 点菜页功能操作
    /// </summary>
    RestaurantOrderDishFuncComp orderDishFuncComp;

    /// <summary>
    /// 结算页功能操作
    /// </summary>
    RestaurantSettleFuncComp settleFuncComp;

    /// <summary>
    /// 结算组件
    /// </summary>
    SettleComp settleComp;

    /// <summary>
    /// 查找的内容textbox
    /// </summary>
    DallalinInput searchInput;

    /// <summary>
    /// 已点总份数
    /// </summary>
    decimal totalDishNum = 0;

    /// <summary>
    /// 已点总项数
    /// </summary>
    int totalDishCount = 0;

    /// <summary>
    /// 是否有服务费方案
    /// </summary>
    bool existsServiceFee = false;

    public int ContainerPageType => 0;
    /// <summary>
    /// Created once in OnInitialized with this page passed as both arguments; most members below
    /// dereference it without a null check, so they depend on OnInitialized having run first.
    /// </summary>
    OrderDishInteractive orderDishInteractive;

    /// <summary>
    /// Stays null until the order list component reference is captured by a render.
    /// </summary>
    public ShowOrderItemVModel SelectedItem => compOrderDishList?.SelectedItem;

    /// <summary>
    /// 是否处理扫码
    /// </summary>
    protected override bool HandleScanReceive => true;

    /// <summary>
    /// Read through the helper on every access, so when InitSettleData or RefreshConsumptionService
    /// replaces Service, every later use sees the new instance.
    /// </summary>
    ConsumptionService consumptionService { get => orderDishInteractive?.Service; }

    /// <summary>
    /// May remain null, so callers reach it only through the null-conditional operator.
    /// </summary>
    ZhiPanComp _zhiPanComp;

    /// <summary>
    /// 是否启用知盘设备
    /// </summary>
    bool _isZhiPanEnabled = false;
    /// <summary>
    /// Set only by OnZhiPanConnection from the device's connection result.
    /// </summary>
    bool _isZhiPanConnected = false;

    protected override void OnInitialized()
    {
        // The helper must exist before base initialization because AllowEscClose and the lifecycle
        // methods below read it.
        orderDishInteractive = new OrderDishInteractive(this, this);
        // Marked busy from the start so Esc cannot close the dialog while loading; the finally
        // block of the first render clears it.
        orderDishInteractive.IsExecuteFuncBusinessing = true;
        // Comparing with true treats a missing LocalConfig the same as a disabled setting.
        _isZhiPanEnabled = orderDishInteractive.LocalConfig?.IsShowIntelligentMenuMode == true;
        base.OnInitialized();
    }

    /// <summary>
    /// 知盘连接状态回调
    /// </summary>
    private Task OnZhiPanConnection(ZhiPanConnectionEventArgs e)
    {
        // Stores both the connection result and its message, then re-renders so the connection
        // state is shown.
        _isZhiPanConnected = e.Success;
        _zhiPanErrMsg = e.Message;
        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    /// 知盘扫描回调
    /// </summary>
    private Task OnZhiPanTagRead(ZhiPanTagReadEventArgs e)
    {
        // Hands the tag's block data and UID to the helper, which resolves them in the ordering
        // context.
        return orderDishInteractive.HandleZhiPanTag(e.BlockData, e.Uid);
    }

    public async override ValueTask DisposeAsync()
    {
        // Cleanup is wrapped so that an exception is only logged and base.DisposeAsync below still
        // runs.
        try
        {
            // 点餐页关闭后清空第二屏，避免残留上一单/上一餐段的商品信息
            UIHelper.SendSecondScreenMsg(new SecondScreenMsgData { AmountLogic = null, SelectedDish = null });

            await orderDishInteractive.DisposeAsync();
            // Pairs with SaleoutStateManager.BeginAsync in OnInitializedAsync.
            SaleoutStateManager.End();
            // Removes the same three handler methods registered in OnInitializedAsync, so a closed
            // page no longer reacts to broadcasts.
            MsgEvent.RemoveListener("DISH_REFRESH_EVENT", OnRefreshDishMsgReceive);
            MsgEvent.RemoveListener("ORDER_SUBMITTED_EVENT", OnOrderSubmittedByOther);
            MsgEvent.RemoveListener("ORDER_CHECKED_OUT_EVENT", OnOrderCheckedOutByOther);
            // Nulled after disposal so later code sees that no timer is active.
            refreshTimer?.Dispose();
            refreshTimer = null;
        }
        catch (Exception e)
        {
            LogUtil.Error("释放资源错误", e);
        }
        await base.DisposeAsync();
    }

    /// <summary>
    /// 缓存的桌面背景图
    /// </summary>
    string bgImageBase64;

    private System.Threading.Timer refreshTimer;

    OrderDishShopCartNumOperationComp numOperationComp;

    ShopSystemConfigVModel onlineConfig;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            // Keeps the cached online configuration for the wallpaper check and other page logic.
            onlineConfig = DataCache.Instance.OnlineConfig;
            // A wallpaper is fetched only when custom background settings exist, the default
            // wallpaper is switched off and a wallpaper value is set; otherwise bgImageBase64
            // stays null.
            if (onlineConfig.TableBackgroupCardCustomColor != null && !onlineConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper && !onlineConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
            {
                bgImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(onlineConfig.TableBackgroupCardCustomColor.Wallpaper);
            }
            // Seeds the group-order table selection with the table the page was opened for;
            // RefreshOrderDishes uses it to pick the order within a group.
            groupSelectedTableId = TableId;
            // The page type is fixed here from IsSettlePage; later code compares it to choose
            // order-page or settle-page behaviour.
            orderDishInteractive.PageType = IsSettlePage ? OrderDishPageType.SettlePage : OrderDishPageType.OrderDishPage;
            //显式指定<OrderDishHelper.OrderDishFromType> 构造函数的形参名称(防止 混淆)，否则在压缩后 的形参名称会发生变化
            orderDishInteractive.orderDishHelper = new OrderDishHelper(orderDishFromType: OrderDishHelper.OrderDishFromType.StandardOrder);

            // 初始化售罄监听
            await SaleoutStateManager.BeginAsync(SaleoutContextScope.All, LoadSaleoutsAsync);
            StartTimeFeeRefresh();

            // 初始化业绩归属人
            commissStaffs = DataCache.Instance.GetConsumptionCommissionSaffs();

            MsgEvent.Receive("DISH_REFRESH_EVENT", OnRefreshDishMsgReceive);   // 美食街排队叫号(取餐凭证补建或叫号结账会刷新，需要刷列表)
            // This handler and the next filter events to this consumption through IsCurrentOrder.
            MsgEvent.Receive("ORDER_SUBMITTED_EVENT", OnOrderSubmittedByOther);
            MsgEvent.Receive("ORDER_CHECKED_OUT_EVENT", OnOrderCheckedOutByOther);
            // Rebuilds the consumption service from the shopping cart and reloads dishes before
            // the first render, so the page opens with current data.
            await RefreshDishData();
        }
        catch (Exception ex)
        {
            // Failures are only logged; the first render then checks the service and order logic
            // and closes the page if they are missing.
            LogUtil.Error("OrderDishPage->Initialized加载数据错误", ex);
        }
    }

    bool _hasEnteredOrderDish = false;
    int _prevPageType = 0;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            try
            {
                // Runs first so that the order checks below work against a freshly reset settle
                // state.
                await ResetSettle();
                // Covers a failed load in OnInitializedAsync; after the error message the dialog
                // closes, and the finally block still clears the busy flag.
                if (consumptionService == null || consumptionService.OrderLogic == null)
                {
                    await AlertDialog.ShowErrorMessage("加载订单异常！");
                    await Close();
                    return;
                }
                // Called again here because the order list component now exists; before the first
                // render the call could only compute totals.
                await RefreshOrderDishes();
                //查询是否有服务费方案
                foreach (var order in consumptionService.OrderLogic.Orders)
                {
                    // One order on a floor with at least one service fee plan is enough; the loop
                    // stops at the first match.
                    if (DataCache.GetServiceFeePlans(order.Order.FloorId).Count > 0)
                    {
                        existsServiceFee = true;
                        break;
                    }
                }
                // Must run after the service is loaded, since it reads and updates the main
                // order's must-dish state.
                await CheckCreateOrderMustPlanDishes();//检查是否要创建订单必点菜
                orderDishFuncComp?.Refresh();
                settleFuncComp?.Refresh();
                this.StateHasChanged();
            }
            finally
            {
                // Cleared in finally, so Esc-close works again even after an exception or the
                // early return above.
                orderDishInteractive.IsExecuteFuncBusinessing = false;
            }

            // The deposit dialog and the group-coupon flow start only after the busy flag is
            // cleared, so they run as ordinary user operations.
            if (CollectDeposit) await BeginCollectDeposit();
            if (IsGroupCouponOrderDish)
            {
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg
                {
                    EventType = OrderOpeationEventType.ThirdGroupPayOrderDish
                });
            }
        }
        await base.OnAfterRenderAsync(firstRender);
        // Tells the helper that at least one render has completed.
        orderDishInteractive.IsRender = true;

        // ZhiPan tags are reset once, on the first later render that moves from the settle view to
        // the order view, and only if the order view was never shown before; for example, a page
        // opened from settlement resets them when the user first switches to ordering, but not on
        // later switches.
        if (!firstRender && !_hasEnteredOrderDish && _prevPageType == OrderDishPageType.SettlePage && orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
        {
            _zhiPanComp?.ResetActiveTags();
        }

        if (orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
            _hasEnteredOrderDish = true;
        // Remembered so the next render can detect a change of view.
        _prevPageType = orderDishInteractive.PageType;
    }
    //检查是否要创建订单必点菜
    private async Task CheckCreateOrderMustPlanDishes()
    {
        // The flag is stored on the main order, so must-order dishes are added at most once per
        // order, not on every page open.
        if (consumptionService.OrderLogic.MainOrder.Order.BusinessExtraVm.HasCheckMustDish)
        {
            //已经检查过无需再检查
            return;
        }
        // The previous value is restored rather than set to false, because on the first render
        // this runs while the flag is already true and must leave it true.
        bool oldIsInTheBusiness = orderDishInteractive.IsExecuteFuncBusinessing;
        orderDishInteractive.IsExecuteFuncBusinessing = true;
        try
        {
            // The checked status is saved before the dishes are created.
            await consumptionService.UpdateHasCheckMustDishStatus();
            await orderDishInteractive.CreateOrderMustPlanDishes();
        }
        finally
        {
            orderDishInteractive.IsExecuteFuncBusinessing = oldIsInTheBusiness;
        }
    }


    /// <summary>
    /// Esc closes the page only once the helper exists and no operation is running.
    /// </summary>
    protected override bool AllowEscClose => orderDishInteractive != null && !orderDishInteractive.IsExecuteFuncBusinessing;

    #region 操作菜品事件

    public bool IsFixedCookingContainter => false;

    /// <summary>
    /// Exposed so the helper can ask the page to re-render.
    /// </summary>
    public void ContainerStateHasChanged()
    {
        StateHasChanged();
    }

    /// <summary>
    /// 选中的桌台Id
    /// </summary>
    long groupSelectedTableId;

    /// <summary>
    /// 收押金
    /// </summary>
    /// <returns></returns>
    private async Task BeginCollectDeposit()
    {
        // Group orders never get a deposit dialog.
        if (consumptionService.OrderLogic.IsGroupOrder) return;

        // The dialog receives the order and a payment callback; it calls the callback with the
        // entered amount and chosen payment, and the returned bool reports success.
        DialogCompOption dialogCompOption = new DialogCompOption()
        {
            Title = "",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                { "OrderLogic", consumptionService.OrderLogic},
                { "OnPayFunc", new Func<decimal, BiPaymentPatternInfo, Task<bool>>(async (depositAmount, pay) =>
                {
                    // Changing an existing deposit needs the ChangeDeposit permission; a first
                    // deposit, with no PrepareAmount fee, or an unchanged amount skips the check.
                    // For example, an existing 100 with 200 entered asks for verification.
                    var prepareItem = consumptionService.OrderLogic.MainOrder.OrderFees.FirstOrDefault(t => t.FeeType == OrderFeeType.PrepareAmount);
                    if (prepareItem != null && prepareItem.OriginAmount != depositAmount)
                    {
                        if (!await RightVerifyPower(PosOperateType.RestaurantOrderDish_ChangeDeposit))
                        {
                            return false;
                        }
                    }

                    // Becomes true only if the deposit update below finishes inside the loading
                    // wrapper.
                    bool isOk = false;
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // Records both the operator and the authorizing staff with the new amount.
                        ChangeServiceFeeParamVModel vModel = new ChangeServiceFeeParamVModel();
                        vModel.OperatorName = LocalData.CurrentStaffName;
                        vModel.OperatorId = LocalData.CurrentStaffId;
                        vModel.AuthId = LocalData.AuthStaffId;
                        vModel.AuthName = LocalData.AuthStaffName;
                        vModel.Amount = depositAmount;
                        await consumptionService.CreateOrUpdatePrepareAmount(depositAmount, vModel);
                        StateHasChanged();
                        isOk = true;
                    }, "处理押金中...");
                    // The payment runs only after the deposit amount has been saved on the order.
                    if (isOk)
                    {
                        //收押金
                        isOk = await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg
                        {
                            EventType = OrderOpeationEventType.Pay,
                            Arg = pay,
                            Tag = new PayOpeationTagVModel
                            {
                                IsPrepareAmountPay = true,//是押金模式
                                PrepareAmount = depositAmount,//押金金额
                                IsQuicklyPay = false,
                            },
                            AfterExecute = new Func<string, Task>(async (str) =>
                            {
                                // A completed payment callback also marks success, alongside the
                                // result returned by ExecuteOpeation.
                                isOk = true;
                                await Task.CompletedTask;
                            })
                        });
                    }

                    // The receipt prints only when saving the amount and the payment both
                    // succeeded.
                    if (isOk)
                    {
                        //打印押金单
                        try
                        {
                            // A printing failure is logged and does not change the value returned
                            // to the dialog.
                            var printService = new PrintService();
                            await printService.AddTicketPrintTask(new DepositPrintModel
                            {
                                OrgName = ShopConfig.Instance.ShopName,
                                TableNo = consumptionService.OrderLogic?.Consumption?.TableNames ?? "",
                                DepositNumber = consumptionService.OrderLogic.Consumption.SerialNumber,
                                DepositType = "押金",
                                CustomerName = string.Empty,
                                CustomerPhone = string.Empty,
                                Remark = string.Empty,
                                OperatorName = ServiceContext.Current?.User?.DisplayName ?? "",
                                PayRecords = new List<BasePrintModel.PaymentRecord>
                                {
                                    new BasePrintModel.PaymentRecord
                                    {
                                        // The first record carries the total and the second
                                        // carries the payment method and paid amount; both equal
                                        // the deposit.
                                        PayTotalAmount = depositAmount.DecimalToStr(),
                                    },
                                    new BasePrintModel.PaymentRecord
                                    {
                                        PaymentPatternName=pay.PaymentPatternName,
                                        PayAmount = depositAmount.DecimalToStr(),
                                    }
                                },
                            }, PrintTicketType.Deposit);
                            // Saves the print records after the ticket is queued.
                            await printService.BatchSaveRecord();
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("打印押金单错误", ex);
                        }
                    }
                    return isOk;
                })},

            }
        };

        // The dialog result is not used; the callback above has already done all the work.
        await AlertDialog.ShowDialog<PrepareAmountPayDialog, PrepareAmountPayDialogResult>(dialogCompOption);

    }

    /// <summary>
    /// 处理扫码
    /// </summary>
    /// <param name="scanValue"></param>
    /// <returns></returns>
    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        // Only scans from the registered scanner device are handled; other sources are ignored.
        if (isFromRegisterDevice)
            await orderDishInteractive.HandleScanParse(scanValue);
    }


    #endregion

    #region 菜品信息最新操作

    /// <summary>
    /// 重新加载消费单上下文
    /// </summary>
    /// <returns></returns>
    public async Task RefreshConsumptionService()
    {
        // Rebuilds from the consumption id currently held by the loaded order, not from the
        // ConsumptionId parameter.
        orderDishInteractive.Service = await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionService.OrderLogic.Consumption.Id);
    }

    /// <summary>
    /// 设置操作项目Item(选中菜品)
    /// </summary>
    /// <returns></returns>
    public async Task SetSelectedItem(ShowOrderItemVModel item)
    {
        // Does nothing before the order list component exists.
        if (compOrderDishList != null)
            await compOrderDishList.SetSelectDish(item);
    }

    /// <summary>
    /// 刷新菜谱列表
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    private async Task OnRefreshDishMsgReceive(object? sender, MsgEventArgs e)
    {
        await Invoke(async () =>
        {
            // 数据刷新 和 点菜事件 是两个独立的事件，不能放在一块监听。
            // 如果放在同一个事件，则 收到 刷新 DISH_REFRESH_EVENT 事件的页面会 重新监听 点菜事件和数据刷新事件，这样操作菜品时点菜事件会触发两次。
            if ((bool)e.Data == false)  // 刷新菜谱
            {
                // The dish menu reloads only while the order view is shown; the settle view
                // ignores this refresh.
                if (orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
                {
                    await RefreshDishData();
                    StateHasChanged();
                }
            }
        });
    }

    /// <summary>
    /// 其他设备提交了当前消费单的订单
    /// </summary>
    private async Task OnOrderSubmittedByOther(object? sender, MsgEventArgs e)
    {
        // Events for other consumptions are ignored.
        if (!IsCurrentOrder(e)) return;
        await Invoke(async () =>
        {
            await InvokeAsync(async () =>
            {
            });
        });
    }

    /// <summary>
    /// 其他设备结账了当前消费单
    /// </summary>
    private async Task OnOrderCheckedOutByOther(object? sender, MsgEventArgs e)
    {
        // Reacts only when the checked-out consumption is the one open here.
        if (!IsCurrentOrder(e)) return;
        await Invoke(async () =>
        {
            await InvokeAsync(async () =>
            {
                // The notice offers only a cancel button, and the page closes whatever the user
                // clicks.
                await AlertDialog.ShowConfirm("订单已被其他设备结账", "操作提示",
                    showConfirm: false, showCancel: true,
                    size: Size.Small,
                    confirmText: "确认", cancelText: "取消");
                await Close();
            });
        });
    }

    private bool IsCurrentOrder(MsgEventArgs e)
    {
        // A match needs a positive ConsumptionId and a long payload; any other payload type counts
        // as not current.
        if (ConsumptionId > 0 && e.Data is long receivedConsumptionId)
            return receivedConsumptionId == ConsumptionId;

        return false;
    }

    private async Task GoBack()
    {
        // While an operation is running, Back closes the operation's open dialog instead of the
        // page.
        if (orderDishInteractive.IsExecuteFuncBusinessing)
        {
            await orderDishInteractive.ClosePageDialog();
        }
        else
        {
            await Close();
        }
    }

    /// <summary>
    /// 设置或取消多选操作
    /// </summary>
    /// <returns></returns>
    public async Task SetOrCancelMultiSelect()
    {
        // In the order view multi-select needs unsubmitted cart items; in the settle view it needs
        // already submitted items.
        if (orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
        {
            if (!compOrderDishList.Dishes.Any(t => t.Item.IsShopCart))
            {
                await AlertDialog.ShowErrorMessage("没有可操作的商品");
                return;
            }
        }
        else if (orderDishInteractive.PageType == OrderDishPageType.SettlePage)
        {
            if (!compOrderDishList.Dishes.Any(t => !t.Item.IsShopCart))
            {
                await AlertDialog.ShowErrorMessage("没有可操作的商品");
                return;
            }
        }

        // Any open operation dialog closes before the mode is toggled, so it cannot act on the old
        // selection.
        await orderDishInteractive.ClosePageDialog();
        orderDishInteractive.IsMultipleSelectItem = !orderDishInteractive.IsMultipleSelectItem;
        // The list component receives the new mode together with the page type, so it knows which
        // items may be selected.
        compOrderDishList.SetBatchItemSelectModel(orderDishInteractive.IsMultipleSelectItem, orderDishInteractive.PageType);
        if (orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
        {
            orderDishFuncComp.Refresh();
        }
        else if (orderDishInteractive.PageType == OrderDishPageType.SettlePage)
        {
            settleFuncComp.Refresh();
        }
    }

    /// <summary>
    /// 是否全选中
    /// </summary>
    /// <returns></returns>
    private bool IsAllMultipleItemSelected()
    {
        // A missing list component counts as not all selected.
        return compOrderDishList?.IsAllMultipleItemSelected() == true;
    }

    private int MultipleItemSelectedCount()
    {
        // A missing list component reports zero selected items.
        return compOrderDishList?.MultipleSelectedCount() ?? 0;
    }

    /// <summary>
    /// 选中/取消全部多选菜品
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    private async Task SelectOrUnSelectAll(bool state)
    {
        // Any open operation dialog closes before the whole selection changes.
        await orderDishInteractive.ClosePageDialog();
        compOrderDishList.SetBatchItemCheckAll(state);
        if (orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
        {
            orderDishFuncComp.Refresh();
        }
        else if (orderDishInteractive.PageType == OrderDishPageType.SettlePage)
        {
            settleFuncComp.Refresh();
        }
    }
    private async Task SelectPromoActivity()
    {
        // The promotion selection is handled entirely by the helper as an order operation.
        await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg
        {
            EventType = OrderOpeationEventType.SelectPromoActivity
        });
    }
    #endregion

    #region

    /// <summary>
    /// 重新加载菜谱
    /// </summary>
    /// <returns></returns>
    public async Task RefreshDishData()
    {
        // Times the whole reload and logs it together with the consumption id.
        using (var _ = LogUtil.TimeLog($"OrderDishPageResult->RefreshDishData，ConsumptionId={ConsumptionId}"))
        {
            // The service is recreated first so that LoadDatas and the component refreshes read
            // current data; each refresh is skipped when its component does not exist yet.
            await InitSettleData();
            await LoadDatas();

            await (settleComp?.Refresh() ?? Task.CompletedTask);
            await (compDishList?.Refresh() ?? Task.CompletedTask);
            await (compOrderDishList?.Refresh() ?? Task.CompletedTask);
        }
    }

    private string GetKitPrintErrMsg(long orderDishId)
    {
        // Only print records older than 60 seconds that carry an error message count; for example,
        // two records printed two minutes ago, both with the same error, yield that message once,
        // while a record from 30 seconds ago is left out.
        if (orderDishPrintRecords.TryGetValue(orderDishId, out var prints))
        {
            var errList = prints.Where(t => t.GetPrintTime().AddSeconds(60) < DateTime.Now && !t.GetErrorMessage().IsNullOrWhiteSpace()).ToList();
            if (errList.Any())
            {
                // Distinct messages are joined with semicolons.
                return string.Join(";", errList.Select(t => t.GetErrorMessage()).Distinct());
            }
        }
        return string.Empty;
    }

    #endregion

    #region 菜品售卖状态 - 基于内存缓存，消息驱动

    private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
    {
        // Returns the dish types with the helper's dish list, or an empty list when the helper is
        // missing.
        return Tuple.Create(GetShowDishTypes(), orderDishInteractive?.ListDishes ?? new List<DishPriceModel>());
    }

    /// <summary>
    /// 刷新菜品售罄缓存数据
    /// </summary>
    /// <returns></returns>
    public async Task RefreshDishSaleOutCacheData(bool refreshFromDb = false)
    {
        // An optional database reload comes first; recalculation then always uses the current cart
        // items so quantities already in the cart count toward sold-out state.
        if (refreshFromDb)
            await SaleoutStateManager.RefreshAsync();
        SaleoutStateManager.Recalculate(consumptionService?.OrderLogic?.GetShopCartItems());
        // Only the order view shows the dish list, so only it is refreshed.
        if (orderDishInteractive.PageType == OrderDishPageType.OrderDishPage)
            await (compDishList?.Refresh() ?? Task.CompletedTask);
    }
    /// <summary>加载售罄数据（热点监听开启时调用）</summary>
    private static async Task<List<SaleOutVModel>> LoadSaleoutsAsync()
        => await new DishSaleOutBusiness().GetAllSaleOutList();


    /// <summary>
    /// 检查菜品是否售罄（使用内存缓存，点单时最新检查）
    /// </summary>
    private static SaleoutCheckResult CheckDishSaleout(DishPriceModel dish)
        => SaleoutStateManager.BuildDishSaleoutResult(dish, (dishId, specId) =>
            SaleoutStateManager.Current?.CheckDish(dishId, specId) ?? SaleoutCheckResult.Empty);

    #endregion


    /// <summary>
    /// 刷新后上下文购物车数据
    /// </summary>
    /// <returns></returns>
    public async Task RefreshOrderDishes()
    {
        // Refreshes without a preferred selection.
        await RefreshOrderDishes(null);
    }
    public async Task RefreshOrderDishes(ShowOrderItemVModel defaultSelected)
    {
        // Does nothing until the consumption service is loaded.
        if (consumptionService == null) return;

        if (consumptionService.OrderLogic.IsGroupOrder)
        {
            // For a group order, the order of the selected table becomes the one shown.
            consumptionService.OrderLogic.SetSelectedOrderByTableId(groupSelectedTableId);
        }

        //已点总份数和总项数
        var shopCartItems = consumptionService.OrderLogic.OrderItems.Where(t => t.PackageFlag != OrderDishPackageFlag.Package && t.IsReturn == 0 && t.ItemType == OrderDishItemType.Normal);
        // Package rows, returned items and non-normal items are excluded; for example, rows of 2
        // and 1.5 portions give totalDishNum 3.5 and totalDishCount 2.
        totalDishNum = shopCartItems.Sum(t => t.ItemNum);
        totalDishCount = shopCartItems.Count();

        // Before the first render the list does not exist yet; the first render fills it.
        await (compOrderDishList?.ResetAllOrderData(consumptionService.OrderLogic, defaultSelected) ?? Task.CompletedTask);
    }

    /// <summary>
    /// 获取菜谱类型(重新加载)
    /// </summary>
    /// <returns></returns>
    private List<BiDishTypeInfo> GetShowDishTypes()
    {
        // Returns the helper's type list as it stands; it is not reloaded here.
        return orderDishInteractive.ListTypes;
    }

    /// <summary>
    /// 刷新会员信息
    /// </summary>
    /// <returns></returns>
    public async Task RefreshMemberCardDetailInfo(CardDetailVModel? card = null)
    {
        // Skipped when the settle component does not exist.
        await (settleComp?.RefreshMemberInfo(card) ?? Task.CompletedTask);
    }

    /// <summary>
    /// 结算上下文重新初始化，保证数据是最新的(防止页面加载好了，信息已经发生变化)
    /// </summary>
    /// <returns></returns>
    private async Task InitSettleData()
    {
        // Builds the service from the ConsumptionId parameter, replacing any earlier instance held
        // by the helper.
        orderDishInteractive.Service = await ConsumptionService.CreateConsumptionServiceFromShopCart(ConsumptionId);
    }
}
