/*
 * Code-behind for the snack (quick-order) ordering page. OnInitialized creates the shared
 * OrderDishInteractive, and OnInitializedAsync then loads the device and shop configs, checks the
 * ordering mode, prepares the quick payment and navigation buttons, builds the dish lists and
 * calls ResetSettle, which creates the snack order when none exists. After that, nearly every
 * button, scan, scale reading or ZhiPan tag is passed to OrderDishInteractive, mostly as an
 * OrderOpeationEventArg sent to ExecuteOpeation. The order itself (Service), the dish and type
 * lists and the current PageType all live on that object. DisposeAsync undoes the saleout session,
 * the refresh-event subscription and the second-screen content set up during loading.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Cores.ZhiPan;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Handover;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Handover;
using DALLALIN.RMS.POS.Pages.Views.SnackOrders.Dish.Components;
namespace DALLALIN.RMS.POS.Pages.Snack
{
    public partial class SnackOrderDishPage : BasePage, IOrderDishInteractive
    {
        /// <summary>
        /// Navigation entries with DisplayType 1 and IsShow set, in SortIndex order and with no
        /// limit on count; SetQuicklyFuncItem rebuilds this list.
        /// </summary>
        private List<SelectedItem> quicklyFuncItems = new List<SelectedItem>();

        /// <summary>
        /// At most two navigation entries with DisplayType 2, built in SetQuicklyFuncItem from the
        /// same config as quicklyFuncItems.
        /// </summary>
        private List<SelectedItem> flattenFuncItems = new List<SelectedItem>();

        /// <summary>
        /// Dish search text. AfterOrderDish clears it or selects it after a dish is added, and
        /// AfterKeywordChanged reloads the full dish list when it becomes empty.
        /// </summary>
        private string keyword = string.Empty;
        /// <summary>
        /// Component references. Most calls below go through null-conditional access, so an unset
        /// reference is skipped rather than thrown on; SelectOrUnSelectAll, SetOrCancelMultiSelect
        /// and the selection checks call them directly.
        /// </summary>
        private SnackOrderDishFuncComp? compFuncItems;
        private OrderDishListComp? compOrderDishList;
        private DishDataListComp? compDishList;
        private FixedCookingAndFeedingComp? selectCookingComp;
        /// <summary>
        /// Sum of ItemNum over the counted dish lines, so weighed dishes add fractions; set in
        /// RefreshOrderDishes.
        /// </summary>
        private decimal totalDishNum;
        /// <summary>
        /// Number of counted dish lines, whatever their quantities; set together with totalDishNum.
        /// </summary>
        private int totalDishCount;
        /// <summary>
        /// Count of hung snack orders, loaded in InitSettleData and passed as the Arg of the
        /// SnackHangBill operation.
        /// </summary>
        private int hangOrderCount;
        private SettleComp? settleComp;
        /// <summary>
        /// Commission staff from the cache, reloaded on each RefreshDishData; also feeds
        /// HasCommissionStaff in GetFuncDisplay.
        /// </summary>
        private List<BiStaffInfo> commissStaffs = new List<BiStaffInfo>();
        /// <summary>
        /// Up to four payment types shown as quick-pay buttons, in the order set by the device's
        /// fast-payment sort config.
        /// </summary>
        private List<BiPaymentPatternInfo> fastPayments = new List<BiPaymentPatternInfo>();
        /// <summary>
        /// PaymentPatternId to availability flag. Only online payment, voucher, balance and
        /// free-checkout types get an entry; other types, and online types whose lookup failed,
        /// have no key at all.
        /// </summary>
        private Dictionary<long, bool> payIsOpenedMap = new Dictionary<long, bool>();

        /// <summary>
        /// Shop-wide config and device config, both assigned at the start of OnInitializedAsync;
        /// later members such as IsFixedCookingContainter and ElecSaleStable read them without null
        /// checks.
        /// </summary>
        private ShopSystemConfigVModel onlineConfig;
        private PosLocalConfigVModel localConfig;

        /// <summary>
        /// Created in OnInitialized with this page passed for both constructor arguments; owns the
        /// order service, the dish and type lists, PageType and the multi-select flag that this
        /// page reads.
        /// </summary>
        private OrderDishInteractive orderDishInteractive;

        /// <summary>
        /// Set only when the shop has a custom, non-default and non-blank wallpaper; otherwise
        /// stays null.
        /// </summary>
        private string? bgImageBase64;
        private DallalinInput? searchInput;
        private OrderDishShopCartNumOperationComp? numOperationComp;

        protected override bool EnabledShortcutKey => true;

        /// <summary>
        /// Exposes the dish list component's current selection; null when the list component is not
        /// set.
        /// </summary>
        public ShowOrderItemVModel? SelectedItem => compOrderDishList?.SelectedItem;

        /// <summary>
        /// Shorthand for the order service held by orderDishInteractive. The null-forgiving
        /// operator only silences the compiler: it is null until InitSettleData creates an order,
        /// and the callers here check for that.
        /// </summary>
        private Business.Services.ConsumptionService consumptionService => orderDishInteractive?.Service!;

        protected override bool HandleScanReceive => true;


        /// <summary>
        /// True only when the device config selects page style 2 and the fixed cooking component
        /// reference exists.
        /// </summary>
        public bool IsFixedCookingContainter => localConfig.SnackOrderPageStyle == 2 && selectCookingComp != null;

        /// <summary>
        /// Always reports the OrderDish page type, whatever the current PageType is.
        /// </summary>
        public int ContainerPageType => (int)SnackOrderDishPageType.OrderDish;

        #region ÖÇÅÌ

        /// <summary>
        /// ZhiPan state: _isZhiPanEnabled comes from the device config in OnInitialized, and the
        /// connected flag and message are updated by OnZhiPanConnection.
        /// </summary>
        private bool _isZhiPanEnabled;
        private ZhiPanComp? _zhiPanComp;
        private bool _isZhiPanConnected;
        private string _zhiPanErrMsg = string.Empty;
        #endregion

        /// <summary>
        /// Runs before OnInitializedAsync, so orderDishInteractive exists for every later lifecycle
        /// step and event handler.
        /// </summary>
        protected override void OnInitialized()
        {
            orderDishInteractive = new OrderDishInteractive(this, this);
            // LocalConfig may still be null at this point; comparing with true treats a missing
            // config as disabled.
            _isZhiPanEnabled = orderDishInteractive.LocalConfig?.IsShowIntelligentMenuMode == true;
            base.OnInitialized();
        }

        /// <summary>
        /// Stores the connection result and message and re-renders so the ZhiPan status shown on
        /// the page is current.
        /// </summary>
        private Task OnZhiPanConnection(ZhiPanConnectionEventArgs e)
        {
            _isZhiPanConnected = e.Success;
            _zhiPanErrMsg = e.Message;
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes the tag's block data and UID to the shared interactive object, which handles the
        /// order changes.
        /// </summary>
        private Task OnZhiPanTagRead(ZhiPanTagReadEventArgs e) => orderDishInteractive.HandleZhiPanTag(e.BlockData, e.Uid);

        /// <summary>
        /// Teardown happens inside one try, so if an early step throws, the later steps are
        /// skipped; the error is logged and base.DisposeAsync still runs.
        /// </summary>
        public override async ValueTask DisposeAsync()
        {

            try
            {
                await orderDishInteractive.DisposeAsync();
                // Ends the saleout session started by SaleoutStateManager.BeginAsync in
                // InitSettleData.
                SaleoutStateManager.End();
                // Removes the DISH_REFRESH_EVENT handler registered in OnInitializedAsync so
                // messages no longer reach this page.
                MsgEvent.RemoveListener("DISH_REFRESH_EVENT", OnRefreshDishMsgReceive);
                // Sends an empty amount and selection to the second screen so it stops showing
                // this order.
                UIHelper.SendSecondScreenMsg(new SecondScreenMsgData
                {
                    AmountLogic = null,
                    SelectedDish = null,
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error("释放资源错误", ex);
            }
            await base.DisposeAsync();
        }

        /// <summary>
        /// Loading order matters: configs, wallpaper, ordering-mode check, fast payments, run mode,
        /// helper and event subscription, navigation items, dish data, and last ResetSettle to
        /// create or load the order.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            try
            {
                // The device config is looked up by the machine's device serial number.
                localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                onlineConfig = DataCache.Instance.OnlineConfig;
                // Both configs are required; returning here leaves the page without dish lists or
                // an order.
                if (localConfig == null || onlineConfig == null)
                {
                    await AlertDialog.ShowErrorMessage("基础数据未加载完成，请稍后重试");
                    return;
                }
                // Fills in LocalConfig only when OrderDishInteractive was created without one, so
                // a config it already holds is kept.
                if (orderDishInteractive != null && orderDishInteractive.LocalConfig == null)
                {
                    orderDishInteractive.LocalConfig = localConfig;
                }

                // A background image is fetched (and downloaded locally if needed) only when a
                // custom colour setting exists, the default wallpaper is off and a wallpaper path
                // is set.
                if (onlineConfig.TableBackgroupCardCustomColor != null &&
                    !onlineConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper &&
                    !onlineConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
                {
                    bgImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(onlineConfig.TableBackgroupCardCustomColor.Wallpaper);
                }

                // The page serves only the quick and mixed ordering modes; any other mode shows an
                // error and goes back to the navigation menu.
                if (onlineConfig.OrderingMode != (int)OrderingMode.QuickOrdering && onlineConfig.OrderingMode != (int)OrderingMode.MixedOrdering)
                {
                    await AlertDialog.ShowErrorMessage("没有开启快餐点餐");
                    NavigateToPage("navigation-menu");
                    return;
                }
                // Without a fast-payment sort config, fastPayments stays empty and no quick-pay
                // buttons are built.
                var posFastPaymentSortConfigItems = orderDishInteractive?.LocalConfig?.FastPaymentSettingSort?.DragDropItems;
                if (!posFastPaymentSortConfigItems.IsNullOrEmpty())
                {
                    var payTypes = DataCache.Instance.PaymentTypes;
                    // Example: visible entries with SortIndex 3, 1, 2 come out in order 1, 2, 3;
                    // an Id with no matching payment type becomes null and is dropped before
                    // Take(4), so it does not use up one of the four slots.
                    fastPayments = posFastPaymentSortConfigItems
                        .Where(t => t.IsShow)
                        .OrderBy(t => t.SortIndex)
                        .Select(t => payTypes.FirstOrDefault(g => g.PaymentPatternId == t.Id))
                        .Where(t => t != null)
                        .Take(4).ToList()!;
                    foreach (var pay in fastPayments)
                    {
                        if (pay.PaymentPatternType == (int)PayPriority.OnlinePayment)
                        {
                            try
                            {
                                // An online payment counts as open when a fast-order restaurant
                                // account exists for this terminal and the order's floor, using
                                // floor 0 when no order is loaded yet. A lookup failure is logged
                                // and leaves the entry absent.
                                payIsOpenedMap[pay.PaymentPatternId] = BarcodePayService.GetForRestaurant(OnlinePaymentAccountType.FastOrder, LocalData.TerminalId, consumptionService?.OrderLogic?.MainOrder?.Order?.FloorId ?? 0) != null;
                            }
                            catch (Exception e)
                            {
                                LogUtil.Error("获取支付信息错误", e);
                            }
                        }
                        else if (pay.PaymentPatternType == (int)PayPriority.MerchandiseVoucher || pay.PaymentPatternType == (int)PayPriority.GroupVoucher || pay.PaymentPatternType == (int)PayPriority.CardBalance || pay.PaymentPatternType == (int)PayPriority.MemberBalance)
                        {
                            // Voucher and balance payments count as open only when their extra
                            // data reports GroupCouponIsBind as true; missing extra data means
                            // closed.
                            payIsOpenedMap[pay.PaymentPatternId] = pay.ExtraVm?.GroupCouponIsBind == true;
                        }
                        else if (pay.PaymentPatternType == (int)PayPriority.FreeCheckout)
                        {
                            // Free checkout is always marked closed for quick pay.
                            payIsOpenedMap[pay.PaymentPatternId] = false;
                        }
                    }
                }
                // This page forces the device into restaurant run mode and saves only the RunMode
                // property of the device config.
                if (orderDishInteractive.LocalConfig.RunMode != (int)RunModeType.Restaurant)
                {
                    orderDishInteractive.LocalConfig.RunMode = (int)RunModeType.Restaurant;
                    new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), orderDishInteractive.LocalConfig, nameof(orderDishInteractive.LocalConfig.RunMode));
                }

                // Marks dish ordering as coming from the snack page; it is set before any dish
                // data is loaded.
                orderDishInteractive.orderDishHelper = new OrderDishHelper(OrderDishHelper.OrderDishFromType.SnackOrder);
                // Other parts of the program can request a dish reload by raising this event; the
                // handler is removed in DisposeAsync.
                MsgEvent.Receive("DISH_REFRESH_EVENT", OnRefreshDishMsgReceive);
                await SetQuicklyFuncItem();
                // On first load the order usually does not exist yet, so this pass builds the
                // lists but skips promo and cart refresh; ResetSettle refreshes again once the
                // order exists.
                await RefreshDishData();
                await ResetSettle();
                // If ResetSettle could not produce an order, loading stops here with an error
                // message.
                if (consumptionService?.OrderLogic == null)
                {
                    await AlertDialog.ShowErrorMessage("加载订单异常！");
                    return;
                }
                // An order that already has cart items opens directly on the ordering view.
                if (consumptionService.OrderLogic.HasShopCartItem)
                {
                    orderDishInteractive.PageType = (int)SnackOrderDishPageType.OrderDish;
                }
            }
            catch (Exception ex)
            {
                // Any other loading failure is only logged; the page stays in whatever state it
                // had reached.
                LogUtil.Error("加载数据错误", ex);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Component references are set only after the first render, so the function bar is
            // refreshed here to compute its button states.
            if (firstRender)
            {
                compFuncItems?.Refresh();
            }
            await base.OnAfterRenderAsync(firstRender);
            // Flags every completed render, including the first, to the interactive object.
            orderDishInteractive.IsRender = true;
        }

        /// <summary>
        /// Builds flattenFuncItems and quicklyFuncItems from the device's quick-order navigation
        /// config, falling back to a default layout when that config is empty.
        /// </summary>
        private async Task SetQuicklyFuncItem()
        {
            var config = orderDishInteractive?.LocalConfig?.NavigationBarQuickOrder?.DragDropItems ?? new();
            if (config.IsNullOrEmpty())
            {
                // Default layout: every NavigationBarTableOrderType value becomes a visible
                // DisplayType 1 entry with its description as name and SortIndex 0.
                config = Enum.GetValues<NavigationBarTableOrderType>()
                    .Select(t => new DragDropItemVModel()
                    {
                        DisplayType = 1,
                        Id = (int)t,
                        IsShow = true,
                        Name = t.GetDescription()
                    }).ToList();

                // The first two default entries are copied as DisplayType 2 and appended, and the
                // two RemoveAt(0) calls then drop the originals. Example: [A1, B1, C1, D1] becomes
                // [A1, B1, C1, D1, A2, B2] and then [C1, D1, A2, B2], so A and B move to the
                // flattened list.
                config.AddRange(config.Take(2).Select(t => new DragDropItemVModel()
                {
                    DisplayType = 2,
                    Id = t.Id,
                    IsShow = t.IsShow,
                    Name = t.Name,
                    SortIndex = t.SortIndex
                }));

                config.RemoveAt(0);
                config.RemoveAt(0);

            }
            // Only visible DisplayType 2 entries, capped at two; OrderBy keeps config order for
            // equal SortIndex values, such as the zeros of the default layout.
            flattenFuncItems = config.Where(t => t.IsShow && t.DisplayType == 2)
                .OrderBy(t => t.SortIndex)
                .Take(2)
                .Select(t => new SelectedItem()
                {
                    Text = t.Name,
                    Value = t.Id.ToStr()
                }).ToList();
            quicklyFuncItems = config.Where(t => t.IsShow && t.DisplayType == 1)
                .OrderBy(t => t.SortIndex)
                .Select(t => new SelectedItem()
                {
                    Text = t.Name,
                    Value = t.Id.ToStr()
                }).ToList();
            // Each of the two loops gives the FastOrder entry a fixed display text in place of its
            // config name and stops at the first match.
            foreach (
                var t in flattenFuncItems
            )
            {
                if (t.Value.Equals(((int)NavigationBarTableOrderType.FastOrder).ToString()))
                {
                    t.Text = "正餐";
                    break;
                }
            }

            foreach (
                var t in quicklyFuncItems
            )
            {
                if (t.Value.Equals(((int)NavigationBarTableOrderType.FastOrder).ToString()))
                {
                    t.Text = "正餐";
                    break;
                }
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// The item Value holds the navigation type Id as a string, which GoNavigateIndex uses to
        /// choose the target page.
        /// </summary>
        private async Task OnFuncItemSelected(SelectedItem func)
        {
            await GoNavigateIndex(func.Value, this);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Quick-pay buttons start a Pay operation with the chosen payment type; the IsQuicklyPay
        /// tag marks it as coming from these buttons.
        /// </summary>
        private async Task OnPayClick(BiPaymentPatternInfo pay)
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.Pay,
                Arg = pay,
                Tag = new PayOpeationTagVModel()
                {
                    IsQuicklyPay = true
                }
            });
        }

        /// <summary>
        /// Does nothing when the dish list component is not set.
        /// </summary>
        public async Task SetSelectedItem(ShowOrderItemVModel item)
        {
            if(compOrderDishList != null)
            {
                await compOrderDishList.SetSelectDish(item);
            }
        }

        /// <summary>
        /// Replaces the shared order service with a new snack settle order for this client and
        /// terminal.
        /// </summary>
        public async Task RefreshConsumptionService()
        {
            orderDishInteractive.Service = await OrderService.CreatePOSSnackSettle(SecurityUtil.ClientId, LocalData.TerminalId);
        }

        /// <summary>
        /// Only scans from the register device are parsed; scans from other sources are ignored.
        /// </summary>
        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            if (isFromRegisterDevice)
            {
                await orderDishInteractive.HandleScanParse(scanValue);
            }
        }



        #region 功能区处理【开始】

        /// <summary>
        /// Closes any open dialog first, then checks or unchecks all lines and refreshes the
        /// function bar so button states follow the new selection.
        /// </summary>
        private async Task SelectOrUnSelectAll(bool state)
        {
            await orderDishInteractive.ClosePageDialog();
            compOrderDishList.SetBatchItemCheckAll(state);
            compFuncItems.Refresh();
        }

        /// <summary>
        /// Returns false when the dish list component is not set.
        /// </summary>
        private bool IsAllMultipleItemSelected()
        {
            return compOrderDishList?.IsAllMultipleItemSelected() ?? false;
        }

        /// <summary>
        /// Returns 0 when the dish list component is not set.
        /// </summary>
        private int MultipleItemSelectedCount()
        {
            return compOrderDishList?.MultipleSelectedCount() ?? 0;
        }

        private async Task SelectPromoActivity()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SelectPromoActivity
            });
        }
        #endregion


        #region 订单回调操作
        /// <summary>
        /// InvokeAsync runs the reload on the component's dispatcher, because the message can
        /// arrive outside the render flow.
        /// </summary>
        private async Task OnRefreshDishMsgReceive(object sender, MsgEventArgs e)
        {
            await Invoke(async () =>
            {
                await InvokeAsync(RefreshDishData);
            });
        }

        private async Task ChangePrintKitchenBill()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.ChangePrintKitchenBill
            });
        }

        /// <summary>
        /// Starts the snack saleout session with LoadSaleoutsAsync as its loader before creating
        /// the order, so saleout state exists once the service is set; the hung-order count is
        /// loaded afterwards.
        /// </summary>
        private async Task InitSettleData()
        {
            await SaleoutStateManager.BeginAsync(SaleoutContextScope.SnackOrder, LoadSaleoutsAsync);
            orderDishInteractive.Service = await OrderService.CreatePOSSnackSettle(SecurityUtil.ClientId, LocalData.TerminalId);
            hangOrderCount = await new OrderBusiness().GetSnackHangOrderCount();
        }

        /// <summary>
        /// When no order exists, this may first show the open-handover dialog and then creates the
        /// order; for an existing or new order it then applies the diner-count prompt, must-dish
        /// creation and the second-screen update.
        /// </summary>
        public async Task ResetSettle()
        {
            if (consumptionService == null || consumptionService.OrderLogic == null)
            {
                await Invoke(async () =>
                {
                    // A handover that still needs opening is handled in a dialog before the order
                    // is created.
                    if (await HandoverService.IsNeedOpenHandoverAsync())
                    {
                        var options = new DialogCompOption()
                        {
                            Title = "开班",
                            IsKeyboard = false,
                            Size = BootstrapBlazor.Components.Size.Medium,
                            ComponentParamters = new Dictionary<string, object>
                            {
                            }
                        };
                        await AlertDialog.ShowDialog<OpenHandoverDialog, BootstrapBlazor.Components.DialogResult>(options);
                    }
                    return;
                });
                await InvokeInLoading(async () =>
                {
                    // Keeps retrying while no order exists. When an order is created but PageType
                    // is already OrderDish, the break is skipped and the loop ends because its
                    // condition now fails. Any exception shows the error, returns to the snack
                    // index page and ends the attempt.
                    while (consumptionService == null)
                    {
                        try
                        {
                            await InitSettleData();
                            if (consumptionService != null && orderDishInteractive.PageType != (int)SnackOrderDishPageType.OrderDish)
                            {
                                orderDishInteractive.PageType = (int)SnackOrderDishPageType.OrderDish;
                                StateHasChanged();
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("获取快餐订单错误！", ex);
                            await AlertDialog.ShowErrorMessage("创建快餐单错误：" + ex.Message);
                            NavigateToPage("/navigation-menu/snack-orderdish-index");
                            return;
                        }
                    }

                    // Dish data is reloaded now so that promo info, the cart and saleout counts
                    // use the new order.
                    if (consumptionService != null)
                    {
                        await RefreshDishData();
                    }
                    return;
                }, "订单加载中...");
            }

            // Runs for both a newly created order and one that already existed.
            if (consumptionService != null)
            {
                // With the diner-count-first setting equal to 1, the diner-count prompt opens
                // until the order records that the count was changed.
                if (onlineConfig.QuickOrderCreateBillSelectDinerCountFirst == 1 && !consumptionService.OrderLogic.MainOrder.Order.BusinessExtraVm.SnackChangedPeopleNum)
                {
                    await SnackChangePeopleNum();
                }
                // The order's flag is updated before the must-plan dishes are added, so later
                // ResetSettle calls on the same order do not add them again.
                if (!consumptionService.OrderLogic.MainOrder.Order.BusinessExtraVm.HasCheckMustDish)
                {
                    await consumptionService.UpdateHasCheckMustDishStatus();
                    await orderDishInteractive.CreateOrderMustPlanDishes();
                }

                // The second screen is updated only when the order has lines.
                if (!consumptionService.OrderLogic.OrderItems.IsNullOrEmpty())
                {
                    UIHelper.SendSecondScreenMsg(new SecondScreenMsgData
                    {
                        AmountLogic = consumptionService.OrderLogic,
                        SelectedDish = compOrderDishList?.SelectedItem
                    });
                }
            }
        }

        /// <summary>
        /// Passes the card to the settle component; when that component is not set the call
        /// completes without doing anything.
        /// </summary>
        public async Task RefreshMemberCardDetailInfo(CardDetailVModel? card = null)
        {
            await (settleComp?.RefreshMemberInfo(card) ?? Task.CompletedTask);
        }
        #endregion


        #region 数据加工
        /// <summary>
        /// Rebuilds the dish types and dishes the page may show; with an order loaded, it also
        /// recalculates promos, the cart and saleout counts.
        /// </summary>
        public async Task RefreshDishData()
        {
            commissStaffs = DataCache.Instance.GetConsumptionCommissionSaffs();
            orderDishInteractive.ListTypes = DataCache.Instance.DishTypes;
            try
            {
                // Bound type ids are fetched once, only while still null. A lookup failure sets an
                // empty list, which the next check treats as no restriction.
                if (orderDishInteractive.BindDishTypeIds == null &&
                    DataCache.Instance.FindBinderDishTypeIdsBySerial(SecurityUtil.ClientId, out var idlist))
                    orderDishInteractive.BindDishTypeIds = idlist;
            }
            catch
            {
                orderDishInteractive.BindDishTypeIds = new List<long>();
            }

            // With bound ids, a type is kept when it is bound itself or its parent is bound.
            if (orderDishInteractive.BindDishTypeIds?.Count > 0)
                orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(l =>
                    orderDishInteractive.BindDishTypeIds.Contains(l.DishTypeId) ||
                    orderDishInteractive.BindDishTypeIds.Contains(l.ParentId));
            orderDishInteractive.AllDishList = BusinessLogicBiz.FindDishPriceViewList();

            //营业菜列表（只筛选出活动状态的菜品）
            var o = orderDishInteractive.AllDishList.AsEnumerable();
            // Keeps enabled, non-feeding dishes; weighed dishes are kept only when their config
            // allows selling them alone.
            o = o.Where(o => o.Dish.IsEnable == 1 && ((o.Dish.DishProperty == DishPropertyType.Weighing && o.Dish.Config.IsAllowAloneSale == 1) || o.Dish.DishProperty != DishPropertyType.Weighing) && o.Dish.IsFeedingDish == 0);
            var dishTypeIds = orderDishInteractive.ListTypes.Select(t => t.DishTypeId).ToHashSet();
            o = o.Where(o => dishTypeIds.Contains(o.DishType.DishTypeId));

            // When the user's role has dish settings, a dish is kept if its id or its type id is
            // listed; with no settings every remaining dish is allowed.
            if (!LocalData.CurrentUser.OrderDishConfigs.IsNullOrEmpty())
            {
                var canOrderDishIds = LocalData.CurrentUser.OrderDishConfigs
                    .Where(t => t.ItemType == (int)RoleConfigItemType.Dish)
                    .Select(t => t.ItemId)
                    .ToHashSet();
                var canOrderDishTypeIds = LocalData.CurrentUser.OrderDishConfigs
                    .Where(t => t.ItemType == (int)RoleConfigItemType.DishType)
                    .Select(t => t.ItemId)
                    .ToHashSet();
                o = o.Where(t => canOrderDishIds.Contains(t.Dish.DishId) || canOrderDishTypeIds.Contains(t.DishType.DishTypeId));
            }
            orderDishInteractive.ListDishes = o.ToList();
            // Cooking and request mappings are grouped into one list per dish id for quick lookup
            // when a dish is ordered.
            orderDishInteractive.CookingMappingDishIdList = DataCache.Instance.DishRequestMaps
                .GroupBy(l => l.DishId)
                .ToDictionary(k => k.Key, d => d.ToList());
            // Trims the types to those in use. Because && binds before ||, a type is kept when it
            // is itself a child type (ParentId above 0) holding listed dishes, or when it is the
            // parent of a type holding listed dishes. Example: child C under parent P has dishes,
            // so both C and P are kept; a top-level type holding dishes directly but with no such
            // child is dropped.
            dishTypeIds = orderDishInteractive.ListDishes.Select(t => t.DishType.DishTypeId).ToHashSet();
            var useDishTypes = orderDishInteractive.ListTypes.Where(o => dishTypeIds.Contains(o.DishTypeId));
            orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(o => useDishTypes.Any(t => t.DishTypeId == o.DishTypeId && t.ParentId > 0 || t.ParentId == o.DishTypeId));
            // Promo, cart and saleout refreshes need the order, so they are skipped until one
            // exists.
            if (consumptionService != null)
            {
                consumptionService.CalcDishesPromoInfo(orderDishInteractive.ListDishes);
                await RefreshOrderDishes();
                await RefreshDishSaleOutCacheData();
            }
        }

        public async Task RefreshOrderDishes()
        {
            await RefreshOrderDishes(null);
        }

        /// <summary>
        /// Counts only dish lines that are not package contents and not returned. Example: lines
        /// with ItemNum 2 and 0.5 give totalDishNum 2.5 and totalDishCount 2.
        /// </summary>
        public async Task RefreshOrderDishes(ShowOrderItemVModel? defaultSelected)
        {
            var dishItems = consumptionService.OrderLogic.OrderItems.Where(t => t.PackageFlag != OrderDishPackageFlag.包含菜 && t.IsReturn == 0 && t.ItemType == OrderDishItemType.Dish);
            totalDishNum = dishItems.Sum(t => t.ItemNum);
            totalDishCount = dishItems.Count();
            await compOrderDishList.ResetAllOrderData(consumptionService.OrderLogic, defaultSelected);
            // When the list becomes empty, the function bar is refreshed so buttons that need
            // lines are disabled.
            if (compOrderDishList.Dishes.IsNullOrEmpty())
            {
                compFuncItems?.Refresh();
            }
        }

        /// <summary>
        /// Optionally reloads saleout data from the database, then recalculates remaining counts
        /// against the current cart; the dish grid is redrawn only on the ordering view.
        /// </summary>
        public async Task RefreshDishSaleOutCacheData(bool refreshFromDb = false)
        {
            if (refreshFromDb)
            {
                await SaleoutStateManager.RefreshAsync();
            }

            SaleoutStateManager.Recalculate(consumptionService?.OrderLogic?.GetShopCartItems());
            if (orderDishInteractive.PageType == (int)SnackOrderDishPageType.OrderDish)
            {
                await (compDishList?.Refresh() ?? Task.CompletedTask);
            }
        }

        /// <summary>
        /// Loader passed to SaleoutStateManager.BeginAsync; it returns every saleout record.
        /// </summary>
        private static async Task<List<SaleOutVModel>> LoadSaleoutsAsync()
        {
            return await new DishSaleOutBusiness().GetAllSaleOutList();
        }

        /// <summary>
        /// Checks one dish against the current saleout session; with no session, each spec returns
        /// SaleoutCheckResult.Empty.
        /// </summary>
        private static SaleoutCheckResult CheckDishSaleout(DishPriceModel dish)
            => BuildDishSaleoutResult(dish, (dishId, specId) => SaleoutStateManager.Current?.CheckDish(dishId, specId) ?? SaleoutCheckResult.Empty);


        /// <summary>
        /// Combines per-spec results into one for the dish. No specs counts as sold out with 0
        /// left; if any spec has no saleout record the dish is treated as unrestricted (Empty).
        /// Otherwise it is sold out only when every spec is, and LeftNum is -1 if any spec is
        /// unlimited, else the largest count. Example: specs with 3 and 5 left give LeftNum 5.
        /// </summary>
        private static SaleoutCheckResult BuildDishSaleoutResult(DishPriceModel dish, Func<long, long, SaleoutCheckResult> checkSpec)
        {
            if (dish?.Specs == null || dish.Specs.Count == 0)
            {
                return new SaleoutCheckResult
                {
                    IsSaleout = true,
                    LeftNum = 0
                };
            }

            var results = dish.Specs
                .Select(t => checkSpec(dish.Dish.DishId, t.SpecId))
                .Where(t => t.Saleout != null)
                .ToList();
            if (results.Count == 0 || dish.Specs.Count > results.Count)
            {
                return SaleoutCheckResult.Empty;
            }

            return new SaleoutCheckResult
            {
                IsSaleout = results.All(t => t.IsSaleout),
                LeftNum = results.Any(t => t.LeftNum == -1) ? -1 : results.Max(t => t.LeftNum),
                Saleout = results.FirstOrDefault(t => t.Saleout != null)?.Saleout
            };
        }

        /// <summary>
        /// Manual refresh: reloads dish data, reloads saleout data from the database, then confirms
        /// with a message.
        /// </summary>
        private async Task OnRefresh()
        {
            await Invoke(async () =>
            {
                await RefreshDishData();
                await RefreshDishSaleOutCacheData(true);
                await AlertDialog.ShowInfoMessage("刷新成功！");
            });
        }

        /// <summary>
        /// Supplies the type list and dish list together, using an empty dish list when none is
        /// loaded.
        /// </summary>
        private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
        {
            return Tuple.Create(GetShowDishTypes(), orderDishInteractive?.ListDishes ?? new List<DishPriceModel>());
        }

        private List<BiDishTypeInfo> GetShowDishTypes()
        {
            return orderDishInteractive.ListTypes;
        }

        /// <summary>
        /// Moves to checkout only when not already on the settle view, and only when the order has
        /// lines and the take-number check passes.
        /// </summary>
        private async Task GotoSettle()
        {
            await Invoke(async () =>
            {
                if (orderDishInteractive.PageType != (int)SnackOrderDishPageType.Settle)
                {
                    {
                        if (consumptionService.OrderLogic.OrderItems.Count == 0)
                        {
                            await AlertDialog.ShowErrorMessage("不存在点单商品");
                            return;
                        }
                        if (await orderDishInteractive.CheckSnackTakeNumberInput())
                        {
                            await orderDishInteractive.GotoCheckOut();
                        }
                    }
                }

                return;
            });
        }

        #endregion

        #region 页面交互

        /// <summary>
        /// 返回界面
        /// </summary>
        private async Task GoBack()
        {


            // Ignored while another function operation is still running, so the page is not left
            // mid-operation.
            if (orderDishInteractive.IsExecuteFuncBusinessing)
            {
                return;
            }
            NavigateToPage("/navigation-menu/snack-orderdish-index");
            await Task.CompletedTask;
        }

        /// <summary>
        /// Id of the previously selected line, used to close open dialogs only when the selection
        /// really changes.
        /// </summary>
        private string lastSelectedItemId = string.Empty;
        /// <summary>
        /// Updates the cooking panel, the function bar and the quantity panel for the new
        /// selection, then shows it on the second screen.
        /// </summary>
        private async Task OnOrderDishItemSelected(ShowOrderItemVModel item)
        {
            await RefreshFixedCookingContainer(item);
            compFuncItems?.Refresh();
            // A null item has a null Id, so deselecting also counts as a change when a line was
            // selected before.
            if (item?.Id != lastSelectedItemId)
            {
                await orderDishInteractive.ClosePageDialog();
            }
            lastSelectedItemId = item?.Id ?? "";
            if (item != null)
            {
                try
                {
                    if (numOperationComp != null)
                    {
                        // Quantity panel failures are logged so they do not stop the rest of the
                        // selection handling.
                        numOperationComp.RefreshUI(item, compOrderDishList.Dishes);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("刷新购物车数据界面错误", ex);
                }

            }
            // In multi-select mode the page re-renders so checkbox-dependent parts stay in step.
            if (orderDishInteractive.IsMultipleSelectItem)
            {
                StateHasChanged();
            }
            UIHelper.SendSecondScreenMsg(new SecondScreenMsgData
            {
                AmountLogic = orderDishInteractive.Service.OrderLogic,
                SelectedDish = item
            });
            await Task.CompletedTask;
        }

        #endregion

        #region 订单界面操作


        private async Task SetOrderTakeOut()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.OrderTakeOut
            });
        }

        private async Task SaveOrder()
        {
            // Saving stops when the take-number check fails.
            if (!await orderDishInteractive.CheckSnackTakeNumberInput()) return;
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SnackSaveOrder
            });
        }

        /// <summary>
        /// 获取菜品的份数
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
        {
            // Counts come from the lines currently in the list component, or from an empty list
            // when there are none.
            return OrderDishHelper.GetDishOrderNums(compOrderDishList?.Dishes?.Select(t => t.Item)?.ToList() ?? Array.Empty<OrderItemData>().ToList(), arg);
        }

        private async Task SnackChangePeopleNum()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SnackChangePeopleNum,
            });
        }

        /// <summary>
        /// 检查是否选择的菜品
        /// </summary>
        /// <param name="throwErrMsg">如果未选中， 默认需要抛出异常</param>
        /// <returns></returns>
        public ShowOrderItemVModel? CheckIsEmptySelectedDish(bool throwErrMsg = true, string errMsg = "")
        {
            // Falls back to the only multi-selected line when there is no single selection. With
            // zero or several multi-selected lines, it either throws a MessageException (the
            // custom text or a default) or, when throwErrMsg is false, returns null.
            var item = compOrderDishList.SelectedItem;
            if (item == null)
            {
                var selectMultipleItems = compOrderDishList.MultipleSelectedItems;
                if (selectMultipleItems.Count == 1)
                {
                    item = selectMultipleItems.FirstOrDefault(); ;
                }
                else if (throwErrMsg)
                {
                    throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
                }
            }
            return item;
        }

        public List<ShowOrderItemVModel>? CheckIsEmptyMulptileSelectedItem(bool throwErrMsg = true, string errMsg = "")
        {
            // Throws when nothing is multi-selected and throwErrMsg is true; otherwise returns the
            // list as it is, which may be empty or null.
            var items = compOrderDishList.MultipleSelectedItems;
            if (items.IsNullOrEmpty())
            {
                if (throwErrMsg)
                {
                    throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
                }
            }
            return items;
        }

        /// <summary>
        /// After a dish is added, a non-empty search is cleared when IsDishSearchReset is 1;
        /// otherwise its text is selected so the next input replaces it.
        /// </summary>
        public async Task AfterOrderDish()
        {
            if (!string.IsNullOrWhiteSpace(keyword))
            {

                if (orderDishInteractive.LocalConfig.IsDishSearchReset == 1)
                {
                    keyword = string.Empty;
                }
                else if (searchInput is not null)
                {
                    await searchInput.SelectAllTextAsync();
                }
            }
        }

        /// <summary>
        /// Re-runs order setup, clears the ZhiPan active tags so earlier tags can be read again,
        /// then returns to the ordering view.
        /// </summary>
        public async Task AfterSettled()
        {
            await ResetSettle();
            _zhiPanComp?.ResetActiveTags();
            await orderDishInteractive.GotoOrderDish();
        }

        private async Task SnackTakeNoInput()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SnackTakeNoInput
            });
        }

        private async Task SnackTakeNoSelectTable()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SnackTakeNoSelectTable
            });
        }
        #endregion

        #region 执行操作

        /// <summary>
        /// Builds one shared context and asks BusinessHelper for each function's name and state;
        /// every function is disabled while no order exists. Dictionary.Add throws if the same
        /// function type appears twice in the input list.
        /// </summary>
        private Dictionary<SnackOrderDishFuncType, OrderDishFuncDisplayVModel> GetFuncDisplay(List<SnackOrderDishFuncType> funcTypes)
        {
            var result = new Dictionary<SnackOrderDishFuncType, OrderDishFuncDisplayVModel>();
            var context = new OrderDishFuncDisplayContext()
            {
                OrderLogic = consumptionService?.OrderLogic,
                SelectedItems = compOrderDishList?.MultipleSelectedItems ?? new List<ShowOrderItemVModel>(),
                AllItems = compOrderDishList?.Dishes ?? new List<ShowOrderItemVModel>(),
                OnlineConfig = DataCache.Instance.OnlineConfig,
                IsFixedCookingContainter = IsFixedCookingContainter,
                HasCommissionStaff = !commissStaffs.IsNullOrEmpty(),
                HasMultipleSpecsFunc = dishId => orderDishInteractive.PriceDishMaps.TryGetValue(dishId, out var dish) && dish.Specs.Count > 1,
            };
            foreach (var funcType in funcTypes)
            {
                var display = BusinessHelper.GetSnackOrderDishFuncDisplay(funcType, funcType.GetDescription(), context);
                result.Add(funcType, new()
                {
                    Name = display.Name,
                    Enabled = consumptionService != null && display.Enabled
                });
            }
            return result;
        }

        /// <summary>
        /// Maps each function-bar button to its order operation; TogleMultiSelect only closes the
        /// open dialog here, and unknown types do nothing.
        /// </summary>
        private async Task ExecuteFunc(SnackOrderDishFuncType funcType)
        {
            switch (funcType)
            {
                case SnackOrderDishFuncType.TogleMultiSelect:
                    await orderDishInteractive.ClosePageDialog();
                    break;
                case SnackOrderDishFuncType.Delete:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.DeleteShopCartItem
                    });
                    break;
                case SnackOrderDishFuncType.Return:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.ReturnOrderItem,
                    });
                    break;
                case SnackOrderDishFuncType.ChangeSpec:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.ChangeShopCartSpec
                    });
                    break;
                case SnackOrderDishFuncType.FeedingAndCooking:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.SetFeedingAndCooking
                    });
                    break;
                case SnackOrderDishFuncType.ItemRemark:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.ItemRemark
                    });
                    break;
                case SnackOrderDishFuncType.ChangeItemPrice:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.ChangeItemPrice
                    });
                    break;
                case SnackOrderDishFuncType.SetItemTakeOut:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.SetShopCartItemTakeout
                    });
                    break;
                case SnackOrderDishFuncType.ItemDiscountOrReduce:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.ItemDiscountOrReduce
                    });
                    break;
                case SnackOrderDishFuncType.JustGift:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.ItemGiftAndCancelGift
                    });
                    break;
                case SnackOrderDishFuncType.SplitOrderItem:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.SplitOrderItem
                    });
                    break;
                case SnackOrderDishFuncType.OrderRemark:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.OrderRemark
                    });
                    break;
                case SnackOrderDishFuncType.HangBill:
                    // Passes the hung-order count loaded in InitSettleData.
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.SnackHangBill,
                        Arg = hangOrderCount
                    });
                    break;
                case SnackOrderDishFuncType.CommissionStaff:
                    // The staff list is passed through DeepCloneByEmit rather than as the page's
                    // own list.
                    await orderDishInteractive.ExecuteOpeation(
                        new OrderOpeationEventArg()
                        {
                            EventType = OrderOpeationEventType.OrderedDishCommissionStaff,
                            Arg = commissStaffs.DeepCloneByEmit()
                        }
                        );
                    break;
                case SnackOrderDishFuncType.PrepareAmount:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.PrepareAmount
                    });
                    break;
                case SnackOrderDishFuncType.OrderMutilDish:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.OrderMutilDish
                    });
                    break;
                case SnackOrderDishFuncType.IsUrgent:
                    await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.IsUrgent
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Before toggling, requires cart lines on the ordering view or already-ordered lines on
        /// the settle view; other page types skip the check. The new mode and page type are then
        /// passed to the list and the function bar is refreshed.
        /// </summary>
        public async Task SetOrCancelMultiSelect()
        {
            if (orderDishInteractive.PageType == (int)SnackOrderDishPageType.OrderDish)
            {
                if (!compOrderDishList.Dishes.Any(t => t.Item.IsShopCart))
                {
                    await AlertDialog.ShowErrorMessage("没有可操作的商品");
                    return;
                }
            }
            else if (orderDishInteractive.PageType == (int)SnackOrderDishPageType.Settle)
            {
                if (!compOrderDishList.Dishes.Any(t => !t.Item.IsShopCart))
                {
                    await AlertDialog.ShowErrorMessage("没有可操作的商品");
                    return;
                }
            }
            await orderDishInteractive.ClosePageDialog();
            orderDishInteractive.IsMultipleSelectItem = !orderDishInteractive.IsMultipleSelectItem;
            compOrderDishList.SetBatchItemSelectModel(orderDishInteractive.IsMultipleSelectItem, orderDishInteractive.PageType);
            compFuncItems.Refresh();
        }

        /// <summary>
        /// Lets the interactive object trigger a re-render of this page.
        /// </summary>
        public void ContainerStateHasChanged()
        {
            StateHasChanged();
        }

        #endregion

        /// <summary>
        /// Auto-adds the configured weighed dish from scale readings. Example: readings 0.35 then
        /// 0.42 first add the dish at 0.35 and then change it to 0.42, and a repeated 0.42 changes
        /// nothing. Non-positive weights, no configured dish, no order or list, and re-settled
        /// orders are ignored.
        /// </summary>
        public async Task ElecSaleStable(decimal weight)
        {
            if (weight <= 0) return;
            if (onlineConfig.AutoAddItemsOnScale > 0)
            {
                if (consumptionService == null || compOrderDishList == null) return;
                if (consumptionService.OrderLogic.Consumption.ResettleCount > 0)
                    return;
                // Readings are handled one at a time, so two quick readings cannot both add the
                // dish.
                await elecSaleAutoAddLocker.WaitAsync();
                try
                {
                    // The dish is looked up once and cached; if it is not found the field stays
                    // null and the lookup repeats on the next reading.
                    elecSaleAutoAddDish ??= orderDishInteractive.AllDishList.FirstOrDefault(t => t.Dish.DishId == onlineConfig.AutoAddItemsOnScale);
                    // Only dishes that are weighed and set to confirm weight are added
                    // automatically.
                    if (elecSaleAutoAddDish != null && elecSaleAutoAddDish.Dish.DishProperty == DishPropertyType.Weighing && elecSaleAutoAddDish.Dish.IsConfirmWeight == 1)
                    {
                        await InvokeAsync(async () =>
                        {
                            // Looks for a cart line of this dish that came from the scale, so
                            // lines added by hand are not changed.
                            var existed = compOrderDishList?.ShopCartDishes?
                                .FirstOrDefault(t => t.Item.ItemType == OrderDishItemType.Dish && t.Item.ItemId == elecSaleAutoAddDish.Dish.DishId && t.Item.BizExtraVm.FromElecScale);
                            if (existed == null)
                            {
                                await orderDishInteractive.OrderHandScaleDish(elecSaleAutoAddDish, weight);
                            }
                            else if (existed.Item.ItemNum != weight)
                            {
                                await orderDishInteractive.ChangeOrderNum(existed, weight);
                            }
                        });
                    }

                }
                catch (Exception ex)
                {
                    LogUtil.Error("秤重菜自动加购错误", ex);
                }
                finally
                {
                    // Released in finally so a failed reading does not block later ones.
                    elecSaleAutoAddLocker.Release();
                }
            }
        }

        /// <summary>
        /// Only updates the cooking panel when the fixed cooking container is in use.
        /// </summary>
        public async Task RefreshFixedCookingContainer(ShowOrderItemVModel item)
        {
            if (IsFixedCookingContainter)
            {
                await (selectCookingComp?.SetDish(item) ?? Task.CompletedTask);
            }
        }

        private async Task Checkout()
        {
            await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.Checkout
            });
        }

        /// <summary>
        /// Initial count 1, so at most one scale reading is processed at a time.
        /// </summary>
        private readonly SemaphoreSlim elecSaleAutoAddLocker = new(1);
        /// <summary>
        /// The auto-add dish found in ElecSaleStable, kept for later readings.
        /// </summary>
        private DishPriceModel? elecSaleAutoAddDish;

        /// <summary>
        /// Only an emptied search reloads the full dish grid here; a non-empty keyword leaves the
        /// grid unchanged.
        /// </summary>
        private async Task AfterKeywordChanged()
        {
            if (keyword == null || keyword.Length == 0)
            {
                await (compDishList?.Refresh() ?? Task.CompletedTask);
            }
        }
    }
}
