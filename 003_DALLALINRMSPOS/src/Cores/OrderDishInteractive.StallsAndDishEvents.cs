using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entity;
using DALLALIN.RMS.Models.ViewModels.Activitie;
using SqlSugar;
using System.Collections;
using System.Drawing.Printing;
using System.Security.Cryptography;
using static LogPower;
using OrderLogic = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderLogic;
using PrintReceiptParams = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.PrintReceiptParams;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 点餐页面交互
    /// </summary>
    /// <param name="configuration">实例化参数</param>
    public sealed partial class OrderDishInteractive(IConfiguration configuration) : BaseOrderDishInteractive(configuration), IAsyncDisposable
    {
        /// <summary>
        /// 点菜章节（当使用支付宝口碑下单时，需要过检核验时使用）***弃用***
        /// </summary>
        private string CurrentChapterId { get; set; }

        /// <summary>
        /// 当前餐段时间（和当前菜段一进一退）***弃用***
        /// </summary>
        private string CurrentLocalBeginTime { get; set; }

        /// <summary>
        /// 增加备注
        /// </summary>
        /// <param name="balance">余额</param>
        /// <returns></returns>
        public async Task ChangeConsumptionDepositRemark(BalanceAmountModel balance)
        {
            // Only a deposit attached to the balance is updated; without one the method does
            // nothing. The remark is saved together with the current staff id and name.
            if (balance.ConsumDeposit != null)
            {
                await Service.ConsumptionDepositManage.ChangeDepositRemark(balance.ConsumDeposit.Id, balance.ConsumDeposit.Remark, LocalData.CurrentStaffId, LocalData.CurrentStaffName);
            }
        }

        /// <summary>
        /// 退款到会员
        /// </summary>
        /// <param name="cid">会员卡号或手机号</param>
        /// <returns></returns>
        public async Task<string> RefundToMembership(string cid)
        {
            // GetMemberDeposit is looked up by card number or phone, and a null result is reported
            // as an unknown member.
            var depositListResult = await GetMemberDeposit(cid);
            if (depositListResult != null)
            {
                // CurrentDeposit is overwritten here with the first deposit whose Id is listed in
                // UnExpirdDesorptionIds, or with null when none matches, so page state always
                // reflects this lookup.
                CurrentDeposit = depositListResult.Data.Where(p => depositListResult.UnExpirdDesorptionIds.Contains(p.Id)).FirstOrDefault();
                if (CurrentDeposit != null)
                {
                    // The refund runs through the cash-pay path for the full RemainAmount, flagged
                    // as a member deposit with the member as target; for example, a remaining 80
                    // produces a cash-pay request of 80.
                    var payRes = await PaymentHandler.CashPay(new() { Amount = CurrentDeposit.RemainAmount, IsForMemberDeposit = true, MemberDepositRefundTarget = MemberDepositRefundTarget.Member });
                    // An empty string means success, so callers test for emptiness; any other
                    // result returns the payment message.
                    return payRes.Result == MessageAlertType.成功 ? string.Empty : payRes.Msg;
                }
                else
                {
                    // Reached when the member exists but none of its deposits is in the unexpired
                    // id list.
                    return "没有可退款的押金！";
                }
            }
            else
            {
                return "会员不存在！";
            }
        }

        /// <summary>
        /// 餐台退餐
        /// </summary>
        /// <param name="orber">退餐订单</param>
        /// <returns></returns>
        public async Task FeedBackOrderReference(DataModel.FeedBackOrder orber)
        {
            // In postpaid mode the whole order is refunded, marked as a table change. In every
            // other mode the order is deleted with one feed-back entry built from the transfer
            // data.
            if (Service.OrderLogic.OrderPayBillType == OrderPayBillType.后付费账单管理)
            {
                await Service.FullRefund(new()
                {
                    AuthId = orber.AuthId,
                    AuthName = orber.AuthName,
                    IsForChangeTable = true
                });
            }
            else
            {
                // The remark joins the bill-type name with the transfer-refund text. The dish ids
                // come from DeskChangeOrderDish, so only dishes moved in the table change are
                // listed.
                await Service.DeleteOrder(new()
                {
                    Remark = $"{Service.OrderLogic.OrderPayBillType}-转台退款",
                    DeleteFeedBackOrders =
                    [
                        new()
                        {
                            AuthId = orber.AuthId,
                            AuthName = orber.AuthName,
                            StallTable = orber.StallTable,
                            OrderDishIds = orber.DeskChangeOrderDish.Select(p => p.Id).ToList(),
                            Details = orber.Details
                        }
                    ]
                });
            }
        }

        /// <summary>
        /// Meets IAsyncDisposable with an empty body, so disposing this object runs no clean-up of
        /// its own.
        /// </summary>
        public async ValueTask DisposeAsync()
        {

        }

        /// <summary>
        /// 标记餐台开台
        /// </summary>
        /// <param name="stallDeskId">餐台Id</param>
        /// <returns></returns>
        public async Task<ProcessedResult> FillStallDesk(long stallDeskId)
        {
            // Reads the desk row from the database, so the state check uses the stored state
            // rather than a page copy.
            var stallDesk = await Service.DB.Queryable<tbStallDesk>()
                .Where(p => p.Id == stallDeskId)
                .FirstAsync();
            ProcessedResult processedResult = new();
            // Ready moves to Opend with FirstBeginTime set to now and is saved. Opend is refused
            // with a message. Any other state hands off to BillManage, which in prepaid mode first
            // needs every selected table to be settled.
            if (stallDesk.State == StallDeskState.Ready)
            {
                stallDesk.State = StallDeskState.Opend;
                stallDesk.FirstBeginTime = LocalData.CurrentTime;
                await Service.DB.Updateable(stallDesk).ExecuteCommandAsync();
            }
            else if (stallDesk.State == StallDeskState.Opend)
            {
                // The message is the only thing set here; no database write happens.
                processedResult.Msg = "该餐台已开台，禁止重复开台！";
            }
            else
            {
                if (Service.OrderLogic.OrderPayBillType == OrderPayBillType.预付费账单管理)
                {
                    // Counts selected tables that need payment and are not yet paid. For example,
                    // with two selected tables, one of them IsRequirePay and unpaid, the count is
                    // 1, so the next round is blocked with an error message.
                    if (Service.OrderLogic.SelectStallTables.Count(p => p.IsRequirePay && !p.IsPaid) < 1)
                    {
                        // When BillManage is null nothing is opened and the result carries no
                        // message.
                        if (BillManage != null)
                        {
                            await BillManage.FillStallDesk();
                        }
                    }
                    else
                    {
                        processedResult.Msg = ToastMessageHelper.GetErrorMessage("请先结清餐台后再开启下一轮台位账单！");
                    }
                }
                else
                {
                    if (BillManage != null)
                    {
                        await BillManage.FillStallDesk();
                    }
                }
            }
            return processedResult;
        }

        /// <summary>
        /// 上一轮台次
        /// </summary>
        /// <returns>结果说明</returns>
        public async Task<ProcessedResult> PreviousStallDesk()
        {
            // Only the first pass, which handles the target round itself, rebuilds the order;
            // lower rounds are simply added back.
            var isFirst = true;
            ProcessedResult processedResult = new() { IsOk = true };
            // Steps back one round but never below 1: 3 becomes 2, while 1 and 0 both become 1.
            CurrentDeskRoundNo = CurrentDeskRoundNo <= 1 ? 1 : CurrentDeskRoundNo - 1;
            // Walks from the new current round down to round 1.
            for (var i = CurrentDeskRoundNo; i > 0; i--)
            {
                // Picks the non-deleted rows of round i that keep at least one non-deleted desk
                // and whose desks, matched as (StallId, Name) pairs, appear in no non-deleted row
                // of another round. For example, a desk (5, "A1") used in both round 1 and round 2
                // excludes both rows. Copy yields a separate list.
                var currentOrderList = Service.OrderLogic.OrderStallTables.Where(p => p.RoundNo == i
                && p.State != OrderState.Deleted && p.StallDesks != null
                && p.StallDesks.Count != 0 && p.StallDesks.Any(p => p.State != StallDeskState.Deleted)
                && !Service.OrderLogic.OrderStallTables.Any(s => s.StallDesks.Select(p => new KeyValuePair<long, string>(p.StallId, p.Name)).Intersect(p.StallDesks.Select(p => new KeyValuePair<long, string>(p.StallId, p.Name))).Any()
                && s.RoundNo != p.RoundNo && s.State != OrderState.Deleted)).ToList().Copy<List<tbOrderStallTable>>();
                // First pass: the selected rows leave OrderStallTables, are staged for removal
                // together with the current OrderItem, and a new order item built from them is
                // opened as round CurrentDeskRoundNo.
                if (isFirst)
                {
                    var ids = currentOrderList.Select(p => p.Id);
                    var list = Service.OrderLogic.OrderStallTables.Where(p => !ids.Contains(p.Id));
                    // InitRef is given only the rows whose ids are outside this round's selection.
                    Service.OrderLogic.OrderStallTables.InitRef(list);
                    Service.OrderLogic.WillRemoveOrderStallTables.AddRange(currentOrderList);
                    // OrderItem is queued before CreateOrderItem and RoundOpenOrder run, so the
                    // item staged is the one current at this point.
                    Service.OrderLogic.WillRemoveOrders.Add(Service.OrderLogic.OrderItem);
                    var instance = await Service.OrderLogic.CreateOrderItem(currentOrderList, null, RoomReservId);
                    processedResult = await Service.OrderLogic.RoundOpenOrder(instance, CurrentDeskRoundNo);
                    isFirst = false;
                    continue;
                }
                // Rounds below the target have their selected rows added again to OrderStallTables
                // rather than reopened.
                Service.OrderLogic.OrderStallTables.Add(currentOrderList);
            }
            // After the clamp CurrentDeskRoundNo is at least 1, so the loop always runs once and
            // the result is the one RoundOpenOrder returned.
            return processedResult;
        }

        /// <summary>
        /// 下一轮台次
        /// </summary>
        /// <returns>结果说明</returns>
        public async Task<ProcessedResult> NextStall()
        {
            ProcessedResult processedResult = new() { IsOk = true };
            // The target round is one past the highest; with MaxRoundNo 2 the rows of round 3 are
            // selected.
            var roundNo = MaxRoundNo + 1;
            // Same selection rule as PreviousStallDesk: non-deleted rows with a live desk whose
            // (StallId, Name) desks are not shared with any non-deleted row of another round.
            var currentOrderList = Service.OrderLogic.OrderStallTables.Where(p => p.RoundNo == roundNo
                && p.State != OrderState.Deleted && p.StallDesks != null
                && p.StallDesks.Count != 0 && p.StallDesks.Any(p => p.State != StallDeskState.Deleted)
                && !Service.OrderLogic.OrderStallTables.Any(s => s.StallDesks.Select(p => new KeyValuePair<long, string>(p.StallId, p.Name)).Intersect(p.StallDesks.Select(p => new KeyValuePair<long, string>(p.StallId, p.Name))).Any()
                && s.RoundNo != p.RoundNo && s.State != OrderState.Deleted)).ToList().Copy<List<tbOrderStallTable>>();

            // Ids of every row outside the selection; they go to RoundOpenOrder, and
            // OrderStallTables itself is not rebuilt here, unlike PreviousStallDesk.
            var ids = Service.OrderLogic.OrderStallTables.Where(p => !currentOrderList.Select(p => p.Id).Contains(p.Id)).Select(p => p.Id).ToList();
            Service.OrderLogic.WillRemoveOrderStallTables.AddRange(currentOrderList);
            Service.OrderLogic.WillRemoveOrders.Add(Service.OrderLogic.OrderItem);
            var instance = await Service.OrderLogic.CreateOrderItem(currentOrderList, null, RoomReservId);
            // The new order item is opened as the next round, with the other rows' ids spread into
            // an array.
            processedResult = await Service.OrderLogic.RoundOpenOrder(instance, roundNo, [.. ids]);
            return processedResult;
        }

        /// <summary>
        /// 切换账单处理模式
        /// </summary>
        /// <param name="orderPayBillType">账单模式</param>
        /// <returns></returns>
        public async Task<ProcessedResult> ChangeOrderPayBillType(OrderPayBillType orderPayBillType)
        {
            // Starts as success, so asking for the mode already in use returns an OK result with
            // no change.
            ProcessedResult result = new()
            {
                IsOk = true
            };
            if (Service.OrderLogic.OrderPayBillType != orderPayBillType)
            {
                if (orderPayBillType == OrderPayBillType.后付费账单管理)
                {
                    // Switching to postpaid keeps IsOk true whatever the call returns; anything
                    // the call reports comes back through result.
                    await Service.OutChangePrePaidMode(true, result);
                }
                else if (orderPayBillType == OrderPayBillType.预付费账单管理)
                {
                    // Prepaid is only allowed when nothing is left to pay; with 12.5 outstanding
                    // the method returns early with the error message set.
                    if (Service.OrderLogic.TotalLeftPayAmount > 0)
                    {
                        result.Msg = ToastMessageHelper.GetErrorMessage($"每轮台结清后才能变更为预付模式，目前退餐可能导致退款餐台未更新！");
                        return result;
                    }
                    // Here IsOk comes from the mode change itself, so a refused switch shows up as
                    // false.
                    result.IsOk = await Service.OutChangePrePaidMode(false, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Printer event handler that passes the prepared text lines straight to PrintPageDish.
        /// </summary>
        private void Print_PrintDishReceiptEvent(object sender, IList<IList<string>> printTexts)
        {
            PrintPageDish(printTexts);
        }

        #region 订单项目事件相关（退菜、加菜、购点、外出就餐）

        /// <summary>
        /// 加菜（注：点菜数量和赠送数量，该值不为0）
        /// </summary>
        /// <param name="plusOrderDish">订单项目请求模型</param>
        /// <param name="orderId">订单id</param>
        /// <returns>订单项目执行结果</returns>
        public async Task<ProcessedResult> PlusOrderDish(EditOrderDishRequestModel plusOrderDish, long orderId)
        {
            // The single request dish is wrapped in the Dishes list, and its ordered and gift
            // quantities are forwarded to the service with the order id.
            return await Service.PlusOrderDish(new Business.Services.OrderService.OrderDishParams()
            {
                AuthId = plusOrderDish.AuthId,
                AuthName = plusOrderDish.AuthName,
                Dishes = [plusOrderDish.OrderDish],
                GiveQuantity = plusOrderDish.GiveQuantity,
                Quantity = plusOrderDish.Quantity
            }, orderId);
        }

        /// <summary>
        /// 退菜
        /// </summary>
        /// <param name="orderDish">订单项目请求模型</param>
        /// <param name="orderId">订单项目</param>
        /// <param name="isIgnoreCheck">是否忽略检查</param>
        /// <returns></returns>
        public async Task<MinusDishResult> MinusOrderDish(EditOrderDishRequestModel orderDish, long orderId, bool isIgnoreCheck)
        {
            // Stays null both when a pre-submitted order has neither flag set and on the delete
            // path, so callers must handle a null result.
            MinusDishResult minusDishResult = null;
            //仅限进行了预点才进入操作，未预点直接页面销毁。
            if (Service.OrderLogic.OrderItem.IsPreSubmit)
            {
                //在启用管控时，当转台有退菜。需要在此判断直接不进入管控编辑操作。直接执行退菜，不然会死循环
                if (SecurityPassword.ConfirmTransferOutRetreatDishes || isIgnoreCheck)
                {
                    minusDishResult = await Service.MinusDish(new Business.Services.OrderService.OrderDishParams()
                    {
                        AuthId = orderDish.AuthId,
                        AuthName = orderDish.AuthName,
                        Dishes = [orderDish.OrderDish],
                        GiveQuantity = orderDish.GiveQuantity,
                        Quantity = orderDish.Quantity
                    }, orderId);
                }
            }
            else
            {
                // Without pre-submission the dish is deleted outright rather than returned, and no
                // order id is passed.
                await Service.DeleteOrderDish(new()
                {
                    AuthId = orderDish.AuthId,
                    AuthName = orderDish.AuthName,
                    Dishes = [orderDish.OrderDish],
                    GiveQuantity = orderDish.GiveQuantity,
                    Quantity = orderDish.Quantity
                });
            }
            return minusDishResult;
        }

        /// <summary>
        /// 退有效点菜
        /// </summary>
        /// <param name="orderDish">订单项目请求模型</param>
        /// <param name="orderId">订单项目</param>
        /// <param name="weigher">计重称</param>
        /// <returns>退餐结果</returns>
        public async Task<MinusDishResult> RetreatValidOrderDishEvent(EditOrderDishRequestModel orderDish, long orderId, Weigher weigher)
        {
            // Returns an already-valid ordered dish through the service, using the same
            // single-dish parameter shape as the other dish events.
            MinusDishResult minusDishResult = await Service.RetreatValidOrderDish(new Business.Services.OrderService.OrderDishParams()
            {
                AuthId = orderDish.AuthId,
                AuthName = orderDish.AuthName,
                Dishes = [orderDish.OrderDish],
                GiveQuantity = orderDish.GiveQuantity,
                Quantity = orderDish.Quantity
            }, orderId);
            return minusDishResult;
        }

        /// <summary>
        /// 购点
        /// </summary>
        /// <param name="orderDish">订单项目请求模型</param>
        /// <param name="orderId">订单项目</param>
        /// <returns>订单项目执行结果</returns>
        public async Task<ProcessedResult> PlusPointOrderDish(EditOrderDishRequestModel orderDish, long orderId)
        {
            // Point purchase goes to PlusPointDish with the same single-dish parameters as an
            // ordinary add.
            return await Service.PlusPointDish(new Business.Services.OrderService.OrderDishParams()
            {
                AuthId = orderDish.AuthId,
                AuthName = orderDish.AuthName,
                Dishes = [orderDish.OrderDish],
                GiveQuantity = orderDish.GiveQuantity,
                Quantity = orderDish.Quantity
            }, orderId);
        }

        /// <summary>
        /// 全菜退
        /// </summary>
        /// <param name="refundInfo">退款请求参数</param>
        /// <returns></returns>
        public async Task FullRefundEvent(RefundRequestModel refundInfo)
        {
            // The authorising staff comes from LocalData rather than from the request; only
            // Weigher and Details are taken from refundInfo.
            await Service.FullRefund(new()
            {
                Weigher = refundInfo.Weigher,
                AuthName = LocalData.AuthStaffName,
                AuthId = LocalData.AuthStaffId,
                Details = refundInfo.Details
            });
        }

        /// <summary>
        /// 状态是已撤销的退菜
        /// </summary>
        /// <param name="orderDish">订单项目请求模型</param>
        /// <param name="orderId">订单项目</param>
        /// <returns></returns>
        public async Task<RefundOrderDishModel> IsRefundOrderDish(EditOrderDishRequestModel orderDish, long orderId)
        {
            // Asks the service for the refund record of this single dish in the given order and
            // returns it unchanged.
            return await Service.GetIsRefundedDish(new Business.Services.OrderService.OrderDishParams()
            {
                AuthId = orderDish.AuthId,
                AuthName = orderDish.AuthName,
                Dishes = [orderDish.OrderDish],
                GiveQuantity = orderDish.GiveQuantity,
                Quantity = orderDish.Quantity
            }, orderId);
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteOrder()
        {
            // IsDeleted is set only on success; a failure shows an error dialog, and the flag is
            // left as it was.
            var result = await Service.DeleteOrder();
            if (result.IsOk)
            {
                IsDeleted = true;
            }
            else
            {
                await DialogService.Error("订单删除失败！");
            }
            return result.IsOk;
        }

        /// <summary>
        /// 线上退菜
        /// </summary>
        /// <param name="details">退单说明</param>
        /// <returns></returns>
        public async Task<bool> OrderFullRefund(string details)
        {
            ProcessedResult result;
            // Details is always the fixed online-return text, and IsForOnLineOrder routes the
            // refund through the online-order handling.
            result = await Service.FullRefund(new Business.Services.OrderService.FullRefundParams()
            {
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                Details = "线上退菜",
                IsForOnLineOrder = true
            });
            // A failed refund shows the service message in a dialog before false is returned.
            if (!result.IsOk)
            {
                await DialogService.Error(result.Msg, "提示");
            }
            return result.IsOk;
        }

        /// <summary>
        /// Print event handler that forwards the event arguments to PrintDish.
        /// </summary>
        private void OrderDishInteractive_PrintDishEvent(object sender, PrintDishEventArgs eventArgs)
        {
            PrintDish(eventArgs);
        }



        private void OrderDishInteractive_PlusOrderDishEvent(object sender, OrderDishEventArgs eventArgs)
        {
            // A dish whose FeeId is in FeilIds is not added: the user is asked to pause timing by
            // hand, the dish list is refreshed on a pool thread, and the handler returns at once.
            if (FeilIds.Contains(eventArgs.OrderDish.OrderDish.FeeId))
            {
                Task.Run(async () =>
                {
                    await DialogService.ConfirmAwait("加菜类型存在计时要项，请手动操作暂停计时", "提示");
                    await RefreshOrderDishes();
                });
                return;
            }

            // Every other dish goes through the confirmation and add flow in PlusDish.
            PlusDish(eventArgs);
        }

        /// <summary>
        /// 加菜
        /// </summary>
        /// <param name="eventArgs"></param>
        private void PlusDish(OrderDishEventArgs eventArgs)
        {
            // The whole flow runs on a pool thread, and the caller returns at once.
            _ = Task.Run(async () =>
            {
                // Stays false unless one of the service add calls reports IsOk, and only then does
                // the print and notify block at the end run.
                var isSuccess = false;
                // Cancelling the confirmation ends the flow with nothing added.
                var ok = await ToastService.Confirm("加菜", "确认加菜吗？");
                if (ok)
                {
                    //获取当前菜品加菜数量
                    decimal quantity = 0;
                    //获取当前菜品赠送数量
                    var giveQuantity = 0;
                    //获取当前菜品个性化做法
                    var makeMethods = string.Empty;
                    //获取加菜成功的菜品备注信息   
                    var remark = string.Empty;
                    var orderDishDto = eventArgs.OrderDish.OrderDish;
                    //根据加菜菜品是否临时加菜来判断 true 不是 false 是
                    var isTemp = string.IsNullOrEmpty(orderDishDto.TempDishName);
                    // Task t is awaited before the temp-dish block and the success handling below
                    // read quantity or isSuccess.
                    Task t = Task.Run(async () =>
                    {
                        //如果不是临时加菜
                        if (isTemp)
                        {
                            bool isPlus = false;
                            // Only TimeBased dishes take their quantity from the scale reading;
                            // all others are added with quantity 1.
                            if (eventArgs.OrderDish.OrderDish.ChargeType == ComboChargeType.TimeBased)
                            {
                                #region 菜品称重

                                // The scale log named in configuration is read once here, before
                                // the retry loop.
                                var convertWeightLog = ConvertWeightLog(AppConfig.WeightLogDriName);
                                DateTime currentTime = LocalData.CurrentTime;
                                // 按配置的间隔检查时间，最多检查配置的次数
                                for (int i = 0; i < AppConfig.PlusDishCheckMaxCount; i++)
                                {
                                    // Each try refreshes only the network time and stops once the
                                    // cached scale reading is at most 5 minutes old. For example,
                                    // a reading cached at 10:00 against a network time of 10:04 is
                                    // 4 minutes old and ends the loop. With no log, every
                                    // configured try is spent, with the configured delay between
                                    // them.
                                    currentTime = NtpTimeHelper.GetNetWorkTime();
                                    if (convertWeightLog != null && convertWeightLog.CachedDateTime.HasValue && (currentTime - convertWeightLog.CachedDateTime).Value.TotalMinutes <= 5)
                                        break;
                                    await Task.Delay(AppConfig.PlusDishCheckInterval);
                                }

                                // The freshness test is repeated after the loop. A missing or
                                // stale reading shows the "scale updating" alert and leaves
                                // quantity at 0, which leads to the low-quantity warning below.
                                if (convertWeightLog != null && convertWeightLog.CachedDateTime.HasValue && (currentTime - convertWeightLog.CachedDateTime).Value.TotalMinutes <= 5)
                                {
                                    await DialogService.Alert($"当前计重称 精度：{convertWeightLog.Info.JPrecisionValue} 数量：{convertWeightLog.Info.Weight}", $"编码：{orderDishDto.DishNo} 名称：{orderDishDto.DishName}");
                                    // Fetches the estimated dish for the combo, keeping only the
                                    // combo details charged by weight or by time.
                                    var orderDish = await Service.GetEstimadeDish(orderDishDto.ComboPublicId, deskChangeList => deskChangeList.ComboDetails.Where(p => p.ChargeType == ComboChargeType.Weigh || p.ChargeType == ComboChargeType.TimeBased).ToList());
                                    //称重菜品数量 = 当前称重数量 / 称重菜品称重系数
                                    var cnt = ((decimal)convertWeightLog.Info.Weight / 1000) / orderDish.ConvertQuantity;
                                    // The scale value is divided by 1000 and then by the dish's
                                    // ConvertQuantity; for example, 1500 gives 1.5, and with
                                    // ConvertQuantity 0.5 that is 3 portions. isPlus is set before
                                    // the dialog opens, so it is true even if the user enters
                                    // nothing.
                                    isPlus = true;
                                    // The title shows portions already taken, the measured
                                    // portions and their difference, rounded to
                                    // DecimalPlaceDigitNumber. The same difference is the Plus
                                    // component's MaxCount; for example, 2 taken and 3 measured
                                    // gives a limit of 1.
                                    var result = await DialogService.Show(new DialogOption()
                                    {
                                        Title = $"已领取 {orderDish.Quantity} 份 实际加菜 {Math.Round(cnt, orderDish.DecimalPlaceDigitNumber)} 份（差值 {Math.Round(cnt - orderDish.Quantity, orderDish.DecimalPlaceDigitNumber)}）",
                                        ShowCloseButton = true,
                                        BodyTemplate = BootstrapDynamicComponent.CreateComponent<Plus>(new Dictionary<string, object?>
                                        {
                                            [nameof(Plus.FloorTypeOfDecimalPlace)] = orderDish.FloorTypeOfDecimalPlace,
                                            [nameof(Plus.IsPopover)] = false,
                                            [nameof(Plus.MaxCount)] = Math.Round(cnt - orderDish.Quantity, orderDish.DecimalPlaceDigitNumber),
                                        }).Render(),
                                        ShowFooter = true,
                                        Buttons = [DialogButton.CancelButton, DialogButton.OKButton],
                                        BackdropValue = BootstrapDialogBackdrop.True,
                                        OnClosing = async context =>
                                        {
                                            //如果用户点击了取消按钮,点保存按钮也会调用OnSave方法
                                            if (context.CloseReason == DialogCloseReason.CloseButton)
                                            {
                                                // Closing with the close button triggers the
                                                // component's OnSave, and the tuple it leaves in
                                                // ReturnValue is read afterwards.
                                                await context.InvokeMethodAsync("OnSave").ContinueWith(t =>
                                                {
                                                    // Only a (decimal, DecimalDigitType) tuple is
                                                    // accepted; anything else falls through to the error
                                                    // toast.
                                                    if (context.ReturnValue is (decimal plusQuantity, DecimalDigitType cmb))
                                                    {
                                                        // A negative amount leaves quantity unchanged and
                                                        // shows the "must be at least 0" toast.
                                                        if (plusQuantity >= 0)
                                                        {
                                                            //向上取整
                                                            if ((int)cmb == 0)
                                                            {
                                                                // 1 0.5 (0, 1)
                                                                if ((plusQuantity - (int)plusQuantity != 0) && plusQuantity > 1)
                                                                {
                                                                    // Round-up mode rounds up only fractional amounts
                                                                    // above 1: 2.3 becomes 3, 1.0 stays 1, and 0.5 is
                                                                    // truncated to 0 by the int cast.
                                                                    quantity = (int)Math.Ceiling(plusQuantity);
                                                                }
                                                                else
                                                                {
                                                                    quantity = (int)plusQuantity;
                                                                }
                                                            }
                                                            //向下取整
                                                            else if ((int)cmb == 1)
                                                            {
                                                                // 1 0.5 (0, 1)
                                                                if ((plusQuantity - (int)plusQuantity != 0) && plusQuantity > 1)
                                                                {
                                                                    // Round-down mode: 2.7 becomes 2, and 0.7 is
                                                                    // truncated to 0, since amounts of 1 or less take
                                                                    // the int cast.
                                                                    quantity = (int)Math.Floor(plusQuantity);
                                                                }
                                                                else
                                                                {
                                                                    quantity = (int)plusQuantity;
                                                                }
                                                            }
                                                            //精确小数
                                                            else if ((int)cmb == 2)
                                                            {
                                                                // Exact mode keeps the decimal as entered, so 2.35
                                                                // stays 2.35.
                                                                quantity = plusQuantity;
                                                            }
                                                            // The chosen rounding mode is also kept in
                                                            // decimalDigitType once the amount has been
                                                            // accepted.
                                                            decimalDigitType = (DecimalDigitType)((int)cmb);
                                                            return Task.FromResult(true);
                                                        }
                                                    }
                                                    ToastService.Error("加菜错误", "加菜只能大于等于0");
                                                    return Task.FromResult(false);
                                                });
                                            }
                                            // Always returns true, so the dialog closes whether or
                                            // not the entered amount was accepted.
                                            return true;
                                        },
                                    });
                                }
                                else
                                {
                                    // No quantity is set on this path, so quantity stays 0.
                                    await DialogService.Alert($"当前计重称正在更新数据", $"编码：{orderDishDto.DishNo} 名称：{orderDishDto.DishName}");
                                }
                                #endregion
                            }
                            else
                            {
                                // Dishes that are not TimeBased skip the scale entirely and get a
                                // quantity of 1.
                                await ToastService.Success("加菜", "非计重菜，直接加菜！");
                                quantity = 1;
                            }
                            // Reached with 0 when the scale was stale or the entered amount
                            // truncated to 0, which produces the warning below.
                            if (quantity > 0)
                            {
                                var result = new PlusDishResult();
                                if (eventArgs.OrderDish.OrderDish.ChargeType == ComboChargeType.TimeBased)
                                {
                                    isTemp = false;
                                    // Without a usable scale reading no add is sent, and an error
                                    // toast compares portions taken with the quantity.
                                    if (isPlus)
                                    {
                                        result = await Service.PlusDish(new Business.Services.OrderService.OrderDishParams()
                                        {
                                            AuthId = eventArgs.AuthId,
                                            AuthName = eventArgs.AuthName,
                                            Dishes = [eventArgs.OrderDish],
                                            GiveQuantity = giveQuantity,
                                            Quantity = quantity,
                                            TimeBasedChargeInfo = eventArgs.UpdateTimeBasedChargeInfo
                                        });
                                        isSuccess = result.IsOk;
                                        // Leaves only the inner task; the outer flow continues
                                        // after awaiting it and, if isSuccess is set, runs the
                                        // success block.
                                        return;
                                    }
                                    else
                                    {
                                        await ToastService.Error("加菜失败", $"已领取{orderDishDto.Quantity}份 实际加菜{quantity}份");
                                    }
                                }
                                else
                                {
                                    // Non-TimeBased dishes are added directly, with a success or
                                    // error toast depending on the result.
                                    result = await Service.PlusDish(new Business.Services.OrderService.OrderDishParams()
                                    {
                                        AuthId = eventArgs.AuthId,
                                        AuthName = eventArgs.AuthName,
                                        Dishes = [eventArgs.OrderDish],
                                        GiveQuantity = giveQuantity,
                                        Quantity = quantity,
                                        TimeBasedChargeInfo = eventArgs.UpdateTimeBasedChargeInfo
                                    });
                                    var addedQuantity = quantity;
                                    isSuccess = result.IsOk;
                                    if (isSuccess)
                                    {
                                        await ToastService.Success("加菜", $"加菜成功，数量：{addedQuantity}");
                                    }
                                    else
                                    {
                                        await ToastService.Error("加菜失败", $"加菜失败，数量：{result.Msg}");
                                    }
                                }
                            }
                            else
                            {
                                await ToastService.Warning("加菜", $"加菜数量不足，数量：{quantity}");
                            }
                        }
                    });
                    // Awaited so that quantity and isSuccess are final before the temp-dish branch
                    // and the success block read them.
                    await t;
                    var plusDishModel = new PlsuOrderDishSuccessModel();
                    // 获取当前订单id
                    var orderId = eventArgs.OrderId;
                    // Temp dishes, those with a TempDishName, were skipped by the inner task and
                    // are handled only here.
                    if (!string.IsNullOrEmpty(orderDishDto.TempDishName))
                    {
                        makeMethods = orderDishDto.MakeMethods;
                        // For a temp dish the gift quantity, make methods and remark all come from
                        // the dish itself.
                        giveQuantity = orderDishDto.GiveQuantity;
                        // The decimal quantity is taken as it is, so a fractional quantity such
                        // as 1.5 is kept.
                        quantity = orderDishDto.Quantity;
                        remark = orderDishDto.Remark;
                        // The temp dish is copied to a submitted dish, which supplies the prices,
                        // quantity and weight for the fee below.
                        var printDish = orderDishDto.Copy<SubmitedOrderDish>();
                        // The fee's original and new values are identical with Discount 1, so no
                        // price change is applied to the temp dish.
                        var orderDishVM = new Business.Services.OrderService.OrderDishVM();
                        //临时菜品无折扣
                        orderDishVM.SrcAmountDetail = new Business.Services.OrderService.FlatFee
                        {
                            Discount = 1,
                            OriginNewPrice = printDish.OriginNewPrice,
                            OriginNewQuantity = printDish.Quantity,
                            OriginNewWeight = printDish.Weight,
                            NewPrice = printDish.OriginNewPrice,
                            NewQuantity = printDish.Quantity,
                            NewWeight = printDish.Weight,
                        };
                        var orderItem = Service.OrderLogic.OrderItem;
                        // The current order item is copied into the view model alongside the print
                        // copy of the dish.
                        orderDishVM.Order = orderItem.Copy<OrderModel>();
                        orderDishVM.PrintOrderDish = printDish.Copy<PrintOrderDish>();
                        // The temp dish is sent with the order id, and its request list holds a
                        // CopyRef of the view model.
                        var result = await Service.PlusTempDish(new Business.Services.OrderService.OrderDishParams()
                        {
                            AuthId = eventArgs.AuthId,
                            AuthName = eventArgs.AuthName,
                            Dishes = [orderDishVM.CopyRef<Business.Services.OrderService.OrderDishVM>()],
                            GiveQuantity = giveQuantity,
                            Quantity = quantity,
                            TimeBasedChargeInfo = eventArgs.UpdateTimeBasedChargeInfo
                        }, orderId);
                        // Both counters are kept until the success block below has copied them
                        // into submitted dishes and the success model.
                        await ContainerStateHasChanged();
                        // The success toast always reports a quantity of 1, whatever quantity was
                        // sent.
                        isSuccess = result.IsOk;
                        if (isSuccess)
                        {
                            await ToastService.Success("加菜", $"加菜成功，数量：1");
                        }
                        else
                        {
                            await ToastService.Error("加菜失败", $"加菜失败，数量：{result.Msg}");
                        }
                    }
                    // Non-temp dishes reach this block with empty make methods and remark and a
                    // gift quantity of 0.
                    if (isSuccess)
                    {
                        plusDishModel.MakeMethods = makeMethods;
                        plusDishModel.Remark = remark;
                        // The order is re-read by id so that printing and the submitted list use
                        // the order after the add.
                        var orderService = Service.OrderLogic.GetOrder(orderId);
                        // When printing is enabled the first dish is printed; a first detail still
                        // in the Ordered state prints as Wait, and any other state prints as it
                        // is.
                        if (!Print.IsAllDishMakeNoPrint)
                        {
                            //菜品打印
                            OrderDishState printState = orderService.Detail.FirstOrDefault().State == OrderDishState.Ordered ? OrderDishState.Wait : orderService.Detail.First().State;
                            await Print.PrintDish(new() { Order = orderService, Hospital = Service.OrderLogic.Hospital, PrintOrderDishs = [orderService.Dishes.FirstOrDefault()], DishState = printState, CancelException = false });
                        }
                        // A first dish with remaining time above zero switches on the countdown
                        // and starts its alarm on a pool thread.
                        if (FormatHelper.GetStringTimeToSeconds(orderService.Dishes.First().RemainTime) > 0)
                        {
                            IsTimeCountDown = true;
                            //开启闹钟提醒
                            await Task.Run(() => StartClockRemind(orderService.Dishes.First().Copy<OrderDish>()));
                        }
                        // Every dish of the order is copied; only those whose FeeId equals FeilId
                        // are overwritten with this add's values, now as the order time and the
                        // authorised staff.
                        List<SubmitedOrderDish> submitedOrderDishes = [];
                        foreach (var dish in orderService.Dishes)
                        {
                            var submitedOrderDish = dish.Copy<SubmitedOrderDish>();
                            if (submitedOrderDish.FeeId == FeilId)
                            {
                                submitedOrderDish.MakeMethods = makeMethods;
                                submitedOrderDish.Remark = remark;
                                submitedOrderDish.State = OrderDishState.Ordered;
                                submitedOrderDish.AuthId = LocalData.AuthStaffId;
                                submitedOrderDish.AuthName = LocalData.AuthStaffName;
                                submitedOrderDish.GiveQuantity = giveQuantity;
                                submitedOrderDish.Quantity = quantity;
                                submitedOrderDish.OrderTime = LocalData.CurrentTime;
                                submitedOrderDish.OrderLocalTime = LocalData.CurrentTime;
                            }
                            submitedOrderDishes.Add(submitedOrderDish);
                        }
                        plusDishModel.Quantity = quantity;
                        plusDishModel.PlusOrderDishTime = LocalData.CurrentTime;
                        plusDishModel.MachineName = LocalData.Local.HostName;
                        plusDishModel.SubmitedOrderDishes = submitedOrderDishes;
                        // The success model, with quantity, time, host name and submitted dishes,
                        // is passed to IPandPrintManage with the hospital.
                        await IPandPrintManage(Service.OrderLogic.Hospital, plusDishModel);
                        // The counters are reset only after they have been copied into the model
                        // and the submitted dishes.
                        giveQuantity = 0;
                        quantity = 0;
                    }
                }
            });
        }


        /// <summary>
        /// Invoked by the "number+quantity" input handler to raise an add for the current dish.
        /// </summary>
        private EventCallback<OrderDishEventArgs> plusOrderDishEvent = default!;

        private void OrderDishInteractive_QueryOrderDishEvent(object sender, OrderDishEventArgs eventArgs)
        {
            // The popup opens on a pool thread; its callback copies the dish's gift and ordered
            // quantities into the page fields, using 0 when the dish is missing.
            Task.Run(async () =>
            {
                DataQuerySets dataQuerySets = new(viewModel =>
                {
                    GiveQuantity = eventArgs.OrderDish?.OrderDish?.GiveQuantity ?? 0;
                    Quantity = eventArgs.OrderDish?.OrderDish?.Quantity ?? 0;
                });
                // Only the listed query actions are offered: set quantity, entered number, half,
                // free dish and separate out.
                await OpenDishPopupDataQueryService(eventArgs.OrderDish?.OrderDish, [nameof(DataQuery.SetDishQuantity), nameof(DataQuery.EnteredNum), nameof(DataQuery.HalfNum), nameof(DataQuery.FreeDish), nameof(DataQuery.SeparateOut)], dataQuerySets);
            });
        }

        private void OrderDishInteractive_InputValueEndWithAddEvent(object sender, OrderDishEventArgs eventArgs)
        {
            // Same timed-fee guard as the add handler: such dishes are never added from typed
            // input.
            if (FeilIds.Contains(eventArgs.OrderDish.OrderDish.FeeId))
            {
                Task.Run(async () =>
                {
                    await DialogService.ConfirmAwait("加菜类型存在计时要项，请手动操作暂停计时", "提示");
                    await RefreshOrderDishes();
                });
                return;
            }
            Task.Run(async () =>
            {
                // Handles typed input such as "12+3". A lone "+" and input without a plus sign do
                // nothing.
                if (eventArgs.InputValue.ToString().Contains('+') && eventArgs.InputValue != "+")
                {
                    // "12+3" splits into "12" and "3"; the last part is the quantity to add.
                    var line = eventArgs.InputValue.Split('+');
                    var quantity = line.Last();
                    // The quantity must be a whole number of at least 1; "12+0" and "12+x" show
                    // the error below.
                    if (int.TryParse(quantity, out int plusNumber) && plusNumber >= 1)
                    {
                        // Exactly two parts are required, so "1+2+3" is rejected.
                        if (line.Length == 2)
                        {
                            // A numeric dish number needs no lookup and is kept as parsed.
                            if (int.TryParse(line.First(), out int dishNumber) && dishNumber >= 1)
                            {

                            }
                            else
                            {
                                // A non-numeric dish number is matched against DishNumber across
                                // all tables, and dishNumber takes that dish's Quantity. The break
                                // leaves only the inner loop, so later tables are still searched.
                                foreach (var item in OrderStallTables)
                                {
                                    foreach (var dish in item.OrderDishes)
                                    {
                                        if (dish.DishNumber == line.First())
                                        {
                                            dishNumber = dish.Quantity;
                                            break;
                                        }
                                    }
                                }
                                // Zero means no match, so an error is shown and nothing is added.
                                if (dishNumber == 0)
                                {
                                    await DialogService.Error($"未匹配到菜品编号{line.First()}", "错误", a => a.IsAwait = true);
                                    return;
                                }
                            }
                            // The dish acted on is DishInteractive.CurrentDishItem, not a dish
                            // looked up from the typed number.
                            var s = DishInteractive.CurrentDishItem;
                            if (s != null)
                            {
                                // The add is raised only when the current dish's FeeId equals
                                // FeilId; otherwise nothing happens.
                                if (s.FeeId == FeilId)
                                {
                                    // Raises the add event as a single add carrying the typed
                                    // count; for "12+3" the InputValue is "3". The Print flag is
                                    // then set on the incoming event.
                                    await plusOrderDishEvent.InvokeAsync(new OrderDishEventArgs { OptionAuth = OptionAuth.Plus, OrderDish = new() { OrderDish = s }, IsSinglePlus = true, InputValue = plusNumber.ToString() });
                                    eventArgs.Print = true;
                                }
                            }
                            else
                            {
                                // Shown when there is no current dish to act on.
                                await DialogService.Error($"编码 {dishNumber} 菜品无法操作！", "错误");
                            }
                        }
                        else
                        {
                            await DialogService.Error("仅仅支持 “菜品编号 + 操作数量” 的格式操作！", "错误");
                        }
                    }
                    else
                    {
                        await DialogService.Error("操作数量必须为数字且大于等于1！", "错误");
                    }
                }
                await Task.CompletedTask;
            });
        }
        /// <summary>
        /// 无操作
        /// </summary>
        public static readonly string NoAction = "NoAction";

        /// <summary>
        /// 添加订单
        /// </summary>
        /// <param name="outPremisesDinners">操作信息</param>
        /// <returns>任务</returns>
        public async Task AddOutPremisesDinnersOrderEvent(OutPremisesDinners outPremisesDinners)
        {
            // Only a successful add switches the next navigation to the order-dish page and marks
            // the page as ordered.
            if (await Service.OrderLogic.AddOutPremisesDinnersOrder(outPremisesDinners))
            {
                NextStepNavigationStates = NextStepNavigation.NavigateOrderDish;
                IsOrdered = true;
            }
        }

        /// <summary>
        /// 修改订单外出就餐
        /// </summary>
        /// <param name="outPremisesDinners">操作信息</param>
        /// <param name="isUpdate">是否修改</param>
        /// <returns>任务</returns>
        public async Task UpdateOutPremisesDinnersOrderEvent(OutPremisesDinners outPremisesDinners, bool isUpdate)
        {
            // A false isUpdate leaves the order untouched.
            if (isUpdate)
            {
                await Service.OrderLogic.UpdateOutPremisesDinnersOrder(outPremisesDinners);
            }
        }

        /// <summary>
        /// 取消编辑事件
        /// </summary>
        /// <param name="eventArgs">取消事件参数</param>
        /// <returns></returns>
        public async Task OrderDishCanceledEvent(ConsumptionProductEventArgs eventArgs)
        {
            // The pick option is closed and the pick state cleared first; only in pick-dish mode
            // is the edit event raised again for the same tab.
            await eventArgs.ClipboardHelper.ClosePickOption(false);
            await eventArgs.ClipboardHelper.CleanPickdishState();
            if (eventArgs.ClipboardHelper.CommandType == CommandType.PickDish)
            {
                DishInteractive.CallEditDishEvent(eventArgs.ClipboardHelper.TabType, Pages.OrderDish.CommandType.PickDish);
            }
        }

        #endregion
        /// <summary>
        /// 主题列表变动
        /// </summary>
        public EventCallback<List<DataModel.ThemeShop>> OnThemeChangeEvent { get; set; }
        /// <summary>
        /// 点餐界面消费项目容器副作用
        /// </summary>
        /// <param name="open">是否点开</param>
        /// <param name="isClearTowNoDish">是否清理无菜品的两个集合</param>
        /// <param name="isRefreshSelectTableView">是否刷新选中餐台视图</param>
        /// <param name="isRefreshDinnersCount">是否刷新就餐人数和列表的展示状态</param>
        /// <param name="isRefreshPageState">是否刷新页面的一些状态（开台账单本单总金额、翻押池状态，页面的大部分数据）</param>
        /// <param name="isInvokeStateHasChanged">是否调用页面更新</param>
        /// <returns>任务</returns>
        public Func<bool?, bool?, bool?, bool?, bool?, bool?, Task> RefreshOrderDishesEvent { get; set; } = default!;

        /// <summary>
        /// Runs the browse handler on a pool thread, so the event returns before the browse view is
        /// shown.
        /// </summary>
        private void OrderDishInteractive_CallbackDishBrowseEvent(object sender, ConsumptionProductEventArgs eventArgs)
        {
            // 点击菜品浏览按钮浏览
            Task.Run(async () =>
            {
                await OrderDishInteractive_CallbackDishBrowseEventHandler(eventArgs);
            });
        }

        private async Task OrderDishInteractive_CallbackDishBrowseEventHandler(ConsumptionProductEventArgs eventArgs)
        {
            DataResult dataResult = new();
            // Without both a food config and a hospital nothing is shown.
            if (LocalData.CurrentFoodConfig != null && LocalData.CurrentHospital != null)
            {
                // With make methods shown, the charging chooser opens first and choosing a dish
                // opens the details drawer in adding mode; otherwise choosing a dish orders it
                // directly.
                if (LocalData.CurrentFoodConfig.IsShowMakeMethod)
                {
                    await OpenChargingChooseServe();
                    dataResult.DishDispose = async (dishCopy) =>
                    {
                        // The Copy result receives the orderable time ranges and make-method rules
                        // from the event before the drawer opens.
                        var copy = dishCopy.Copy<tbDish>();
                        copy.OrderableTimeRanges = eventArgs.OrderableTimeRanges;
                        copy.MakeMethodIsRequired = eventArgs.MakeMethodIsRequired;
                        copy.MakeMethodSelectionCount = eventArgs.MakeMethodSelectionCount;

                        await eventArgs.ConsumptionScreensDishDetails.ShowDrawer([copy], DishesAction.DetailsAdding);
                    };
                }
                else
                {
                    dataResult.DishDispose = (dish) =>
                    {
                        // Ordered straight onto the event's tab with the dish's own memo and no
                        // make method.
                        eventArgs.OrderDished(eventArgs.TabType, dish.Id, (string)null, dish.OrderMemo);
                        return Task.CompletedTask;
                    };
                }
                // Browsed dishes are drawn struck through; TryAdd leaves any style key already
                // present unchanged.
                dataResult.DishDefinition = (dishCss) =>
                {
                    dishCss.TryAdd("text-decoration", "line-through");
                    dishCss.TryAdd("text-decoration-color", "#aa2222ed");
                    dishCss.TryAdd("text-decoration-thickness", ".3rem");
                };
                await LookupingDish([eventArgs.DishItem], dataResult);
            }
        }
        /// <summary>
        /// 关闭弹窗，保留翻押池操作
        /// </summary>
        /// <returns></returns>
        public async Task ClosedConsumptionProduct()
        {
            // Resets the page to the normal option state and refreshes the container, without any
            // other clean-up.
            BasePage.CurrentOptionState = CurrentOptionState.Normal;
            await ContainerStateHasChanged();
        }
        /// <summary>
        /// 开启会员卡事件
        /// </summary>
        /// <param name="option">智能选项</param>
        /// <returns>任务</returns>
        public async Task OpenVMemberCardsEvent(SmartOption option)
        {
            // Opens the VIP card interface with true as its argument; the option is not read.
            await OpenVIPCardInterface(true);
        }

        /// <summary>
        /// 开启外部链接应用事件
        /// </summary>
        /// <param name="option">智能选项</param>
        /// <returns>任务</returns>
        public async Task OpenExternalLinkingAppsEvent(SmartOption option)
        {
            // Shows the embedded frame page for the external app.
            await IFramePage.Show();
        }
    }
}
