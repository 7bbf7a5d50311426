using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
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

        public List<DALLALIN.RMS.BusinessLogicCommon.Models.DishPriceModel> AllDishList = new List<DishPriceModel>();

        public List<DALLALIN.RMS.BusinessLogicCommon.Models.DishPriceModel> ListDishes = new List<DishPriceModel>();

        public Dictionary<long, DishPriceModel> PriceDishMaps = new Dictionary<long, DishPriceModel>();
        public Dictionary<long, List<BiDishRequestMapInfo>> CookingMappingDishIdList = new Dictionary<long, List<BiDishRequestMapInfo>>();

        public BaseModuleComp Container { get; private set; }

        public Business.Services.ConsumptionService Service;

        public int PageType { get; set; } = 1;

        public List<long> BindDishTypeIds;

        public List<BiDishTypeInfo> ListTypes;
        public bool PrintKitchenBill { get; set; } = true;
        public bool PrintTableBill { get; set; } = true;

        public bool InvoiceAfterSettle { get; set; } = true;
        public bool PrintSetteBill { get; set; } = true;

        /// <summary>
        /// 本地配置
        /// </summary>
        public PosLocalConfigVModel LocalConfig = new PosLocalConfigVModel();

        public IOrderDishInteractive DishInteractive { get; private set; }

        public OrderDishHelper orderDishHelper;

        private ConcurrentQueue<OrderDishDialogComp> _queueDialog = new ConcurrentQueue<OrderDishDialogComp>();

        public bool IsMultipleSelectItem;
        private Func<Task> CloseLastDialogFunc;
        private bool isHandleBarcodeBuiness;
        private bool isHandleZhiPanBuiness;
        private readonly object dialogIndexMapLocker = new object();
        private Dictionary<OrderDishDialogComp, int> dialogIndexMap = new Dictionary<OrderDishDialogComp, int>();

        public OrderDishInteractive(BaseModuleComp container, IOrderDishInteractive dishInteractive)
        {
            this.Container = container;
            this.DishInteractive = dishInteractive;

            try
            {
                PrintKitchenBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintKitchenOrder == 1;
                PrintTableBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintCustomerMenu == 1;
                PrintSetteBill = DataCache.Instance.OnlineConfig.DefaultCheckPrintBill == 1;
                InvoiceAfterSettle = DataCache.Instance.OnlineConfig.CheckoutDefaultCheckInvoice == 1;
                LocalConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            }
            catch (Exception ex)
            {
                LogUtil.Error("加载数据错误", ex);
            }
        }

        public List<SaleOutVModel> ListSaleOutDishes
        {
            get
            {
                return SaleoutStateManager.GetCurrentSaleouts();
            }
        }

        public bool IsRender { get; set; }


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
            return DishInteractive.RefreshDishSaleOutCacheData(refreshFromDb);
        }

        /// <summary>
        /// 加完菜后
        /// </summary>
        public Task AfterOrderDish()
        {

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

        public Task SetSelectedItem(ShowOrderItemVModel item)
        {
            return DishInteractive.SetSelectedItem(item);
        }
        public ShowOrderItemVModel CheckIsEmptySelectedDish(bool throwErrMsg = true, string errMsg = "")
        {
            return DishInteractive.CheckIsEmptySelectedDish(throwErrMsg, errMsg);
        }

        public List<ShowOrderItemVModel> CheckIsEmptyMulptileSelectedItem(bool throwErrMsg = true, string errMsg = "")
        {
            return DishInteractive.CheckIsEmptyMulptileSelectedItem(throwErrMsg, errMsg);

        }


        /// <summary>
        /// Pushes member balance and points to the customer screen only when the second screen
        /// config asks for it at checkout and the order carries a stored-value card.
        /// </summary>
        private void SendMemberSettleInfoToScreen()
        {
            if (DataCache.Instance.CurrentSecondScreenConfig?.OrderingConfigObj?.IsShowBalanceAtCheckout != true)
            {
                return;
            }
            if (Service.OrderLogic.CardInfo != null && Service.OrderLogic.CardInfo.IsStored)
            {
                var lastPayMember = Service.OrderLogic.Pays.Where(s => s.Pay.PaymentPatternType == PaymentPatternType.MemberStoreValue);

                // Where never returns null, so the null-conditional is inert; with no stored-value
                // pays the sum is 0.
                decimal memberPayAmount = lastPayMember?.Sum(s => s.Pay.PaidAmount) ?? 0;

                var lastPayCoupon = Service.OrderLogic.Pays.Where(s => s.Pay.PaymentPatternType == PaymentPatternType.Coupons);
                decimal payScoreAmount = default(decimal), usedScore = default(decimal);
                if (lastPayCoupon.Any())
                {
                    payScoreAmount = lastPayCoupon.Sum(s => s.Pay.PaidAmount);
                    usedScore = lastPayCoupon.Sum(s => s.Pay.UsedScore);
                }

                // The newest stored-value pay is used because its CardExtra holds the card
                // snapshot taken after that deduction, e.g. balance 100 before a 30 pay gives 70
                // here.
                var lastPayInfo = Service.OrderLogic.Pays.Where(s => s.Pay.PaymentPatternType == PaymentPatternType.MemberStoreValue).OrderByDescending(s => s.Pay.SuccessTime)
                        .FirstOrDefault();
                string?cardExtra = lastPayInfo?.Pay?.CardExtra;
                var lastBalance = Service.OrderLogic.CardInfo.ActualMoney;
                var lastScore = Service.OrderLogic.CardInfo.Score;
                // Falls back to the cached card balance when the pay carries no snapshot or it
                // deserializes to null; points always come from the cached card.
                if (!cardExtra.IsNullOrWhiteSpace())
                {
                    var exCard = JsonConvert.DeserializeObject<CardVModel>(cardExtra);
                    if (exCard != null)
                    {
                        lastBalance = exCard.ActualMoney;
                    }
                }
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
        /// Throws a MessageException instead of returning false, so callers adding a dish stop at
        /// the first item that would exceed the remaining sale quantity.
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
        /// Nulls every collection after clearing, so any later call that touches them, including
        /// RegisterDialog or ClosePageDialog through their null guards, treats the instance as
        /// disposed.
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

        public void RegisterDialog(OrderDishDialogComp dialogComp)
        {
            this._queueDialog?.Enqueue(dialogComp);
        }

        public void UnRegisterDialog(OrderDishDialogComp dialogComp)
        {
            // Clears the whole dialog queue rather than removing only the given dialog, so after
            // one unregister every registered dialog is forgotten and later lookups of the last
            // dialog find nothing.
            this._queueDialog?.Clear();
        }



        /// <summary>
        /// Returns true without a dialog unless the selected dish's type is the snack type flagged
        /// to take counter numbers; throws when no dish is selected, since CheckIsEmptySelectedDish
        /// throws by default.
        /// </summary>
        public async Task<bool> CheckSnackTakeNumberInput()
        {

            ShowOrderItemVModel? item = DishInteractive.CheckIsEmptySelectedDish();

            long typeId = item.Item.ItemTypeId;

            var dbType = DataCache.Instance.DishTypes.FirstOrDefault(x => x.Id == typeId);
            if (dbType != null && dbType.DishTypeName == "小吃" && dbType.TakeNumberInputCounters == 1)
            {
                // A counter connection is required before asking for the number, so the dialog is
                // never shown without somewhere to send it.
                if (SettingsHelper.Instance.ConnectCounter == null)
                {
                    throw new MessageException("系统设置-排队终端：未连接排队柜机");
                }

                OrderDishDiningNoComp comp = new OrderDishDiningNoComp();
                comp.RowType = TableEditPopRowType.SnackDiningNoRow;
                comp.DiningNo = OrderItemDataUIProperty.GetTakeNumber(item.Item.BasicOrderDetail);
                bool asyncResult = await this.ShowDialog<OrderDishDiningNoComp, bool>(new DialogCompOption
                {
                    DialogComp = comp,
                    FormParams = item,
                    Title = "小吃就餐号"
                }, async (dialogComp) =>
                {
                    // The after-show callback confirms the dialog right away, so the number dialog
                    // closes with its preset value unless its own OK handling stops that.
                    await dialogComp.Submit();
                });

                return asyncResult;
            }
            else
            {
                return true;
            }

        }


        public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option) where Dialog : BaseDialog<Result>
        {
            return await this.ShowDialog<Dialog, Result>(option, null);
        }

        public async Task<bool> ClosePageDialog()
        {
            // The null check only detects a disposed instance; an empty but live queue still
            // reaches the close call below, and the close delegate throws ArgumentNullException
            // when no dialog is queued.
            if (this._queueDialog != null)
            {
                //close dialog
                await this.CloseLastDialogFunc();
                // Dequeue takes the oldest entry while the close delegate cancelled the newest
                // one, so with more than one queued dialog the removed entry and the closed dialog
                // differ.
                _queueDialog.TryDequeue(out var comp);
                lock (dialogIndexMapLocker)
                {
                    // The map is guarded by its own lock because ConcurrentQueue does not protect
                    // it; if the queue was empty, comp is null and Remove with a null key throws.
                    dialogIndexMap.Remove(comp);
                }
                return true;
            }
            return true;
        }





        public Task StandartChangeOrderInfo()
        {
            return ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.StandartChangeOrderInfo,

            });
        }

        public Task SetGroupSaveOrderDishRange()
        {
            return ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.SetGroupSaveOrderDishRange,

            });
        }



        public async Task MemberLogin()
        {
            try
            {
                var card = await Service.InvokeByMobileAddMemberCard();
                if (card != null)
                {
                    // Card refresh is fired through Invoke without awaiting; the operation below
                    // can therefore run before the card detail finishes refreshing.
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
                    // Asks for member details only when birthday entry is required, the member has
                    // no birth month and the last pay method is not a card-with-balance type;
                    // otherwise it finishes with the normal after-order refresh.
                    if (DataCache.Instance.OnlineConfig?.MemberDetailMustBirthdayInputVerify == 1
                        && DataCache.Instance.CurrentActivityMember?.BirthMonth == 0
                        && !PayTypeExtension.ListCardWithBalancePayType.Contains(Service.OrderLogic.LastPayMethod))
                    {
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
                // Any failure, including a cancelled dialog, is shown as a message and not
                // rethrown, so callers always see MemberLogin complete.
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



        public Task GotoOrderDish()
        {
            return ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.ToOrderDishPage,
            });

        }


        public async Task GotoCheckOut()
        {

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
                await ExecuteOpeation(new OrderOpeationEventArg
                {
                    EventType = OrderOpeationEventType.ToCheckOutPage,
                });


            }
            catch (MessageException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"结账出错：{ex}");
                throw new MessageException($"结账出错：{ex.Message}");
            }
        }



        public Task OnOrderFeeSelect(OrderFeeData fee)
        {
            return ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.OnOrderFeeSelect,
                Tag = fee,
            });
        }

        /// <summary>
        /// Runs inside the container; any exception is logged and shown, then reported as false
        /// instead of being thrown to the caller.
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
                            // Group save goes through a second ExecuteOpeation call, so the dialog
                            // runs in its own container invocation.
                            await SetGroupSaveOrderDishRange();
                            break;
                        case OrderOpeationEventType.ChangePage:
                        case OrderOpeationEventType.ToOrderDishPage:

                            break;
                        case OrderOpeationEventType.ToCheckOutPage:
                            {
                                // The cast needs Tag to be null or a PayOpeationTagVModel;
                                // any other type throws InvalidCastException, which the catch
                                // below turns into false.
                                var payParam = (PayOpeationTagVModel?)opeationEventArg.Tag;
                                await HandleZhiPanBuiness(payParam);
                                break;
                            }
                        case OrderOpeationEventType.StandartChangeOrderInfo:
                            {
                                var payParam = (PayOpeationTagVModel?)opeationEventArg.Tag;
                                DialogHelper.ShowDialog(new DishPackingDialogComp() { IsChangeOrderInfo = true }, new DialogCompOption
                                {
                                    OnClickOk = async (res, comp) =>
                                    {
                                        // The follow-up steps only run when
                                        // CheckShowDialogToStopHandle reports nothing blocking;
                                        // otherwise the packing dialog stays open.
                                        if (!await CheckShowDialogToStopHandle())
                                        {
                                            await comp.Button_OK_Click();

                                            await RefreshMemberCardDetailInfo();
                                            await RefreshOrderDishes();
                                            //付款不需刷新模式
                                            if (!opeationEventArg.IsPostPay)
                                            {
                                                await AfterOrderDish();
                                            }

                                            // Continues with the event the caller queued in the
                                            // pay tag, defaulting to checkout, so changing order
                                            // info can chain into payment.
                                            await ExecuteOpeation(new OrderOpeationEventArg
                                            {
                                                EventType = payParam?.EventType ?? OrderOpeationEventType.ToCheckOutPage,
                                                Tag = payParam,
                                            });
                                        }
                                    }
                                });
                                break;
                            }
                        case OrderOpeationEventType.SetGroupSaveOrderDishRange:
                            {
                                var mutliSelectItems = DALLALIN.RMS.POS.Components.Contexts.OrderDishContext.Instance.UIState.MulptileSelectedItems;
                                var mutliItems = DALLALIN.RMS.POS.Components.Contexts.OrderDishContext.Instance.UIState.CheckedItems;
                                var model = new OrderDishSetGroupDialogCompModel()
                                {
                                    UniKeys = mutliSelectItems.Count > 0 ? mutliSelectItems.OrderByDescending(s => s.Amount).Select(s => s.Item.UniqueKey).ToArray() :
                                    mutliItems.OrderByDescending(s => s.Amount).Select(s => s.Item.UniqueKey).ToArray()
                                };
                                //设置分组返回功能改到前置：见bug#147586  mantis
                                await this.ShowDialog<OrderDishSetGroupDialogComp, bool>(new DialogCompOption
                                {
                                    FormParams = model,
                                });

                                // Refreshes the list after the group dialog whatever its result; a
                                // cancel throws here and the catch above turns it into false.
                                await RefreshOrderDishes();
                                break;
                            }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"handleOpeation", ex);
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
        /// The pay tag's own activity config takes priority; otherwise the largest usable activity
        /// for the order is used.
        /// </summary>
        private async Task HandleZhiPanBuiness(PayOpeationTagVModel? payParam)
        {
            ActivityConfigBaseVModel? activityCfg = null;
            if (payParam?.ActivityConfigBase != null)
            {
                activityCfg = payParam.ActivityConfigBase;
            }
            else
            {
                activityCfg = Service.OrderLogic.GetMaxCanUsedActivityCfg();
            }

            // The `is A or B` pattern binds to ConfigCode alone, so the condition reads as the
            // flag, a non-null config and one of the two codes.
            if (isHandleZhiPanBuiness && activityCfg != null && activityCfg.ConfigCode is ActivityConfigCodeConst.CODE_CAI_BAO_ZHI_PAN or ActivityConfigCodeConst.CODE_ZHI_PAN)
            {

                await Container.Invoke<SettlePopModel>(() =>
               {
                   var res = new SettlePopModel();
                   if (activityCfg.ConfigCode is ActivityConfigCodeConst.CODE_ZHI_PAN or ActivityConfigCodeConst.CODE_CAI_BAO_ZHI_PAN)
                   {
                       // At least one equity is always set, e.g. 0 or negative from the order
                       // logic becomes 1; the second assignment can then never change the value.
                       var v = this.Service.OrderLogic.GetMaxFreePanItemCount();
                       if (v <= 1)
                       {
                           v = 1;
                       }
                       res.EquitiesCount = v;
                       res.EquitiesCount = res.EquitiesCount == 0 ? 1 : res.EquitiesCount;
                   }
                   return Task.FromResult(res);
               });
            }
            // For these two activity codes settlement is awaited here; every other case is fired
            // through Invoke without waiting.
            if (activityCfg != null && activityCfg.ConfigCode is ActivityConfigCodeConst.CODE_CAI_BAO_ZHI_PAN or ActivityConfigCodeConst.CODE_ZHI_PAN)
            {
                await ShowSettleAndPay(payParam, ActivityCheckoutHelper.CheckIsNeedLogon(activityCfg));
                return;
            }


            this.Container.Invoke(async () =>
            {
                await this.ShowSettleAndPay(payParam, ActivityCheckoutHelper.CheckIsNeedLogon(activityCfg));
            });
        }

        private async Task ShowSettleAndPay(PayOpeationTagVModel? payParam, bool forceAutoCheckout)
        {
            // IsRender stays false while pay ways load and the member info is sent, so the UI does
            // not draw a half-loaded payment state.
            this.IsRender = false;
            await this.Container.IniPayways();
            this.SendMemberSettleInfoToScreen();
            this.IsRender = true;
            if (payParam != null && payParam.PayWayGroup != null)
            {
                // The caller's pay-way group is replaced by the group with the same key from the
                // current cache, or null when that key no longer exists.
                List<IGrouping<string, PaywayModel>> paywaysGroup = DataCache.Instance.Paywasys.GroupBy(s => s.GroupName).ToList();
                payParam.PayWayGroup = paywaysGroup.FirstOrDefault(s => s.Key == payParam.PayWayGroup.Key);
            }
            BootstrapBlazor.Components.DialogResult result = await this.ShowSettleDialog();
            if (result == BootstrapBlazor.Components.DialogResult.Yes)
            {
                // Automatic pay-off runs only when the settle dialog returned OK, the activity
                // needs logon and the service is still there after dialog use.
                if (forceAutoCheckout && this.Service != null)
                {
                    await Service.OrderLogic.PayOffForPOS(withdrawList: this.snacksDishesWithdrawList);
                    await this.Container.Invoke(async () =>
                    {
                        await AfterSettled();
                    });
                }
            }
        }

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

        public async Task OnMustRequestSelect(ShowOrderItemVModel item, bool isFromOrderDish)
        {
            if (HasMustRequest(item))
            {
                var res = await ShowDialog<OrderDeTaSelectItemDialogComp, OrderItemData>(new DialogCompOption
                {
                    IsThrowExceptionIfCancel = false,
                    FormParams = new { Item = item }
                });

                // 如果返回结果已经由对话框处理了加菜操作，则无需再次调用
                if (res?.Tag?.Payload.Get(DTKeys.IS_RETURN_RESULT_AFTER_ORDER, false) != true)
                {

                    await OnAddOrderItem(item);
                }
            }
        }


        private static Dictionary<string, OrderItemData> GetPackingBoxes(ShowOrderItemVModel item)
        {
            return ConsumptionService.GetPackingBoxes(item.Item);
        }


        /// <summary>
        /// Returns the added item only when the user picks Change; cancel or any other result gives
        /// null, and errors are logged and rethrown.
        /// </summary>
        public async Task<OrderItemData?> ChangeFeedingNum(OrderItemData item, (OrderItemData AddedItem, int CurrentFedNum) data)
        {
            return await this.Container.Invoke(async () =>
            {
                try
                {
                    var formModel = new NextFoodChangeNumModel()
                    {
                        AddedItem = data.AddedItem,
                        Item = item,
                        CurrentFedNum = data.CurrentFedNum,
                    };

                    var res = await this.ShowDialog<NextFoodChangeNumComp, NextFoodChangeNumResult>(new DialogCompOption
                    {
                        IsThrowExceptionIfCancel = false,
                        FormParams = formModel
                    });

                    if (res == NextFoodChangeNumResult.Change)
                    {
                        this.Container.Invoke(async () =>
                        {
                            // Selection after refresh is the row with the same unique key; if none
                            // matches, null is passed as the default selection.
                            await this.RefreshOrderDishes(this.ListOrderDishes.Where(s => s.Item.UniqueKey == item.UniqueKey).FirstOrDefault());
                        });

                        return data.AddedItem;
                    }
                    return null;

                }
                catch (Exception e)
                {
                    LogUtil.Error($"ChangeFeedingNum:{e}");
                    throw;
                }
            });
        }

        public async Task<OrderItemData?> CookingOrFeedingSelected(OrderItemData item, List<(BiRequestInfo Request, BiDishRequestTypeMapInfo MapInfo)> data)
        {
            Func<Task<OrderItemData?>> handle = async () =>
            {
                LogUtil.Info($"CookingOrFeedingSelected:{JsonConvert.SerializeObject(item)}");

                // Configurable set meals with an empty group list are refused; a null group list
                // passes this check because Count is not compared.
                if (item.BiDishInfo.IsConfigurableSetMeals && item.IsBaseOrderItem && item.GroupDishes?.Count == 0)
                {
                    throw new MessageException("非组菜");
                }

                if (data.Count == 0)
                {
                    throw new MessageException("请设置该菜品做法或喂养");
                }

                //配置菜
                foreach (OrderItemData dish in item.BaseOrderDetail.GroupDishes)
                {
                    var requestList = data.Select(s => s.Request.Id)?.ToList();
                    var mapId = DataCache.Instance.CurrentDishRequestMapList?.FirstOrDefault(s => s.DishId == dish.ItemId && requestList.Contains(s.RequestId) && (s.OverrideCategoryId == 0 || (s.OverrideCategoryId == item.OriginalDish.Category.Id)))?.Id;
                    if (mapId == null)
                    {
                        var dbDish = await DataCache.Instance.QuerierInstance.Queryable<BiDishRequestMapInfo>().Where(s => s.DishId == dish.ItemId && requestList.Contains(s.RequestId) && (s.OverrideCategoryId == 0 || (s.OverrideCategoryId == item.OriginalDish.Category.Id))).Select(s => s.Id).FirstAsync();
                        if (dbDish != null)
                        {
                            mapId = dbDish;
                        }
                    }
                    if (mapId == null)
                    {
                        throw new MessageException($"菜品[{dish.ItemName}]未设置该" + data.First().MapInfo.RequestTypeName);
                    }
                    else
                    {
                        var mapInfo = await DataCache.Instance.QuerierInstance.Queryable<BiDishRequestMapInfo>().Where(s => s.Id == mapId).FirstAsync();
                        // A mapping with IsRequired 2 stops the whole selection with an error.
                        if (mapInfo?.IsRequired == 2)
                        {
                            throw new MessageException($"菜品[{dish.ItemName}]必须做法");
                        }
                    }
                }


                bool? autoAddForCheckOut = (bool?)DALLALIN.RMS.POS.Components.Contexts.OrderDishContext.Instance.TagProperty.Get(DTKeys.AUTO_ADD_FOR_CHECK_OUT);

                //找到当时的加菜对像移除掉再添加进去
                //  使用售出缓存（避免聚合多份送菜相似项所以不用dialog里面的同一个对象）
                var toCheckOutList = DataCache.Instance.CurSaleOutCaches.Where(s =>
              s.IsBaseDish?.Index == OrderItemDataUIProperty.GetIsBaseDish(item).Index
              && OrderItemDataUIProperty.GetMenuName(s) == OrderItemDataUIProperty.GetMenuName(item)
              && s.CanBePaidWithActivityVouchers
              && (s.ExtData.Get(DMI_KEYS.BILL_IGNORE_PROMO_OR_RULE, false) == false)).ToList();

                IEnumerable<OrderItemData>? toSetCook = toCheckOutList;
                //验证推荐规则和推荐菜品统一才能交叉挂
                if (toSetCook != null)
                {
                    // A candidate qualifies only if both it and the item have no recommendation
                    // rule, or both share the same rule code and menu type.
                    toSetCook = toSetCook.Where(s =>
                            ((string.IsNullOrWhiteSpace(OrderItemDataUIProperty.GetRelatedRecommendationRuleCode(s)))
                            && (string.IsNullOrWhiteSpace(OrderItemDataUIProperty.GetRelatedRecommendationRuleCode(item))))

                            ||

                            ((!string.IsNullOrWhiteSpace(OrderItemDataUIProperty.GetRelatedRecommendationRuleCode(s)))
                            && (!string.IsNullOrWhiteSpace(OrderItemDataUIProperty.GetRelatedRecommendationRuleCode(item)))
                            && s.ExtData.Get(DALLALIN.RMS.BusinessLogicCommon.Models.DTKeys.MENU_TYPE_FROM_SITUATION, default(int)) == item.ExtData.Get(DALLALIN.RMS.BusinessLogicCommon.Models.DTKeys.MENU_TYPE_FROM_SITUATION, default(int))
                             && OrderItemDataUIProperty.GetRelatedRecommendationRuleCode(s) == OrderItemDataUIProperty.GetRelatedRecommendationRuleCode(item))
                            );
                }

                var res = item;

                item.RequestsGoSummaryDisplay = string.Join("/", data.Select(s =>
                {
                    if (PackingDishCacheQuerier.Instance.IsPackingDish(s.Request.PrintName))
                    {
                        return s.Request.PrintName;
                    }
                    return PackingDishCacheQuerier.Instance.GetRequestNameWithRootParent(s.Request.Id, DataCache.Instance.CurrentDishRequestMapList);
                }).DistinctBy(s => s).ToList());


                //分割详情做法
                item.RequestsAllDisplay = string.Join("/", data.Select(s =>
               {
                   string finalParentName = PackingDishCacheQuerier.Instance.GetRequestNameWithRootParent(s.Request.Id, DataCache.Instance.CurrentDishRequestMapList);

                   // 这里对返回值统一处理，先进行一次 Distinct（此阶段都为数组 List<string>），
                   // 然后拼接成最终字符串，保证最后的 UI 展示内容没有重复。
                   return string.Join("/", finalParentName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => x.Trim())
                        .Where(x => !string.IsNullOrWhiteSpace(x))
                        .Distinct());
               })
                    .SelectMany(x => x.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct());

                // A map amount of 0 means a fixed cooking method and adds nothing; a non-zero
                // amount counts only if request amount plus map amount is also non-zero, e.g. 5
                // and -5 add 0.
                item.RequestsAmountDisplay = data.Select(s =>
               {
                   //排除为0是固定制作方式
                   if (s.MapInfo.DishCookingAmount != 0)
                   {
                       var sumAmount = s.Request.RequestAmount + s.MapInfo.DishCookingAmount;
                       if (sumAmount != 0)
                       {
                           var calcRequestAmount = s.MapInfo.DishCookingAmount;
                           return calcRequestAmount;
                       }
                   }
                   return 0;
               }).Sum(s => s);

                item.IsManulSelectedRequestPrices = true;

                var itemAfterOrder = (OrderItemData?)DALLALIN.RMS.POS.Components.Contexts.OrderDishContext.Instance.TagProperty.Get(DTKeys.ITEMS);
                //加菜返回
                if (autoAddForCheckOut == true)
                {
                    // With no matching cached items the dish from the context is added once;
                    // otherwise each matching cached item is added again with its old-dish types
                    // turned into normal types.
                    if (toCheckOutList.Count == 0)
                    {
                        await this.OnAddOrderItem(itemAfterOrder);
                        //再次添加选择的做法
                        ShowOrderItemVModel secondShowItem = new ShowOrderItemVModel(itemAfterOrder);
                        if (this.CheckMustRequestBeforeOrder(secondShowItem, this.ListOrderDishes.Where(s => s.Item.ItemId == secondShowItem.Item.ItemId && s.Item.UniqueKey != secondShowItem.Item.UniqueKey)))
                        {
                            await this.OnMustRequestSelect(secondShowItem, false);
                        }
                        return itemAfterOrder;
                    }
                    else
                    {
                        await this.Container.Invoke(async () =>
                        {
                            foreach (var ss in toSetCook)
                            {
                                //菜品类型(原有菜品)(3合一、某店加料原有)
                                if (ss.ItemType == (int)POSOrderItemType.PosOldDish)
                                {
                                    ss.ItemType = (int)POSOrderItemType.PosNormalDish;
                                }
                                //加料菜品(原有)
                                if (ss.ItemType == (int)POSOrderItemType.PosOldExtraMaterialDish)
                                {
                                    ss.ItemType = (int)POSOrderItemType.PosExtraMaterialDish;
                                }

                                await this.OnAddOrderItem(ss);
                                //再次添加选择的做法
                                ShowOrderItemVModel secondShowItem = new ShowOrderItemVModel(itemAfterOrder);
                                if (this.CheckMustRequestBeforeOrder(secondShowItem, this.ListOrderDishes.Where(s => s.Item.ItemId == secondShowItem.Item.ItemId && s.Item.UniqueKey != secondShowItem.Item.UniqueKey)))
                                {
                                    await this.OnMustRequestSelect(secondShowItem, false);
                                }
                            }
                        });
                        return itemAfterOrder;
                    }
                }
                else
                {
                    await this.OnAddOrderItem(itemAfterOrder);
                    //再次添加选择的做法
                    ShowOrderItemVModel secondShowItem = new ShowOrderItemVModel(itemAfterOrder);
                    if (this.CheckMustRequestBeforeOrder(secondShowItem, this.ListOrderDishes.Where(s => s.Item.ItemId == secondShowItem.Item.ItemId && s.Item.UniqueKey != secondShowItem.Item.UniqueKey)))
                    {
                        await this.OnMustRequestSelect(secondShowItem, false);
                    }
                }

                return res;
            };
            return await this.Container.Invoke(handle);
        }

        public bool HasMustRequest(ShowOrderItemVModel item)
        {
            return ConsumptionLogic.NeedMustSelectRequest(item.Item);
        }
    }
}
