/*
 * Runs the ordering screen's business flow on top of a page that implements IOrderDishInteractive.
 * The constructor reads the print switches and the device's local settings, and many members
 * simply forward list refresh and selection calls to DishInteractive. ExecuteOpeation is the
 * central dispatcher: it runs each operation inside Container.Invoke, opens dialogs through
 * Container.AlertDialog, applies confirmed results through Service.OrderLogic, and moves PageType
 * between the ordering page and the settlement page. Add-on and preparation changes use
 * CookingMappingDishIdList, which is keyed by dish id. DisposeAsync clears and nulls the shared
 * lists, maps and Service, so every operation needs a live, undisposed instance.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.Snack;
using static DALLALIN.RMS.POS.Pages.Components.SettleComp;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Exception = System.Exception;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// 是否正在执行func类型的业务。会导致按钮禁用
        /// </summary>
        public bool IsExecuteFuncBusinessing = false;

        /// <summary>
        /// The full dish catalogue held for the page; DisposeAsync clears it and sets it to null,
        /// so code reading it after disposal must expect null.
        /// </summary>
        public List<DALLALIN.RMS.BusinessLogicCommon.Models.DishPriceModel> AllDishList = new List<DishPriceModel>();

        public List<DALLALIN.RMS.BusinessLogicCommon.Models.DishPriceModel> ListDishes = new List<DishPriceModel>();

        /// <summary>
        /// Keyed by a long id; like the other collections here, it is cleared and nulled by
        /// DisposeAsync.
        /// </summary>
        public Dictionary<long, DishPriceModel> PriceDishMaps = new Dictionary<long, DishPriceModel>();
        /// <summary>
        /// Keyed by dish ItemId. ChangeFeedingNum and CookingOrFeedingSelected read it with
        /// GetValueOrDefault, so a dish with no entry passes a null list to
        /// OrderDishHelper.GetDishMustRequestTypes instead of throwing.
        /// </summary>
        public Dictionary<long, List<BiDishRequestMapInfo>> CookingMappingDishIdList = new Dictionary<long, List<BiDishRequestMapInfo>>();

        /// <summary>
        /// Set only in the constructor. Every UI-affecting step goes through Container.Invoke, and
        /// every dialog goes through Container.AlertDialog, so it must be non-null for any
        /// operation to run.
        /// </summary>
        public BaseModuleComp Container { get; private set; }

        /// <summary>
        /// Holds the current consumption; almost every handler reads Service.OrderLogic. Nothing
        /// here assigns it except DisposeAsync, which sets it to null, so the owner must set it
        /// before operations run.
        /// </summary>
        public Business.Services.ConsumptionService Service;

        /// <summary>
        /// Switched between OrderDishPageType.OrderDishPage and OrderDishPageType.SettlePage by
        /// ExecuteOpeation and ShowSettleAndPay; each switch is followed by
        /// ContainerStateHasChanged so the page redraws.
        /// </summary>
        public int PageType { get; set; } = 1;

        public List<long> BindDishTypeIds;

        public List<BiDishTypeInfo> ListTypes;
        /// <summary>
        /// These switches default to true, and the constructor then overwrites them from the online
        /// config in a fixed order: kitchen, table, settle, invoice. If that config read throws
        /// partway through, the switches not yet assigned keep true.
        /// </summary>
        public bool PrintKitchenBill { get; set; } = true;
        public bool PrintTableBill { get; set; } = true;

        public bool InvoiceAfterSettle { get; set; } = true;
        public bool PrintSetteBill { get; set; } = true;

        /// <summary>
        /// 本地配置
        /// </summary>
        public PosLocalConfigVModel LocalConfig = new PosLocalConfigVModel();

        /// <summary>
        /// The page-side implementation that the forwarding members below delegate to; it is set
        /// once in the constructor and is not released by DisposeAsync.
        /// </summary>
        public IOrderDishInteractive DishInteractive { get; private set; }

        public OrderDishHelper orderDishHelper;

        /// <summary>
        /// RegisterDialog adds dialogs to this queue and UnRegisterDialog empties it.
        /// ClosePageDialog only checks that it is non-null, and after DisposeAsync nulls it the
        /// null-conditional calls make both methods do nothing.
        /// </summary>
        private ConcurrentQueue<OrderDishDialogComp> _queueDialog = new ConcurrentQueue<OrderDishDialogComp>();

        public bool IsMultipleSelectItem;
        /// <summary>
        /// ClosePageDialog awaits this delegate and then clears it, so a second call made without a
        /// new delegate being set closes nothing.
        /// </summary>
        private Func<Task> CloseLastDialogFunc;
        private bool isHandleBarcodeBuiness;
        private bool isHandleZhiPanBuiness;
        private readonly object dialogIndexMapLocker = new object();
        private Dictionary<OrderDishDialogComp, int> dialogIndexMap = new Dictionary<OrderDishDialogComp, int>();

        /// <summary>
        /// Stores the container and the page interactor first, outside the try, so both are set
        /// even when reading the configuration fails.
        /// </summary>
        public OrderDishInteractive(BaseModuleComp container, IOrderDishInteractive dishInteractive)
        {
            this.Container = container;
            this.DishInteractive = dishInteractive;

            // A configuration failure is logged and swallowed, so construction always succeeds;
            // the fields then keep their defaults, for example LocalConfig stays a new
            // PosLocalConfigVModel.
            try
            {
                // Each online flag becomes a bool only when it equals 1; a value of 0, 2 or any
                // other number gives false.
                PrintKitchenBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintKitchenOrder == 1;
                PrintTableBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintCustomerMenu == 1;
                PrintSetteBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintBill == 1;
                InvoiceAfterSettle = DataCache.Instance.OnlineConfig.CheckoutDefaultCheckInvoice == 1;
                // The local configuration is looked up per device by the machine's serial number
                // from WindowsHelper.GetDeviceSn.
                LocalConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            }
            catch (Exception ex)
            {
                LogUtil.Error("加载数据错误", ex);
            }
        }

        /// <summary>
        /// Not cached: every read asks SaleoutStateManager for the current list again.
        /// CheckDishSaleOutCacheAddNum therefore copies it into a local once per check.
        /// </summary>
        public List<SaleOutVModel> ListSaleOutDishes
        {
            get
            {
                return SaleoutStateManager.GetCurrentSaleouts();
            }
        }

        /// <summary>
        /// ShowSettleAndPay sets this to false while member settle info goes to the second screen
        /// and back to true right after.
        /// </summary>
        public bool IsRender { get; set; }


        /// <summary>
        /// This member and the forwarders that follow return DishInteractive's task without
        /// awaiting it, so any exception from the page surfaces only where the returned task is
        /// awaited.
        /// </summary>
        public Task SetOrCancelMultiSelect()
        {
            return DishInteractive.SetOrCancelMultiSelect();
        }

        public Task ResetSettle()
        {
            return DishInteractive.ResetSettle();
        }

        /// <summary>
        /// 刷新已点菜品列表数据
        /// </summary>
        public Task RefreshOrderDishes(ShowOrderItemVModel defaultSelected)
        {
            // defaultSelected is the row to select after the refresh. ChangeFeedingNum passes the
            // row with the same UniqueKey, which is null when no shown item matches.
            return DishInteractive.RefreshOrderDishes(defaultSelected);
        }

        /// <summary>
        /// 刷新已点菜品列表数据
        /// </summary>
        public Task RefreshOrderDishes()
        {
            return DishInteractive.RefreshOrderDishes();
        }

        /// <summary>
        /// 刷新菜品数据(重登录时)
        /// </summary>
        public Task RefreshDishData()
        {
            return DishInteractive.RefreshDishData();
        }

        /// <summary>
        /// 刷新菜品预估剩余库存数据缓存
        /// </summary>
        /// <param name="refreshFromDb">是否从数据库查询最新结果</param>
        /// <returns></returns>
        public Task RefreshDishSaleOutCacheData(bool refreshFromDb = false)
        {
            // With the default false the cache is refreshed without a database query;
            // CookingOrFeedingSelected passes false explicitly after adding add-ons.
            return DishInteractive.RefreshDishSaleOutCacheData(refreshFromDb);
        }

        /// <summary>
        /// 加完菜后
        /// </summary>
        public Task AfterOrderDish()
        {

            // Called as the common finishing step after member login, card changes and order-info
            // changes; the caller always awaits it after its own changes are saved.
            return DishInteractive.AfterOrderDish();
        }


        public Task AfterSettled()
        {
            return DishInteractive.AfterSettled();
        }


        public Task RefreshConsumptionService()
        {
            return DishInteractive.RefreshConsumptionService();
        }

        /// <summary>
        /// A null card is passed through unchanged: the CardInfoChange branch calls this without a
        /// card, while MemberLogin passes the card that just logged in.
        /// </summary>
        public Task RefreshMemberCardDetailInfo(CardDetailVModel card = null)
        {
            return DishInteractive.RefreshMemberCardDetailInfo(card);
        }

        public ShowOrderItemVModel SelectedItem
        {
            get
            {
                return DishInteractive.SelectedItem;
            }
        }

        /// <summary>
        /// Selection is owned by the page; SelectedItem above reads back whatever this sets.
        /// </summary>
        public Task SetSelectedItem(ShowOrderItemVModel item)
        {
            return DishInteractive.SetSelectedItem(item);
        }
        /// <summary>
        /// With the default arguments the call throws when nothing is selected.
        /// CheckSnackTakeNumberInput relies on this, because it dereferences the result without a
        /// null check.
        /// </summary>
        public ShowOrderItemVModel CheckIsEmptySelectedDish(bool throwErrMsg = true, string errMsg = "")
        {
            return DishInteractive.CheckIsEmptySelectedDish(throwErrMsg, errMsg);
        }

        public List<ShowOrderItemVModel> CheckIsEmptyMulptileSelectedItem(bool throwErrMsg = true, string errMsg = "")
        {
            return DishInteractive.CheckIsEmptyMulptileSelectedItem(throwErrMsg, errMsg);

        }


        /// <summary>
        /// Sends the member's post-payment balance, score and amounts to the second screen. It does
        /// nothing unless the second-screen ordering config turns on balance-at-checkout, or when
        /// the card is not a stored-value card.
        /// </summary>
        private void SendMemberSettleInfoToScreen()
        {
            // Comparing with != true also covers a missing screen config or OrderingConfigObj: the
            // null-conditional chain yields null, which is not true, so the method returns.
            if (DataCache.Instance.CurrentSecondScreenConfig?.OrderingConfigObj?.IsShowBalanceAtCheckout != true)
            {
                return;
            }
            if (Service.OrderLogic.CardInfo != null && Service.OrderLogic.CardInfo.IsStored)
            {
                // Adds up every member stored-value payment on the order; with none the Sum is 0,
                // so memberPayAmount is 0.
                var lastPayMember = Service.OrderLogic.Pays.Where(s => s.Pay.PaymentPatternType == PaymentPatternType.MemberStoreValue);

                decimal memberPayAmount = lastPayMember?.Sum(s => s.Pay.PaidAmount) ?? 0;

                // Coupon payments give both the money paid and the score used. For example, two
                // coupon pays of 10 and 5 that used 100 and 50 points give payScoreAmount 15 and
                // usedScore 150; with none, both stay 0.
                var lastPayCoupon = Service.OrderLogic.Pays.Where(s => s.Pay.PaymentPatternType == PaymentPatternType.Coupons);
                decimal payScoreAmount = default(decimal), usedScore = default(decimal);
                if (lastPayCoupon.Any())
                {
                    payScoreAmount = lastPayCoupon.Sum(s => s.Pay.PaidAmount);
                    usedScore = lastPayCoupon.Sum(s => s.Pay.UsedScore);
                }

                // Takes the newest stored-value payment by SuccessTime. Its CardExtra JSON, when
                // present, carries the card state after that payment.
                var lastPayInfo = Service.OrderLogic.Pays.Where(s => s.Pay.PaymentPatternType == PaymentPatternType.MemberStoreValue).OrderByDescending(s => s.Pay.SuccessTime)
                        .FirstOrDefault();
                string?cardExtra = lastPayInfo?.Pay?.CardExtra;
                // These start from the logged-in card. Only the balance can be replaced from the
                // payment's CardExtra, so the score shown always comes from CardInfo.
                var lastBalance = Service.OrderLogic.CardInfo.ActualMoney;
                var lastScore = Service.OrderLogic.CardInfo.Score;
                if (!cardExtra.IsNullOrWhiteSpace())
                {
                    // Malformed CardExtra JSON makes DeserializeObject throw; nothing here catches
                    // it, so the exception reaches ShowSettleAndPay's caller.
                    var exCard = JsonConvert.DeserializeObject<CardVModel>(cardExtra);
                    if (exCard != null)
                    {
                        lastBalance = exCard.ActualMoney;
                    }
                }
                // Sent as a named message event that any subscriber to this name can receive.
                // ReceivAmount carries the order's NeedPayAmount at the time of sending.
                DALLALIN.RMS.Common.EventsManager.MsgEvent.Send("MEMBER_SETTLE_INFO_SCREEN_EVENT", new DoubleScreenMemberSettledInfoVModel()
                {
                    LeftCardAmount = lastBalance,
                    LeftScore = lastScore,
                    MemberPayAmount = memberPayAmount,
                    ReceivAmount = Service.OrderLogic.NeedPayAmount,
                    PayScoreAmount = payScoreAmount,
                    UsedScore = usedScore
                }, null);
            }
        }


        /// <summary>
        /// Returns silently when the dish can still be sold. When OrderLogic.IsDishSaleOut reports
        /// it against the current sale-out list, it throws a MessageException naming the dish.
        /// </summary>
        public void CheckDishSaleOutCacheAddNum(OrderItemData dish)
        {
            //dish.CanSaleOut 固定在缓存类型上，避免有更多特殊情况
            List<SaleOutVModel> saleoutDishes = this.ListSaleOutDishes;

            if (Service.OrderLogic.IsDishSaleOut(dish, saleoutDishes))
            {
                throw new MessageException($"商品[{dish.ItemName}]销售数量不足");
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed ValueTask. It clears and nulls the
        /// lists, maps, dialog queue and Service, but leaves Container, DishInteractive and
        /// LocalConfig untouched.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            AllDishList?.Clear(); AllDishList = null;

            ListDishes?.Clear(); ListDishes = null;

            ListTypes?.Clear(); ListTypes = null;

            _queueDialog?.Clear(); _queueDialog = null;

            PriceDishMaps?.Clear(); PriceDishMaps = null;

            CookingMappingDishIdList?.Clear(); CookingMappingDishIdList = null;

            orderDishHelper = null;

            BindDishTypeIds?.Clear(); BindDishTypeIds = null;

            Service = null;

            dialogIndexMap?.Clear(); dialogIndexMap = null;

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Adds the dialog to the page-dialog queue; after disposal the null-conditional makes this
        /// a no-op.
        /// </summary>
        public void RegisterDialog(OrderDishDialogComp dialogComp)
        {
            this._queueDialog?.Enqueue(dialogComp);
        }

        /// <summary>
        /// Empties the whole queue whichever dialog is passed, so every registered dialog is
        /// dropped at once.
        /// </summary>
        public void UnRegisterDialog(OrderDishDialogComp dialogComp)
        {
            this._queueDialog?.Clear();
        }



        /// <summary>
        /// Returns true without a dialog unless the selected dish's type is the snack type and the
        /// shop hands out pickup numbers; throws when no dish is selected, since
        /// CheckIsEmptySelectedDish throws by default.
        /// </summary>
        public async Task<bool> CheckSnackTakeNumberInput()
        {

            ShowOrderItemVModel? item = DishInteractive.CheckIsEmptySelectedDish();

            long typeId = item.Item.ItemTypeId;

            // A type id missing from the DishTypes cache gives null here, which skips the dialog
            // and returns true.
            var dbType = DataCache.Instance.DishTypes.FirstOrDefault(x => x.Id == typeId);
            // 取餐号牌模式（MealPickupMode 2）下小吃类菜品先填号牌
            if (dbType != null && dbType.DishTypeName == "小吃" && DataCache.Instance.OnlineConfig.MealPickupMode == 2)
            {
                // The dialog is pre-filled with the main order's current snack take number, and
                // the callback submits the dialog component.
                InputBrandNoDialogResult brandNoResult = await this.ShowDialog<InputBrandNoDialog, InputBrandNoDialogResult>(new DialogCompOption
                {
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["BrandNo"] = Service.OrderLogic.MainOrder.Order.SnackTakeNumber
                    },
                    Title = "小吃就餐号"
                }, async (dialogComp) =>
                {
                    await dialogComp.Submit();
                });
                // Closing the dialog without a number gives null: the caller stops.
                if (brandNoResult == null)
                {
                    return false;
                }
                // The entered number is applied to the consumption before true lets the caller go
                // on.
                await OnSetConsumptionTakeNoInternal(brandNoResult);
                return true;
            }
            else
            {
                return true;
            }

        }


        /// <summary>
        /// Same as the two-argument overload, but with no callback for the dialog component.
        /// </summary>
        public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option) where Dialog : BaseDialog<Result>
        {
            return await this.ShowDialog<Dialog, Result>(option, null);
        }

        /// <summary>
        /// Returns true whether or not a dialog was closed, so the result cannot tell the caller
        /// that anything happened.
        /// </summary>
        public async Task<bool> ClosePageDialog()
        {
            // Closes the last page dialog that ShowDialog registered, if one is open; the closed
            // dialog's own ShowDialog call puts its dialog host back in the pool and out of the
            // z-index map.
            if (this._queueDialog != null && this.CloseLastDialogFunc != null)
            {
                //close dialog
                await this.CloseLastDialogFunc();
                this.CloseLastDialogFunc = null;
                return true;
            }
            return true;
        }





        /// <summary>
        /// Goes through ExecuteOpeation rather than calling the handler directly, so the operation
        /// runs inside Container.Invoke and its errors are logged and shown.
        /// </summary>
        public Task StandartChangeOrderInfo()
        {
            return ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.StandartChangeOrderInfo,

            });
        }

        /// <summary>
        /// The GroupSaveOrder branch of ExecuteOpeation calls this, which calls ExecuteOpeation
        /// again, so that path nests one Container.Invoke inside another.
        /// </summary>
        public Task SetGroupSaveOrderDishRange()
        {
            return ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SetGroupSaveOrderDishRange,

            });
        }



        /// <summary>
        /// Opens the member login dialog, logs the card into the consumption, then refreshes card
        /// info and either asks for member details or finishes with AfterOrderDish. Any failure is
        /// shown as an error message and is not rethrown.
        /// </summary>
        public async Task MemberLogin()
        {
            try
            {
                // Cancelling the dialog gives a null result or a null CardDetail; then card is
                // null and nothing else runs.
                var loginResult = await Container.AlertDialog.ShowDialog<MemberLoginDialog, MemberLoginDialogResult>(new DialogCompOption { Title = "会员登录" });
                var card = loginResult?.CardDetail;
                if (card != null)
                {
                    // The card is logged into the service first, so the refresh and the
                    // CardInfoChange operation that follow see the new member.
                    await Service.MemberLogin(card, loginResult.MemberFrom);

                    // The UI refresh is handed to the container without being awaited; the lines
                    // after it go on at once.
                    this.Container.Invoke(async () =>
                    {
                        await this.RefreshMemberCardDetailInfo(card);
                    });

#pragma warning disable CS4014
                    //部分注册的会回调执行业务，包含这方法的
                    ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = OrderOpeationEventType.CardInfoChange,

                    });
                    // Asks for member details only when birthday entry is required and the member has
                    // no birthday; otherwise it finishes with the normal after-order refresh.
                    if (DataCache.Instance.OnlineConfig?.MemberDetailMustBirthdayInputVerify == 1
                        && card.Birthday == default(DateTime))
                    {
                        // The member-detail operation is also started without awaiting it, so
                        // MemberLogin can return before the detail dialog closes.
                        this.Container.Invoke(async () =>
                        {
                            await ExecuteOpeation(new OrderOpeationEventArg()
                            {
                                EventType = OrderOpeationEventType.MemberDetail,

                            });
                        });
                    }
                    else
                    {
                        await AfterOrderDish();
                    }
#pragma warning restore CS4014
                }

            }
            catch (Exception e)
            {
                // The error message is shown inside Container.Invoke and awaited, so MemberLogin
                // returns only after the message call completes.
                await this.Container.Invoke(async () =>
                {
                    await this.Container.AlertDialog.ShowErrorMessage(e.Message);
                });
            }


        }

        public Task MemberDetail()
        {
            return ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.MemberDetail,

            });
        }



        /// <summary>
        /// Moves back to the ordering page through the ToOrderDishPage branch, which sets PageType
        /// and redraws.
        /// </summary>
        public Task GotoOrderDish()
        {
            return ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.ToOrderDishPage,
            });

        }


        /// <summary>
        /// Checks the amount due, then opens settlement through ExecuteOpeation. A blocked check
        /// shows an error and returns without throwing; other errors come back as MessageException.
        /// </summary>
        public async Task GotoCheckOut()
        {

            // When the setting that shows the amount due on the pay button is 1, checkout is
            // refused for an amount due of zero or less, so an amount of 0 blocks it. Any
            // exception during this check, such as a missing config or service, shows the same
            // message and stops.
            try
            {
                //系统设置-前台设置-左侧菜单栏中支付按钮是否显示应收金额
                if (DataCache.Instance.OnlineConfig.OrderingPayTypeShowingNeedPay == 1 &&
                    Service.OrderLogic.NeedPayAmount <= 0)
                {
                    await Container.AlertDialog.ShowErrorMessage("应收不能小于0");
                    return;
                }
            }
            catch (Exception e)
            {
                await Container.AlertDialog.ShowErrorMessage("应收不能小于0");
                return;
            }

            try
            {
                // ExecuteOpeation catches exceptions from its own handler and returns false, which
                // is ignored here; these catch blocks only see what escapes that method.
                await ExecuteOpeation(new OrderOpeationEventArg
                {
                    EventType = OrderOpeationEventType.ToCheckOutPage,
                });


            }
            catch (MessageException ex)
            {
                // A MessageException already has a message meant for the user, so it is rethrown
                // unchanged; any other exception is logged and wrapped with the checkout-error
                // prefix.
                throw;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"结账出错：{ex}");
                throw new MessageException($"结账出错：{ex.Message}");
            }
        }



        /// <summary>
        /// The fee travels in Tag; the OnOrderFeeSelect branch casts it back to OrderFeeData, so
        /// another type there ends in false.
        /// </summary>
        public Task OnOrderFeeSelect(OrderFeeData fee)
        {
            return ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.OnOrderFeeSelect,
                Tag = fee,
            });
        }

        /// <summary>
        /// Dispatches one operation inside Container.Invoke and returns true once its branch
        /// finishes. BarcodeScan returns its handler's own result, an exception returns false after
        /// logging, and an event type with no branch does nothing and still returns true.
        /// </summary>
        public async Task<bool> ExecuteOpeation(OrderOpeationEventArg opeationEventArg)
        {
            return await Container.Invoke(async () =>
            {
                try
                {
                    switch (opeationEventArg.EventType)
                    {

                        case OrderOpeationEventType.CardInfoChange:
                            await RefreshMemberCardDetailInfo();
                            await AfterOrderDish();
                            break;
                        // NormalOrder, PostPay and QrCodePay have no work here; they reach the
                        // return true below.
                        case OrderOpeationEventType.NormalOrder:
                            break;
                        case OrderOpeationEventType.PostPay:
                            break;
                        case OrderOpeationEventType.BarcodeScan:
                            {
                                //快捷统一处理条码扫描和支付回调视图问题
                                return await this.HandleBarcodeBuiness(opeationEventArg);
                            }
                        case OrderOpeationEventType.QrCodePay:
                            break;
                        case OrderOpeationEventType.GroupSaveOrder:
                            await SetGroupSaveOrderDishRange();
                            break;
                        case OrderOpeationEventType.ChangePage:
                        case OrderOpeationEventType.ToOrderDishPage:
                            // 加菜：结账界面切回点菜界面（SnackOrderDishPageType.OrderDish 也为 1）
                            this.PageType = OrderDishPageType.OrderDishPage;
                            DishInteractive.ContainerStateHasChanged();
                            break;
                        // Both spellings of the checkout event go the same way.
                        case OrderOpeationEventType.ToCheckOutPage:
                        case OrderOpeationEventType.ToCheckoutPage:
                            {
                                // The cast needs Tag to be null or a PayOpeationTagVModel;
                                // any other type throws InvalidCastException, which the catch
                                // below turns into false.
                                var payParam = (PayOpeationTagVModel?)opeationEventArg.Tag;
                                // HandleZhiPanBuiness does not wait for the settlement page, so
                                // this branch returns true before the page switch happens.
                                await HandleZhiPanBuiness(payParam);
                                break;
                            }
                        case OrderOpeationEventType.StandartChangeOrderInfo:
                            {
                                // The pay parameter is kept so that, once order info is changed,
                                // it is forwarded unchanged to the nested checkout operation.
                                var payParam = (PayOpeationTagVModel?)opeationEventArg.Tag;
                                var changeResult = await Container.AlertDialog.ShowDialog<ChangeOrderInfoDialog, DALLALIN.RMS.Models.ViewModels.Consumption.ChangeOrderVModel>(new DialogCompOption
                                {
                                    ComponentParamters = new Dictionary<string, object?>
                                    {
                                        ["Order"] = Service.OrderLogic.SelectedOrder.Order,
                                        ["OrderLogic"] = Service.OrderLogic
                                    }
                                });
                                // The follow-up steps only run when the dialog was confirmed;
                                // closing it returns no result and changes nothing.
                                if (changeResult != null)
                                {
                                    // The change is confirmed first; the member card, dish list
                                    // and after-order refreshes then run in that order, each
                                    // awaited.
                                    await ConfirmChangeOrder(changeResult);

                                    await RefreshMemberCardDetailInfo();
                                    await RefreshOrderDishes();
                                    await AfterOrderDish();

                                    // Continues with checkout, so changing order info can chain
                                    // into payment.
                                    await ExecuteOpeation(new OrderOpeationEventArg
                                    {
                                        EventType = OrderOpeationEventType.ToCheckOutPage,
                                        Tag = payParam,
                                    });
                                }
                                break;
                            }
                        case OrderOpeationEventType.SetGroupSaveOrderDishRange:
                            {
                                // 联台下单：选择购物车菜品下到哪些桌台（订单）
                                var groupTablesResult = await Container.AlertDialog.ShowDialog<SelectGroupOrderDishTables, SelectGroupOrderDishTablesResult>(new DialogCompOption
                                {
                                    Title = "选中桌台",
                                    Size = BootstrapBlazor.Components.Size.Medium,
                                    ComponentParamters = new Dictionary<string, object?>
                                    {
                                        ["Orders"] = Service.OrderLogic.Orders.Select(o => o.Order).ToList(),
                                        ["SelectedOrderIds"] = Service.OrderLogic.GroupOrderedIds!
                                    },
                                });
                                //设置分组返回功能改到前置：见bug#147586  mantis
                                if (groupTablesResult != null)
                                {
                                    // Only a confirmed dialog result changes the group order
                                    // range.
                                    await OnSetGroupOrderRangeClassInternal(groupTablesResult);
                                }

                                // Refreshes the list after the group dialog whatever its result.
                                await RefreshOrderDishes();
                                break;
                            }
                        // The cast requires Tag to be an OrderFeeData or null; any other type
                        // throws InvalidCastException, which the catch turns into false.
                        case OrderOpeationEventType.OnOrderFeeSelect:
                            await FeeOperationAsync((OrderFeeData)opeationEventArg.Tag);
                            break;
                        // MemberLogin catches and shows its own errors, so this branch reaches
                        // return true even when login fails.
                        case OrderOpeationEventType.MemberLogin:
                            await MemberLogin();
                            break;
                        case OrderOpeationEventType.AddItemNum:
                            await ChangeOrderNum(item, item.ItemNum + 1);
                            break;
                        case OrderOpeationEventType.SubtractItemNum:
                            await ChangeOrderNum(item, item.ItemNum - 1);
                            break;
                        case OrderOpeationEventType.IsUrgent:
                            await ChangeOrderStateToUrgent();
                            break;
                        case OrderOpeationEventType.ItemCallUp:
                            await ChangeOrderStateToCallUp();
                            break;
                        case OrderOpeationEventType.ReminderOrderItem:
                            await ChangeOrderStateToRemind();
                            break;
                        case OrderOpeationEventType.RePrintTableBill:
                            await Reprint();
                            break;
                        case OrderOpeationEventType.PrintPreviewBill:
                            await PreviewSettlementSheet();
                            break;
                        case OrderOpeationEventType.PrintPrepareAmountBill:
                            await PrintWholeOrderDiscount();
                            break;
                        // The settle arguments come from Arg; a null Arg passes through as null,
                        // while a value of any other type throws and gives false.
                        case OrderOpeationEventType.Checkout:
                            await CheckOut((DALLALIN.RMS.Models.ViewModels.Consumption.ConsumptionSettleArgVModel?)opeationEventArg.Arg);
                            break;
                        case OrderOpeationEventType.LockOrder:
                            // 已锁台（LockStatus 1）时解锁，否则锁台
                            await (Service.OrderLogic.MainOrder.Order.LockStatus == 1 ? UnLockTable() : LockTable());
                            break;
                        case OrderOpeationEventType.OrderPreSettle:
                            // 已预结时撤销预结，否则预结
                            await OrderSettlePreSettleAsync(Service.OrderLogic.Consumption.ConsumptionStatus != DiningOrderStatus.PreSettled);
                            break;
                        // RevokePromo, DepositRefund and UseDeposit each cast Arg to their data
                        // type; the two deposit branches then refresh the dish list so the changed
                        // amounts show.
                        case OrderOpeationEventType.RevokePromo:
                            await CancelPromo((ConsumptionPromoData)opeationEventArg.Arg);
                            break;
                        case OrderOpeationEventType.DepositRefund:
                            await RefundDeposit((ConsumptionDepositData)opeationEventArg.Arg);
                            await RefreshOrderDishes();
                            break;
                        case OrderOpeationEventType.UseDeposit:
                            await PayWithConsumptionDeposit((ConsumptionDepositData)opeationEventArg.Arg);
                            await RefreshOrderDishes();
                            break;
                        // Both staff events share one dialog, and the event type chooses whether
                        // the result goes to submitted dishes or to the shop cart.
                        case OrderOpeationEventType.OrderedDishCommissionStaff:
                        case OrderOpeationEventType.ChangeStrandShopCartCommissStaff:
                            {
                                // 已点菜品 / 购物车菜品的营销员：Arg 为可选的营销员列表
                                var staffResult = await Container.AlertDialog.ShowDialog<ChangeItemCommissionStaffDialog, ChangeItemCommissionStaffDialogResult>(new DialogCompOption
                                {
                                    ComponentParamters = new Dictionary<string, object?> { ["Staffs"] = opeationEventArg.Arg }
                                });
                                if (staffResult != null)
                                {
                                    await (opeationEventArg.EventType == OrderOpeationEventType.OrderedDishCommissionStaff
                                        ? OnPosSubmitOrderDishStaffChangedInternal(staffResult)
                                        : OnPosShopCartCommissionStaffChangedInternal(staffResult));
                                }
                                break;
                            }
                        // Like CheckSnackTakeNumberInput, this opens the brand-number dialog
                        // pre-filled with the current take number, but it uses the container's
                        // alert dialog, needs no selected dish, and has no title.
                        case OrderOpeationEventType.SnackTakeNoInput:
                            {
                                var brandNoResult = await Container.AlertDialog.ShowDialog<InputBrandNoDialog, InputBrandNoDialogResult>(new DialogCompOption
                                {
                                    ComponentParamters = new Dictionary<string, object?> { ["BrandNo"] = Service.OrderLogic.MainOrder.Order.SnackTakeNumber }
                                });
                                if (brandNoResult != null)
                                {
                                    await OnSetConsumptionTakeNoInternal(brandNoResult);
                                }
                                break;
                            }
                        // The dialog receives the order logic plus one callback per service-fee
                        // action, so fee changes happen through those callbacks while it is open.
                        // The dish list is refreshed once after it closes, whatever was done.
                        case OrderOpeationEventType.OrderServiceFee:
                            await Container.AlertDialog.ShowDialog<OrderServiceFeeDialog, DialogResult>(new DialogCompOption
                            {
                                ComponentParamters = new Dictionary<string, object?>
                                {
                                    ["OrderLogic"] = Service.OrderLogic,
                                    ["OnCreateOrderFee"] = new Func<long, ServiceFeePlanVModel, Task<ConsumptionLogic?>>(SurchargeAddToOrder),
                                    ["OnCancelOrderFee"] = new Func<long, Task<ConsumptionLogic?>>(SurchargeRemoveFromOrder),
                                    ["OnChangeServiceFeeAmount"] = new Func<long, ChangeServiceFeeParamVModel, Task<ConsumptionLogic?>>(ChangeServiceFee),
                                    ["OnTimeFeeBeginTimeChanged"] = new Func<long, DateTime, Task<ConsumptionLogic?>>(ChangeServiceFeeBeginTime),
                                    ["OnChangeTimeServiceFeeStatus"] = new Func<long, ServiceFeeTimeStatus, Task<ConsumptionLogic?>>(SurchargeTimeStatusChange),
                                    ["OnSetStopDuration"] = new Func<long, Task<ConsumptionLogic?>>(EditSurchargeDuration)
                                }
                            });
                            await RefreshOrderDishes();
                            break;
                        // The UseCoupons callback reorders its arguments: the dialog calls it with
                        // (sender, coupons), and UseCouponsAsync receives (coupons, sender). No
                        // list refresh follows here.
                        case OrderOpeationEventType.UseCoupon:
                            await Container.AlertDialog.ShowDialog<UseCouponDialog, DialogResult>(new DialogCompOption
                            {
                                ComponentParamters = new Dictionary<string, object?>
                                {
                                    ["Service"] = Service,
                                    ["SaveCoupons"] = new Func<List<BaseCouponVModel>, Task<ConsumptionLogic>>(CalcuteOrderDiscount),
                                    ["UseCoupons"] = new Func<UseCouponDialog, List<UseCouponParamVModel>, Task>((sender, coupons) => UseCouponsAsync(coupons, sender))
                                }
                            });
                            break;
                        case OrderOpeationEventType.ReturnOrderItem:
                            {
                                var returnParam = await Container.AlertDialog.ShowDialog<ReturnOrderItemDialog, DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams.ReturnOrderItemParamVModel>(new DialogCompOption
                                {
                                    ComponentParamters = new Dictionary<string, object?> { ["Dishes"] = items, ["OrderLogic"] = Service.OrderLogic }
                                });
                                // Only a confirmed return parameter changes the order; cancelling
                                // leaves the items as they were.
                                if (returnParam != null)
                                {
                                    await ChangeOrderStateToReturn(returnParam);
                                }
                                break;
                            }
                        case OrderOpeationEventType.BatchItemsCallUp:
                        case OrderOpeationEventType.ReminderBatchItems:
                            {
                                // 批量起菜 / 催菜：在弹窗中选择菜品
                                var isCallUp = opeationEventArg.EventType == OrderOpeationEventType.BatchItemsCallUp;
                                var itemKeys = await Container.AlertDialog.ShowDialog<SelectShopCartItemsDialog, List<string>>(new DialogCompOption
                                {
                                    ComponentParamters = new Dictionary<string, object?>
                                    {
                                        ["Items"] = Service.OrderLogic.GetShowItems(),
                                        ["CurrentBusiness"] = isCallUp ? SelectShopCartItemsDialog.BusinessType.CallUp : SelectShopCartItemsDialog.BusinessType.Reminder
                                    }
                                });
                                // A null key list means the dialog was cancelled; otherwise the
                                // keys select the shop-cart items to call up or remind.
                                if (itemKeys != null)
                                {
                                    await (isCallUp ? ChangeOrderStateToCallUp(itemKeys) : ChangeOrderStateToRemind(itemKeys));
                                }
                                break;
                            }
                        case OrderOpeationEventType.DiscountAllBill:
                            await OnDiscountAllBillEvent();
                            break;
                        case OrderOpeationEventType.DepositChangeConsumption:
                            await OnDepositChangeConsumptionEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.MemberRegister:
                            await OnMemberRegisterEvent();
                            break;
                        case OrderOpeationEventType.MemberLogout:
                            await OnMemberLogoutEvent();
                            break;
                        case OrderOpeationEventType.MemberDetail:
                            await OnMemberDetailEvent();
                            break;
                        case OrderOpeationEventType.MemberRecharge:
                            await OnMemberRechargeEvent();
                            break;
                        case OrderOpeationEventType.MemberEquitiesCard:
                            await OnMemberEquitiesCardEvent();
                            break;
                        case OrderOpeationEventType.MemberBuyCouponPackage:
                            await OnMemberBuyCouponPackageEvent();
                            break;
                        case OrderOpeationEventType.UseOrCancelMemberPrice:
                            await OnUseOrCancelMemberPriceEvent();
                            break;
                        case OrderOpeationEventType.UseOrCancelMemberDay:
                            await OnUseOrCancelMemberDayEvent();
                            break;
                        case OrderOpeationEventType.CouponPay:
                            await OnCouponPayEvent();
                            break;
                        case OrderOpeationEventType.SelectPromoActivity:
                            await OnSelectPromoActivityEvent();
                            break;
                        // These two handlers are called without await, so they run synchronously
                        // before return true.
                        case OrderOpeationEventType.PrintSettleBill:
                            OnPrintSettleBillEvent();
                            break;
                        case OrderOpeationEventType.InvoiceAfterSettle:
                            OnInvoiceAfterSettleEvent();
                            break;
                        case OrderOpeationEventType.TryGetScanPayResult:
                            await OnTryGetScanPayResultEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.ChangeItemPrice:
                            await OnChangeItemPriceEvent();
                            break;
                        case OrderOpeationEventType.ItemRemark:
                            await OnItemRemarkEvent();
                            break;
                        case OrderOpeationEventType.OrderRemark:
                            await OnOrderRemarkEvent();
                            break;
                        case OrderOpeationEventType.SplitOrderItem:
                            await OnSplitOrderItemEvent();
                            break;
                        case OrderOpeationEventType.CancelOrder:
                            await OnCancelOrderEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.FreeOrder:
                            await OnFreeOrderEvent();
                            break;
                        case OrderOpeationEventType.ItemGiftAndCancelGift:
                            await OnItemGiftAndCancelGiftEvent();
                            break;
                        case OrderOpeationEventType.CopyOrderItems:
                            await OnCopyOrderItemsEvent();
                            break;
                        case OrderOpeationEventType.EditItemWeight:
                            await OnEditItemWeightEvent();
                            break;
                        // Arg must be a boxed decimal: unboxing a boxed int such as 5 to decimal
                        // throws InvalidCastException, which the catch turns into false.
                        case OrderOpeationEventType.ManualRoundoff:
                            await ManualRoundoffAmount((decimal)opeationEventArg.Arg);
                            break;
                        case OrderOpeationEventType.ManualRoundoffBySelf:
                            await OnManualRoundoffBySelfEvent();
                            break;
                        case OrderOpeationEventType.ItemDiscountOrReduce:
                            await OnItemDiscountOrReduceEvent();
                            break;
                        case OrderOpeationEventType.ChangeShopCartItemNum:
                            await OnChangeShopCartItemNumEvent();
                            break;
                        case OrderOpeationEventType.DeleteShopCartItem:
                            await OnDeleteShopCartItemEvent();
                            break;
                        case OrderOpeationEventType.ItemWaitCall:
                            await OnItemWaitCallEvent();
                            break;
                        case OrderOpeationEventType.BatchItemsWaitCall:
                            await OnBatchItemsWaitCallEvent();
                            break;
                        case OrderOpeationEventType.CrossItem:
                            await OnCrossItemEvent();
                            break;
                        case OrderOpeationEventType.OrderOperationLog:
                            await OnOrderOperationLogEvent();
                            break;
                        case OrderOpeationEventType.ChangeShopCartSpec:
                            await OnChangeShopCartSpecEvent();
                            break;
                        case OrderOpeationEventType.SetShopCartItemTakeout:
                            await OnSetShopCartItemTakeoutEvent();
                            break;
                        case OrderOpeationEventType.ClearAllShopCartItem:
                            await OnClearAllShopCartItemEvent();
                            break;
                        case OrderOpeationEventType.SetFeedingAndCooking:
                            await OnSetFeedingAndCookingEvent();
                            break;
                        case OrderOpeationEventType.ChangePackageDish:
                            await OnChangePackageDishEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.ChangeMultiDish:
                            await OnChangeMultiDishEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.CohereDish:
                            await OnCohereDishEvent();
                            break;
                        case OrderOpeationEventType.OrderMutilDish:
                            await OnOrderMutilDishEvent();
                            break;
                        case OrderOpeationEventType.AddSameDish:
                            await OnAddSameDishEvent();
                            break;
                        case OrderOpeationEventType.PartOrderDish:
                            await OnPartOrderDishEvent();
                            break;
                        case OrderOpeationEventType.ThirdGroupPayOrderDish:
                            await OnThirdGroupPayOrderDishEvent();
                            break;
                        case OrderOpeationEventType.SaleoutManage:
                            await OnSaleoutManageEvent();
                            break;
                        case OrderOpeationEventType.Pay:
                            await OnPayEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.RevokePay:
                            await OnRevokePayEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.StandSaveOrder:
                            await OnStandSaveOrderEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.SnackSaveOrder:
                            await OnSnackSaveOrderEvent();
                            break;
                        case OrderOpeationEventType.SnackHangBill:
                            await OnSnackHangBillEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.OrderTakeOut:
                            await OnOrderTakeOutEvent();
                            break;
                        case OrderOpeationEventType.ChangePrintKitchenBill:
                            OnChangePrintKitchenBillEvent();
                            break;
                        case OrderOpeationEventType.ChangePrintTableBill:
                            OnChangePrintTableBillEvent();
                            break;
                        case OrderOpeationEventType.SnackChangePeopleNum:
                            await OnSnackChangePeopleNumEvent();
                            break;
                        case OrderOpeationEventType.RePrintKitBill:
                            await OnRePrintKitBillEvent();
                            break;
                        case OrderOpeationEventType.ChangeItemOrder:
                            await OnChangeItemOrderEvent();
                            break;
                        case OrderOpeationEventType.ItemKitNotice:
                            await OnItemKitNoticeEvent();
                            break;
                        case OrderOpeationEventType.OrderKitNotice:
                            await OnOrderKitNoticeEvent();
                            break;
                        case OrderOpeationEventType.TableShareOrder:
                            await OnTableShareOrderEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.Deposit:
                            await OnDepositEvent(opeationEventArg);
                            break;
                        case OrderOpeationEventType.PrepareAmount:
                            await OnPrepareAmountEvent();
                            break;
                        // A confirmed table choice is applied to the consumption; cancelling does
                        // nothing.
                        case OrderOpeationEventType.SnackTakeNoSelectTable:
                            {
                                var tableResult = await Container.AlertDialog.ShowDialog<SelectTableForBrandNoDialog, SelectTableForBrandNoDialogResult>(new DialogCompOption());
                                if (tableResult != null)
                                {
                                    await OnSetConsumptionTakeTableInternal(tableResult);
                                }
                                break;
                            }
                    }
                    // Reached by every branch except BarcodeScan, including event types that have
                    // no case.
                    return true;
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"handleOpeation", ex);
                    // The error message call is not awaited, so false is returned at once while
                    // the message is still showing.
                    Container.AlertDialog.ShowErrorMessage(ex.Message);
                    return false;
                }

            }, async () =>
             {
                 await this.BackToOrder();
                 await this.BackToOrder();
             });


        }


        /// <summary>
        /// Opens settlement through the container without waiting for it.
        /// </summary>
        private async Task HandleZhiPanBuiness(PayOpeationTagVModel? payParam)
        {
            // The container call is not awaited, so this method completes before the settlement
            // page is shown, always with forceAutoCheckout set to false.
            this.Container.Invoke(async () =>
            {
                await this.ShowSettleAndPay(payParam, false);
            });
        }

        /// <summary>
        /// 结账：点菜页切换到结账界面（页面的 SettleComp 加载支付方式并完成支付）
        /// </summary>
        private async Task ShowSettleAndPay(PayOpeationTagVModel? payParam, bool forceAutoCheckout)
        {
            // IsRender stays false while the member info is sent, so the UI does not draw a
            // half-loaded payment state.
            this.IsRender = false;
            // Sending can throw while reading a payment's CardExtra; in that case IsRender stays
            // false and the page is not switched.
            this.SendMemberSettleInfoToScreen();
            this.IsRender = true;
            // 结账界面（OrderDishPageType.SettlePage / SnackOrderDishPageType.Settle 都为 2）
            this.PageType = OrderDishPageType.SettlePage;
            DishInteractive.ContainerStateHasChanged();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Returns a new snapshot of three of the switches each time, so later toggles do not
        /// change a config already handed out; PrintTableBill is not part of it.
        /// </summary>
        public PrintConfigVModel GetPrintSwitchConfig()
        {
            return new PrintConfigVModel()
            {
                InvoiceAfterSettle = InvoiceAfterSettle,
                PrintKitchenBill = PrintKitchenBill,
                PrintSetteBill = PrintSetteBill
            };
        }


        public Task OnMustRequestSelect(ShowOrderItemVModel item)
        {
            return OnMustRequestSelect(item, false);
        }

        /// <summary>
        /// Opens the preparation and add-on selection only when the dish still needs a required
        /// request; otherwise the call does nothing.
        /// </summary>
        public async Task OnMustRequestSelect(ShowOrderItemVModel item, bool isFromOrderDish)
        {
            if (HasMustRequest(item))
            {
                // 加料做法对话框选中后即由 CookingOrFeedingSelected/ChangeFeedingNum 加到菜品上
                await AfterSelectCookingWithRequestOrEditOrderItem(item);
            }
        }


        /// <summary>
        /// Returns the packing-box items for the row's order item, keyed by string, as computed by
        /// ConsumptionService.
        /// </summary>
        private static Dictionary<string, OrderItemData> GetPackingBoxes(ShowOrderItemVModel item)
        {
            return ConsumptionService.GetPackingBoxes(item.Item);
        }


        /// <summary>
        /// Returns the dish with its changed add-on count, or null when the order engine gives none
        /// back; errors are logged and rethrown.
        /// </summary>
        public async Task<OrderItemData?> ChangeFeedingNum(OrderItemData item, (OrderItemData AddedItem, int CurrentFedNum) data)
        {
            return await this.Container.Invoke(async () =>
            {
                try
                {
                    // 修改加料份数（CurrentFedNum：1 增加，2 减少）
                    var types = OrderDishHelper.GetDishMustRequestTypes(item.ItemId, CookingMappingDishIdList.GetValueOrDefault(item.ItemId));
                    // Both dishes are identified by GroupUniFlag, and the dish's required request
                    // types are sent along so the service can apply its rules.
                    var changedItems = await Service.ChangeOrderItemFeedingNum(item.GroupUniFlag, data.AddedItem.GroupUniFlag, data.CurrentFedNum, types);
                    var res = changedItems?.FirstOrDefault();

                    if (res != null)
                    {
                        // The list refresh is queued without being awaited, and it reselects the
                        // row whose UniqueKey matches this dish; if no row matches, null is passed
                        // as the selection.
                        this.Container.Invoke(async () =>
                        {
                            await this.RefreshOrderDishes(Service.OrderLogic.GetShowItems().Where(s => s.Item.UniqueKey == item.UniqueKey).FirstOrDefault());
                        });

                        return res;
                    }
                    return null;

                }
                catch (Exception e)
                {
                    LogUtil.Error($"ChangeFeedingNum:{e}");
                    // A bare throw keeps the original stack trace for the caller after the error
                    // is logged.
                    throw;
                }
            });
        }

        /// <summary>
        /// Writes the chosen preparations onto the dish's display text, builds one request line per
        /// choice, adds them through the service, then refreshes the dish list and sale-out cache.
        /// It returns the first added item, or the dish itself when none comes back.
        /// </summary>
        public async Task<OrderItemData?> CookingOrFeedingSelected(OrderItemData item, List<(BiRequestInfo Request, BiDishRequestTypeMapInfo MapInfo)> data)
        {
            Func<Task<OrderItemData?>> handle = async () =>
            {
                LogUtil.Info($"CookingOrFeedingSelected:{JsonConvert.SerializeObject(item)}");

                // An empty selection throws a MessageException before any field of item is
                // changed.
                if (data.Count == 0)
                {
                    throw new MessageException("请设置该菜品做法或喂养");
                }

                var res = item;

                // DistinctBy on the whole name removes only exact duplicate names. For the names
                // "A/B" and "A", the summary is "A/B/A", while the split list below gives "A/B".
                item.RequestsGoSummaryDisplay = string.Join("/", data.Select(s => s.Request.RequestName).DistinctBy(s => s).ToList());

                //分割详情做法
                item.RequestsAllDisplay = string.Join("/", data.Select(s => s.Request.RequestName)
                    .SelectMany(x => x.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct());

                // Set before the loop. If the loop returns null for a missing request type, the
                // dish already has these display fields and this flag changed, but nothing has
                // been added through the service.
                item.IsManulSelectedRequestPrices = true;

                //加菜返回：选中的做法/加料加到菜品上
                var requestItems = new List<OrderItemData>();
                foreach (var (request, mapInfo) in data)
                {
                    BiRequestTypeInfo requestType;
                    // A RequestTypeId of 0 or less means the request has no type; a positive id
                    // missing from the cache aborts the selection and returns null.
                    if (mapInfo.RequestTypeId > 0)
                    {
                        // The request type comes from the cached RequestTypes list; a miss ends
                        // the whole selection with null, and no requests are added.
                        requestType = DataCache.Instance.RequestTypes.Find(p => p.RequestTypeId == mapInfo.RequestTypeId);
                        if (requestType == null)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // An empty type object stands for requests that have no type, so
                        // OrderOneRequest can still build a line for them.
                        requestType = new BiRequestTypeInfo();
                    }
                    requestItems.Add(BusinessLogicBiz.OrderOneRequest(item, request, requestType, ChannelType.Pos));
                }
                var types = OrderDishHelper.GetDishMustRequestTypes(item.ItemId, CookingMappingDishIdList.GetValueOrDefault(item.ItemId));
                // The new request lines go to the dish's group by GroupUniFlag; the dish list
                // refresh and the sale-out cache refresh follow in that order, each awaited.
                var addedItems = await Service.AddOrderItemCookingOrFeeding(item.GroupUniFlag, requestItems, types);
                await RefreshOrderDishes();
                await RefreshDishSaleOutCacheData(false);

                // Falls back to the dish passed in when the service returns null or an empty list.
                return addedItems?.FirstOrDefault() ?? res;
            };
            return await this.Container.Invoke(handle);
        }

        public bool HasMustRequest(ShowOrderItemVModel item)
        {
            // Uses ConsumptionLogic.NeedMustSelectRequest on the row's order item;
            // OnMustRequestSelect opens the selection only when this is true.
            return ConsumptionLogic.NeedMustSelectRequest(item.Item);
        }
    }
}
