/*
 * Handles store-terminal requests for one order-management service: settling a table's order by
 * card, coupon or another payment type, returning dishes, cancelling a settlement, toggling trial
 * dishes, and reading the MQTT connection settings cached in Redis. It also passes pre-order,
 * delivery-order and take-number requests straight to singleton services. The order-changing
 * methods follow one path. They check the operation power, read the device id and modifier from
 * the HTTP request, and load the order through _ordering or OrderingService. They then run a
 * PermissionPipeline and apply the change through _ordering.Operate with a handler chain. Any
 * failed step throws BizException. The static dictionaries and locks declared here belong to the
 * type, so all instances and concurrent requests share them.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MQTTnet;
using MQTTnet.Protocol;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Redis.Keys;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.Handlers.IHandle;
using DALLALIN.RMS.BusinessLogicCommon.Services.Distributed;
using DALLALIN.RMS.BusinessLogicCommon.Services.MallIntegration;
using DALLALIN.RMS.BusinessLogicCommon.Services.Ordering;
using DALLALIN.RMS.BusinessLogicCommon.Services.Pay;
using DALLALIN.RMS.BusinessLogicCommon.Services.Printing;
using DALLALIN.RMS.BusinessLogicCommon.Services.Sys;
using DALLALIN.RMS.Business.Sys;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.TakeNumber.Strategies;
using DALLALIN.RMS.Business.Mqtt;
using DALLALIN.RMS.BusinessLogicCommon.Invoices;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.DataAccess;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Dtos.Mqtt;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Settings;
using DALLALIN.RMS.BusinessLogicCommon.Models.Invoice;
using DALLALIN.RMS.Models.ViewModels.Mallintegration;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Printing;
using DALLALIN.RMS.Models.ViewModels.PurchaseCard;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.Models.ViewModels.Tablet;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Infrastructure.Enums.Sys;
using DALLALIN.RMS.BusinessLogicCommon.Base;
using DALLALIN.RMS.BusinessLogicCommon.Consts;


namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// MPOS核心服务（桌台单版）。
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 并发互斥对象（同步状态）。
        /// </summary>
        private static readonly object SyncStateLocker = new object();

        /// <summary>
        /// 同步状态字典。
        /// </summary>
        private static readonly Dictionary<string, SyncState> SyncStateMap =
            new Dictionary<string, SyncState>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 幂等交易号缓存。
        /// </summary>
        private static readonly ConcurrentDictionary<string, IdempotencyEntry> IdempotencyTradeNoMap =
            new ConcurrentDictionary<string, IdempotencyEntry>(StringComparer.Ordinal);

        /// <summary>
        /// 交易号幂等缓存过期时长。
        /// </summary>
        private static readonly TimeSpan IdempotencyTradeNoExpireTime = TimeSpan.FromHours(24);

        /// <summary>
        /// MQTT 下发配置异步刷新互斥锁（只允许单次异步刷新并发）。
        /// </summary>
        private static readonly SemaphoreSlim MqttConfigRefreshLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 桌台订单版本快照互斥对象。
        /// </summary>
        private static readonly object TableOrderVersionLocker = new object();

        /// <summary>
        /// 桌台订单版本快照过期时长（30 分钟）。
        /// </summary>
        private static readonly TimeSpan TableOrderVersionSnapshotExpireTime = TimeSpan.FromMinutes(30);

        /// <summary>
        /// 收银端-桌台订单版本快照（按客户端缓存）。
        /// </summary>
        private static readonly Dictionary<string, ClientVersionSnapshot> TableOrderVersionSnapshots =
            new Dictionary<string, ClientVersionSnapshot>(StringComparer.Ordinal);

        /// <summary>
        /// 终端上次“上传终端信息”的时间（DeviceId -> LastUploadTime）。
        /// </summary>
        private static readonly ConcurrentDictionary<string, DateTime> TerminalInfoLastUploadTimeMap =
            new ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// 幂等交易号缓存条目。
        /// </summary>
        private class IdempotencyEntry
        {
            /// <summary>
            /// 交易号。
            /// </summary>
            public string TradeNo { get; set; } = string.Empty;

            /// <summary>
            /// 创建时间。
            /// </summary>
            public DateTime CreatedTime { get; set; }
        }


        /// <summary>
        /// 同步状态。
        /// </summary>
        private class SyncState
        {
            /// <summary>
            /// 状态值。
            /// </summary>
            public string State { get; set; } = string.Empty;

            /// <summary>
            /// 同步时间。
            /// </summary>
            public DateTime SyncedAt { get; set; }
        }

        /// <summary>
        /// 桌台订单版本快照（用于跨终端更新提醒）。
        /// </summary>
        private class ClientVersionSnapshot
        {
            /// <summary>
            /// 订单键 -> 版本号。
            /// </summary>
            public Dictionary<string, string> Versions { get; set; } = new Dictionary<string, string>();

            /// <summary>
            /// 快照时间。
            /// </summary>
            public DateTime SnapshotTime { get; set; }
        }

        /// <summary>
        /// 执行刷牌（MPOS）。
        /// </summary>
        /// <param name="request">请求对象。</param>
        public async Task<MPosSettlePayResult> SettlePay(MPosSettlePayRequest request)
        {

            //检验权限
            VerifyPower(PosOperateType.Settlement);

            // 获取请求者终端信息（既用于操作终端派再，也用于结账者信息）
            WebApiHelper.GetDeviceId(_request, out string requestClientId, out long requestDeviceId);

            // 获取订单操作信息
            var @operator = WebApiHelper.GetModifier(_request);

            //参数校验
            if (requestDeviceId <= 0)
            {
                // The device id comes from WebApiHelper.GetDeviceId. Zero or a negative value
                // means the terminal was not identified, so settlement stops before any table or
                // order is loaded.
                throw new BizException("门店端刷牌失败,终端设备Id不能为空");
            }

            // A blank modifier becomes an empty string, so Settlement always receives a non-null
            // operationUser.
            if (string.IsNullOrWhiteSpace(@operator))
            {
                @operator = "";
            }

            // 防止无意点击
            if (!request.ConfirmSettlement)
            {
                // ConfirmSettlement is a switch the client must set explicitly. Without it nothing
                // is queried or charged, which guards against an accidental tap.
                throw new BizException("门店端刷牌失败,结账前请先确认已清点实收并开启结账操作开关");
            }

            // Zero or negative received amounts are rejected here, before any card bill query or
            // settlement runs.
            if (request.ReceivedAmount <= 0)
            {
                throw new BizException("门店端刷牌失败，实收金额必须大于 0");
            }

            // AuthCode is required for every payment type. It is sent as CardID for card payments,
            // set on PayService, and passed to PaySettlement.
            if (string.IsNullOrWhiteSpace(request.AuthCode))
            {
                throw new BizException("门店端刷牌失败,授权码不能为空");
            }

            // 根据桌台ID加载订单（强约束：TableId 必须传入）
            ConsumptionService bll = null;
            // The order is reached only through the table. A blank TableId, an unknown table, or a
            // load that returns null all leave bll null and end at the check below.
            if (!string.IsNullOrWhiteSpace(request.TableId))
            {
                var tableInfo = await TableService.Instance.GetTableInfoById(request.TableId, false);
                if (tableInfo != null)
                {
                    // A table with no ConsumptionId has no open order to settle. The message
                    // includes the table number so staff can locate it.
                    if (string.IsNullOrWhiteSpace(tableInfo.ConsumptionId))
                    {
                        throw new BizException($"门店端刷牌失败,操作失败,订单信息异常,桌台号【{tableInfo.TableNo}】订单ID为空");
                    }

                    // Session recovery runs only for an unfinished order. A finished order skips
                    // it and is judged later by CanSettlement.
                    bll = await OrderingService.Instance.Load(tableInfo.ConsumptionId);
                    // 五、异地会话恢复
                    if (bll != null && !bll.IsFinish)
                    {
                        // 恢复逻辑：根据订单信息和终端信息切换到正确的账套
                        await SmartRecoverOrderSession(bll, tableInfo);
                        // 订单加载成功
                        LogTextHelper.Info("MPOS服务-刷牌,桌台状态是点单中状态强行加载订单成功");
                    }
                }
            }

            // This single null check covers all three ways of failing to load the order described
            // above.
            if (bll == null)
            {
                throw new BizException("门店端刷牌失败,桌台号不能为空");
            }

            // 兼容订单刷牌场景：未传支付方式时默认会员卡支付
            var paymentType = request.PaymentType;
            // A PaymentType of 0 means the client sent none. For example, a request with
            // PaymentType 0 is settled as PaymentType.Card and triggers the card bill query below.
            if (paymentType == 0)
            {
                paymentType = PaymentType.Card;
            }

            // 校验支付方式
            if (!OrderingService.IsValidPaymentType(paymentType))
            {
                // Validation runs after the default is applied, so a request sent with 0 always
                // passes as Card here.
                throw new BizException($"门店端刷牌失败，不支持的支付方式：{(int)paymentType}");
            }

            // 检测是否可以结账
            if (!bll.CanSettlement(out string notSettlementReason))
            {
                // 不允许结账返回失败
                throw new BizException($"门店端刷牌失败,原因：{notSettlementReason}");
            }

            // Settlement is blocked only when all three conditions hold: a pre-bill was printed (A
            // or S variant), the order is in pre-print mode, and at least one PosPreorderMenus row
            // for this order has Status 2. A printed pre-bill with no such row still passes.
            if ((bll.Order.OrderPreOrderStatus == OrderPreOrderStatus.APreorderPrinted ||
                 bll.Order.OrderPreOrderStatus == OrderPreOrderStatus.SPreorderPrinted) && bll.IsPrePrint &&
                _RMSDbContext.PosPreorderMenus.Any(x => x.Status == 2 && x.ConsumptionId == bll.OrderId))
            {
                throw new BizException("门店端刷牌失败,预结单已打印不可结账");
            }

            // 引入支付服务
            var iPayService = new PayService();

            // This value stays null for every non-card payment, and PaySettlement then receives
            // null for it.
            CardThreeBillResult cardThreeBills = null;

            if (paymentType == PaymentType.Card)
            {
                // The card bill query sends the card id, the trade number as serial, the password
                // and the table. It also sends the payment texts joined with "+" and the actual
                // amount formatted to two decimals, so 12.5 becomes "12.50".
                cardThreeBills = await iPayService.QueryCardThreeBill(new CardThreeBillRequest
                {
                    CardID = request.AuthCode,
                    SerialNo = request.TradeNo,
                    Password = request.CardPassword,
                    TableID = request.TableId,
                    DescDetail = bll.GetPayMentText().Join("+"),
                    PaidBillMin = bll.GetPayMentAmount().ActualAmount.ToString("f2")
                });

            }
            // All three amounts are read before Settlement runs, so they reflect the order as it
            // stood before this payment.
            var _payAmount = bll.GetTotalOrderMemberCardPayAmount();

            var canPrincipalAmount = bll.GetConsumeAccountRechargeAmount();//指定本金

            // By default the coupon data is the whole order's coupon or ticket total. For coupon
            // payments it is replaced below with the single coupon the client selected.
            var couponTicketBill = bll.GetTotalOrderCouponOrTicketPayAmount();

            // 仅在支付方式为优惠券时设置（避免重复调用）
            if (paymentType == PaymentType.Coupon)
            {
                // 验证传入的优惠券ID
                var couponId = request.SelectedCouponId;
                // A coupon payment needs an explicit coupon code, because the order may carry
                // several usable coupons.
                if (string.IsNullOrWhiteSpace(couponId))
                {
                    throw new BizException("优惠券支付失败：请选择要使用的优惠券");
                }

                // 查询订单中可用的优惠券列表
                var availableCoupons = bll.GetDiscountConsumptionCouponPayedInfo();
                // Matching uses exact string equality on CouponCode. If codes repeat, the first
                // coupon in the list is used.
                var selectedCoupon = availableCoupons.FirstOrDefault(c => c.CouponCode == couponId);

                if (selectedCoupon == null)
                {
                    throw new BizException($"优惠券支付失败：优惠券【{couponId}】不在当前订单的可用优惠券列表中");
                }

                // 验证优惠券可用金额
                if (selectedCoupon.PayAmount <= 0)
                {
                    // A coupon whose PayAmount is zero or negative has nothing left to deduct, so
                    // it cannot pay.
                    throw new BizException($"优惠券支付失败：优惠券【{selectedCoupon.CouponName}】无可用抵扣金额");
                }

                // 设置优惠券数据（包含选中的优惠券ID和剩余金额）
                couponTicketBill = selectedCoupon;
                // The log records the selected coupon's remaining amount next to the amount
                // received, so any mismatch can be traced afterwards.
                LogTextHelper.Info("MPOS服务-优惠券支付,已选择优惠券：券号={0}，名称={1}，剩余金额={2}，支付金额={3}",
                    selectedCoupon.CouponCode,
                    selectedCoupon.CouponName,
                    selectedCoupon.PayAmount,
                    request.ReceivedAmount);
            }

            // 将授权码提示给Service层
            iPayService.AuthCode = request.AuthCode;

            // 尝试结账
            var setSettlementResult = bll.Settlement(
                operationUser: @operator,
                actualAmount: request.ReceivedAmount,
                paymentType: paymentType,
                paymentSerialNo: request.TradeNo,
                cardPassword: request.CardPassword,
                currentPayAmount: _payAmount,
                currentCallAmount: canPrincipalAmount,
                setPayInfo: note =>
                {
                    // PaySettlement runs inside the callback that Settlement calls with its note.
                    // The callback returns true as soon as PaySettlement returns, so a problem
                    // there can reach Settlement only as an exception.
                    iPayService.PaySettlement(bll, request.AuthCode, request.ReceivedAmount, request.CardPassword,
                        note, couponTicketBill, cardThreeBills);

                    return true;
                });

            // The failure message from the settlement result is appended so the client sees why
            // settlement was refused.
            if (!setSettlementResult.AsSuccess)
            {
                throw new BizException($"门店端刷牌失败,刷牌失败{setSettlementResult.Message}");

            }

            #region 收银明细
            // Pay details are read after settlement so that they include the payment just made.
            List<PayDetailVModel> payDetails = await GetPayDetails(bll.ConsumptionId);
            #endregion

            // 将收银明细json保存到订单表吃饭信息中
            try
            {
                // A null or empty detail list leaves PayInfo unchanged.
                if (payDetails != null && payDetails.Any())
                {
                    var consumption =
                        _RMSDbContext.Consumptions.FirstOrDefault(f => f.Id == bll.ConsumptionId);
                    if (consumption != null)
                    {
                        // PayInfo joins the Text of each detail with "&&". For example, details
                        // "A" and "B" are stored as "A&&B".
                        consumption.PayInfo = string.Join("&&", payDetails.Select(x => x.Text)); ;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and not rethrown. Settlement has already succeeded, so
                // the result is still returned to the client.
                LogTextHelper.Error("MPOS服务-将收银明细json保存到订单表吃饭信息中失败:{0}", ex.Message);
            }


            #region 会员储值明细

            // When there are no card payment details, the empty model created below is returned
            // with default values.
            var cardPaymentDetails = bll.GetCardPaymentDetails();

            // The model is always created, so the client never receives a null CardPaymentDetails.
            var cardPaymentDetailsVModel = new CardPaymentDetailsVModel();

            if (cardPaymentDetails != null)
            {
                cardPaymentDetailsVModel.CardNo = cardPaymentDetails.CardNo;
                cardPaymentDetailsVModel.CardName = cardPaymentDetails.CardName;
                cardPaymentDetailsVModel.BusinessCategory = cardPaymentDetails.BusinessCategory;
                cardPaymentDetailsVModel.CardPayAmount = cardPaymentDetails.CardPayAmount;
                cardPaymentDetailsVModel.FormatIntegral = cardPaymentDetails.FormatIntegral;
                cardPaymentDetailsVModel.UnFormatIntegral = cardPaymentDetails.UnFormatIntegral;
                cardPaymentDetailsVModel.PayCurrentGiftSumBalance = cardPaymentDetails.PayCurrentGiftSumBalance;
                cardPaymentDetailsVModel.MemberStoredPrincipal = cardPaymentDetails.MemberStoredPrincipal;
            }

            #endregion

            // The result is read from the order after settlement. TableId prefers request.AssetsNo
            // and falls back to RoomNo. The totals come from GetStateConsumption with
            // ReversalStatus.Waiting, and a blank HangFlag is sent as null.
            return new MPosSettlePayResult
            {
                PaymentRequestId = bll?.Consumption?.PaymentRequestId,
                OutTradeNo = bll?.Consumption?.OutTradeNo,
                PaymentTraceId = bll?.Consumption?.PaymentTraceId,
                ConsumptionId = bll?.Consumption?.Id,
                TableId = request.AssetsNo ?? bll?.RoomNo,
                TableNo = bll?.RoomNo,
                OrderStatus = bll?.Consumption?.Status,
                VoluntarilyWipeOutReasonId = bll?.Consumption?.VoluntarilyWipeOutReasonId,
                NoChange = false,
                Taste = request.Taste ?? "", //口味
                PayDetails = payDetails,
                TotalConsumption = bll.GetStateConsumption(ReversalStatus.Waiting, _ordering).TotalActualAmount,
                TotalBillAmount = bll.GetStateConsumption(ReversalStatus.Waiting, _ordering).TotalBillAmount,
                TotalActualAmount = bll.GetStateConsumption(ReversalStatus.Waiting, _ordering).TotalActualAmount,
                CardPaymentDetails = cardPaymentDetailsVModel,
                HangFlag = string.IsNullOrWhiteSpace(bll.HangFlag) ? null : bll.HangFlag,
                ConsumptionMinStatus = bll.ConsumptionMinStatus
            };
        }

        /// <summary>
        /// 生成订单金额逻辑结果（序列化的订单逻辑数据）。
        /// </summary>
        /// <param name="consumption">结算上下文。</param>
        /// <returns>订单逻辑结果。</returns>
        private static OrderLogicResult BuildOrderLogicResult(ConsumptionService consumption)
        {
            // A null context yields an empty result rather than an exception.
            if (consumption == null)
            {
                return new OrderLogicResult();
            }

            // A null serialization becomes an empty string, so OrderLogicData is never null.
            var orderData = ConsumptionLogic.SerializeAmountLogic(consumption.OrderLogic) ?? string.Empty;

            // 构建订单
            var data = new OrderLogicResult();

            data.OrderLogicData = orderData;

            return data;

        }

        /// <summary>
        /// 解析当前客户端标识与终端Id，统一用于接口请求上下文传递。
        /// </summary>
        /// <returns>客户端标识与终端Id元组。</returns>
        private (string RequestClientId, long RequestDeviceId) GetClientAndDeviceIds()
        {
            // The client id is read from the request. When it is blank, the id from
            // SecurityUtil.ClientId is used instead.
            var requestClientId = WebApiHelper.GetClientDeviceId(_request);
            if (requestClientId.IsNullOrWhiteSpace())
            {
                requestClientId = SecurityUtil.ClientId;
            }

            // The device id comes from the terminal in the current service context. It is 0 when
            // no terminal is attached.
            var requestDeviceId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0L;
            return (requestClientId, requestDeviceId);
        }

        /// <summary>
        /// 获取门店端挂单列表。
        /// </summary>
        private static async Task<SnackHangOrderListResponse> GetSnackHangOrders()
        {

            // Only hang orders that are not soft-deleted are listed, newest first by CreatedOn.
            var dataList = await RMSDbContext.PosHangOrderInfos
                .Where(hang => !hang.IsDeleted)
                .OrderByDescending(hang => hang.CreatedOn)
                .ToListAsync();

            List<SnackHangOrderItemVModel> orders = new List<SnackHangOrderItemVModel>();

            foreach (var item in dataList)
            {
                // Each row is converted on its own, which deserializes that row's HangContent.
                var hangOrder = ToSnackHangOrderItem(item);
                orders.Add(hangOrder);
            }

            return new SnackHangOrderListResponse
            {
                Orders = orders
            };
        }

        /// <summary>
        /// 构建门店端挂单查询项（菜品名列表、订单类型与金额）。
        /// </summary>
        /// <param name="hangOrder">挂单实体。</param>
        /// <returns>门店端挂单摘要项。</returns>
        private static SnackHangOrderItemVModel ToSnackHangOrderItem(PosHangOrderInfo hangOrder)
        {
            // HangContent holds amount logic in the format read by DeserializeAmountLogic. That is
            // the counterpart of the SerializeAmountLogic call in BuildOrderLogicResult.
            var logicResult = ConsumptionLogic.DeserializeAmountLogic(hangOrder.HangContent);

            // Reduce items and blank names are dropped. For example, items [Rice, a reduce item,
            // an item with a blank name] give [Rice]. Any null in the chain gives an empty list.
            var dishNames = logicResult?.OrderItems?
                .Where(item => item?.OrderMenu != null && !item.OrderMenu.IsReduceItem)
                .Select(item => item.OrderMenu?.MenuName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .ToList() ?? new List<string>();
            // OrderType falls back to 0 when the main order is missing, and the amount falls back
            // to 0 when the consumption is missing.
            return new SnackHangOrderItemVModel
            {
                HangOrderId = hangOrder.Id,
                ConsumptionId = hangOrder.ConsumptionId,
                OrderType = logicResult?.MainOrder?.Order == null ? 0 : (int)logicResult.MainOrder.Order.OrderType,
                TotalActualAmount = logicResult?.Consumption?.TotalActualAmount ?? 0m,
                DishNames = dishNames,
                CreatedOn = hangOrder.CreatedOn
            };
        }

        /// <summary>
        /// 门店端退菜。
        /// </summary>
        /// <param name="request">请求对象。</param>
        public async Task<MPosReturnOrderResult> ReturnOrder(MPosReturnOrderRequest request)
        {
            // 验证操作权限
            VerifyPower(PosOperateType.ExitDishes);

            // 解析终端信息
            WebApiHelper.GetDeviceId(_request, out string requestClientId, out long requestDeviceId);

            // 获取订单操作信息
            var @operator = WebApiHelper.GetModifier(_request);

            // 操作人员
            @operator = string.IsNullOrWhiteSpace(@operator) ? "" : @operator;

            // The device id is set on the shared _ordering before the order is loaded, so the
            // later GetOrderInfo and Operate calls carry this terminal.
            _ordering.DeviceId = requestDeviceId;

            // The order is looked up by table number. Only an open order can have dishes returned,
            // so null and finished orders are rejected.
            var bllOrderInfo = _ordering.GetOrderInfo(request.TableNo);
            if (bllOrderInfo == null || bllOrderInfo.IsFinish)
            {
                throw new BizException($"门店端退菜失败，账单加载失败: {_ordering.ErrorMessage}");
            }

            // Orders in any wipe-zero state are locked against returns.
            if (bllOrderInfo.Order.WipeZeroStatus != WipeZeroStatusEnum.NotWipeZero)
            {
                throw new BizException("门店端退菜失败，账单为抹零状态不允许操作");
            }

            // Operator takes the client id and OperationCredential takes the modifier. The
            // permission handlers below evaluate them on this object.
            bllOrderInfo.Operator = requestClientId;
            bllOrderInfo.OperationCredential = @operator;

            // 权限校验
            var permission = new PermissionPipeline();

            // Handlers run in registration order: the read-only terminal check, then the current
            // actor check, then the custom function permission for MPOS returns.
            permission.Register(new ReadOnlyTerminalPermissionHandle());
            // The actor checked is request.OperatorId when it is supplied, otherwise the request's
            // modifier.
            permission.Register(new CurrentActorPermissionHandle(
                string.IsNullOrWhiteSpace(request.OperatorId) ? @operator : request.OperatorId,
                $"当前操作员权限不足，允许操作退菜，操作员编码={@operator ?? ""}"));
            permission.Register(new CustomPermissionHandle(PosCustomFuncConsts.MposReturnOrder));

            var permissionResult = permission.Handle(bllOrderInfo);

            if (!permissionResult.Success)
            {
                throw new BizException($"门店端退菜失败，申请退菜失败: {permissionResult.Message}");
            }

            // When its condition is not met, this handler stays null and is passed to AddPipeline
            // as null.
            IHandler forceUnRescindableHandler = null;

            // 只有超级账号才可以设置强制厨打
            if (bllOrderInfo.IsSuperUserFlag)
            {
                // Only a super user gets the force handler added to the return pipeline.
                forceUnRescindableHandler = new ForceUnRescindableHandle();
            }

            IHandler changeNotAllowTakeawayHandle = null;
            // 只有在大数据开启了不支持分单重新生成的功能，才处理强制设置菜品支持一起下单
            if (ServiceContext.Current.LicenseSetting.IsForcedDispatchingOrders)
            {
                // This handler is added only when the license setting IsForcedDispatchingOrders is
                // on.
                changeNotAllowTakeawayHandle = new ChangeNotAllowTakeawayHandle();
            }

            // 使用退菜业务处理
            var successful = _ordering.Operate(request.TableNo, null, handler =>
            {
                // 设置附加项
                handler.AddPipeline(forceUnRescindableHandler);

                // 强制设置菜品为不允许单点
                handler.AddPipeline(changeNotAllowTakeawayHandle);

                // 设置退菜流程
                handler
                    .WithPermission(request.OperatorId, PosCustomFuncConsts.MposReturnOrder)
                    .ReturnMenus(item => { item.IsApply = request.IsApply; });
            });

            // A failed return stops here, before discounts, audit or queued post-processing run.
            if (!successful)
            {
                throw new BizException($"门店端退菜失败，退菜处理失败：{_ordering.ErrorMessage}");
            }

            #region 如果使用了折扣方案，则要同步将折扣消失掉
            // A second Operate removes discount schemes after the dishes are returned. It uses the
            // same extra handlers and permission as the return itself.
            var successfuleviction = _ordering.Operate(request.TableNo, null, handle =>
            {
                // 设置附加项
                handle.AddPipeline(forceUnRescindableHandler);

                // 强制设置菜品为不允许单点
                handle.AddPipeline(changeNotAllowTakeawayHandle);

                // 设置退菜流程
                handle.WithPermission(request.OperatorId, PosCustomFuncConsts.MposReturnOrder)
                            .EvictionDiscountSchemes();
            });

            // A failure to remove discounts is only logged, because the dish return has already
            // been applied.
            if (!successfuleviction)
            {
                SystemLog.Error($"门店端退菜失败，取消折扣方案失败：{_ordering.ErrorMessage}");
            }
            #endregion

            // 退菜审核流程（按 mpos 单版方案精简）
            try
            {
                // Audit errors are caught and logged, so they never undo the return or change the
                // response.
                AuditExitDishes(_ordering);
            }
            catch (Exception ex)
            {
                SystemLog.Error($"退菜清理会话订单状态异常{ex.Message}");
            }

            //退菜成功清理会员订单映射缓存
            _ordering.ClearMemberOrderCache(_ordering.OrderId);

            // 下单完成后，需要处理的支撑业务
            try
            {
                // 获取操作成功后的订单对象
                var bllOrder = _ordering.GetOrderInfo(request.TableNo);

                // 提交处理对象，处理业务
                HandlerQueueBLL.Instance.Enqueue(new ReturnMenuProcess
                {
                    Bll = bllOrder,
                    OrderId = bllOrder.ConsumptionId,
                    UseToppingNum = 0,
                    RequestClientId = requestClientId,
                    RequestDeviceId = requestDeviceId
                });
            }
            catch (Exception ex)
            {
                // Post-processing is queued after the response path. Exceptions while reloading or
                // enqueuing are logged, so the client still gets success.
                SystemLog.Error(ex);
            }

            // CancelFlag is always true, because every failure path above has already thrown.
            return new MPosReturnOrderResult
            {
                CancelFlag = true,
                ConsumptionId = _ordering.OrderId,
                TableNo = request.TableNo
            };
        }

        /// <summary>
        /// 门店端结账取消（重结）。
        /// </summary>
        /// <param name="request">请求对象。</param>
        public async Task<MPosReSettleResult> ReSettle(MPosReSettleRequest request)
        {
            #region 参数校验

            //检验权限
            VerifyPower(PosOperateType.Settlement);

            // 获取请求者终端信息
            WebApiHelper.GetDeviceId(_request, out string requestClientId, out long requestDeviceId);

            #endregion

            #region 参数提取

            // 获取订单操作信息
            var @operator = WebApiHelper.GetModifier(_request);

            // As in ReturnOrder, the device id is set before the order is loaded so Operate
            // carries this terminal.
            _ordering.DeviceId = requestDeviceId;

            // The settled-status check comes first so that a settled order gets a specific message
            // rather than the generic one below.
            var bllOrderInfo = _ordering.GetOrderInfo(request.TableNo);

            // 若订单已调整到已结账，按业务要求给出明确异常提示
            if (bllOrderInfo != null && bllOrderInfo.Order.OrderMinStatus == OrderMinStatus.Settlement)
            {
                throw new BizException("门店端结账取消失败，账单状态已调整为结账状态,不允许重结");
            }

            // Only a finished order can be re-settled. A null or unfinished order is rejected.
            if (bllOrderInfo == null || !bllOrderInfo.IsFinish)
            {
                throw new BizException("门店端结账取消失败，订单加载失败或订单未结账");
            }

            // Wipe-zero orders cannot have their settlement cancelled.
            if (bllOrderInfo.Order.WipeZeroStatus != WipeZeroStatusEnum.NotWipeZero)
            {
                throw new BizException("门店端结账取消失败，账单为抹零状态不允许操作");
            }

            #endregion

            #region 订单处理

            bllOrderInfo.Operator = requestClientId;
            bllOrderInfo.OperationCredential = @operator;

            // 权限校验
            var permission = new PermissionPipeline();

            permission.Register(new ReadOnlyTerminalPermissionHandle());
            // The actor check uses request.OperatorId only. The modifier appears only in the
            // failure message when OperatorId is blank.
            permission.Register(new CurrentActorPermissionHandle(request.OperatorId,
                $"当前操作员权限不足，允许操作结账失败，操作员编码= {(string.IsNullOrWhiteSpace(request.OperatorId) ? @operator : request.OperatorId) ?? ""}"));
            permission.Register(new CustomPermissionHandle(PosCustomFuncConsts.MposReSettle));

            var permissionResult = permission.Handle(bllOrderInfo);

            if (!permissionResult.Success)
            {
                throw new BizException($"门店端结账取消失败，账单加权限不足{permissionResult.Message}");
            }

            // This overload gets the order context directly. A ReturnSettlementHandle is added
            // before ReturnSettlement runs with the signer-refund flag from the request.
            var successful = _ordering.Operate(request.TableNo, consumptionCtx =>
            {
                consumptionCtx.AddPipeline(new ReturnSettlementHandle());
                consumptionCtx.ReturnSettlement(request.IsSignerRefundRequired);
            });

            if (!successful)
            {
                throw new BizException($"门店端结账取消失败，重新结账失败{_ordering.ErrorMessage}");
            }

            // ReSettled is true here, because every failure has already thrown.
            return new MPosReSettleResult
            {
                ConsumptionId = _ordering.OrderId,
                TableNo = request.TableNo,
                ReSettled = true
            };

            #endregion
        }

        /// <summary>
        /// 切换试菜（MPOS）。
        /// </summary>
        /// <param name="request">请求对象。</param>
        public async Task<MPosToggleTestResult> ToggleTestOrder(MPosToggleTestRequest request)
        {
            // A null request is rejected before the device id or modifier is read.
            if (request == null)
            {
                throw new BizException("门店端切换试菜失败，入参不能为空");
            }


            WebApiHelper.GetDeviceId(_request, out var clientId, out var deviceId);

            // 获取订单操作信息
            var modifier = WebApiHelper.GetModifier(_request) ?? string.Empty;

            var consumptionId = request.ConsumptionId?.Trim();
            // The id is trimmed first, so a whitespace-only ConsumptionId is rejected as empty.
            if (string.IsNullOrEmpty(consumptionId))
            {
                throw new BizException("门店端切换试菜失败，消费ID不能为空");
            }

            // The order is loaded by consumption id to confirm it exists and is still open.
            // Device, operator and credential are then set on this loaded context.
            var ctx = await OrderingService.Instance.Load(consumptionId);
            if (ctx == null || ctx.IsFinish)
            {
                throw new BizException("门店端切换试菜失败，订单加载失败或订单已结账不可操作");
            }

            ctx.DeviceId = deviceId;
            ctx.Operator = clientId;
            ctx.OperationCredential = modifier;

            // 确定操作名称
            var operationName = request.TestOrderFlag ? "切换试菜" : "取消试菜";

            // 执行操作
            var successful = _ordering.Operate(request.TableNo, null, handler =>
            {
                // OptId picks the order detail line. TestOrderFlag true marks it as a trial dish
                // and false clears the mark.
                var menuRequest = new ProcessMenuItemVMod
                {
                    OptId = request.ConsumptionDetailId,
                    TestOrderFlag = request.TestOrderFlag
                };

                // The change runs under the MPOS toggle-test custom permission for
                // request.OperatorId.
                handler
                    .WithPermission(request.OperatorId, PosCustomFuncConsts.MposToggleTest)
                    .SetMenuTestOrder(menuRequest);
            });

            if (!successful)
            {
                // The message starts with the operation name, so it reads as either a toggle
                // failure or a cancel failure depending on TestOrderFlag.
                throw new BizException($"门店端{operationName}失败，切换试菜失败：{_ordering.ErrorMessage}");
            }

            // 试菜审核
            AuditTestDish(_ordering);

            // CancelFlag echoes the requested TestOrderFlag rather than a value read back from the
            // order.
            return new MPosToggleTestResult
            {
                CancelFlag = request.TestOrderFlag,
                ConsumptionId = _ordering.OrderId,
                TableNo = request.TableNo
            };
        }

        /// <summary>
        /// 获取MQTT配置值
        /// </summary>
        /// <returns>MQTT配置对象</returns>
        /// <exception cref="BizException">当从RedisKey获取配置失败时抛出异常</exception>
        public async Task<MqttConfigInfoResultVModel> GetMqttConfigInfo()
        {
            try
            {
                var resultKey = MqttRedisKeys.Connection;

                //先加载一次缓存
                var refreshCache = await RedisCacheHelper.GetFormRedis(resultKey);

                // A blank cached value means the store has not completed cloud binding. The method
                // returns code "1020" instead of throwing.
                if (refreshCache.IsNullOrWhiteSpace())
                {
                    return new MqttConfigInfoResultVModel("1020", "获取MQTT配置信息失败，请先完成云平台绑定", "");
                }

                // On success the raw cached string is returned unchanged, with code "0000".
                return new MqttConfigInfoResultVModel("0000", "操作成功", refreshCache);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the Redis read, is logged in full and rethrown
                // wrapped in a BizException.
                LogTextHelper.Error($"获取MQTT参数报错;{ex}");
                throw new BizException($"获取MQTT参数报错.原因:{ex.Message}", ex);
            }
        }


        /// <summary>
        /// 根据Id获取挂单信息
        /// </summary>
        /// <param name="id">挂单Id</param>
        public async Task<PosPreorderMenuInfo> GetPreOrderMenuById(long id)
        {
            // These pre-order methods pass their arguments through unchanged to the singleton
            // PosPreorderMenuService.
            return await PosPreorderMenuService.Instance.GetPreOrderMenuById(id);
        }

        /// <summary>
        /// 保存/更新挂单信息
        /// </summary>
        /// <param name="model">挂单数据</param>
        public async Task SavePreOrderMenu(PosPreorderMenuInfo model)
        {
            await PosPreorderMenuService.Instance.SavePreOrderMenu(model);
        }

        /// <summary>
        /// 根据Id删除挂单信息
        /// </summary>
        /// <param name="id">挂单Id</param>
        public async Task DeletePreOrderMenu(long id)
        {
            await PosPreorderMenuService.Instance.DeletePreOrderMenu(id);
        }

        /// <summary>
        /// 打印挂单明细
        /// </summary>
        /// <param name="id">预结单Id</param>
        /// <returns></returns>
        public async Task PrintPreOrderMenu(long id)
        {
            await PosPreorderMenuService.Instance.PrintPreOrderMenu(id);
        }

        /// <summary>
        /// 获取闪餐外卖订单列表新
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>分页订单结果</returns>
        public async Task<GetWctOrdersResult> GetWctOrders(GetWctOrdersRequest request)
        {
            // A null request is replaced with a default request, so the delivery service never
            // receives null.
            return await _wctSslService.GetLocalWctOrdersAsync(request ?? new GetWctOrdersRequest());
        }

        /// <summary>
        /// 获取闪餐外卖订单详情
        /// </summary>
        /// <param name="id">本地订单主键Id</param>
        /// <returns>订单详情</returns>
        /// <exception cref="BizException">参数错误或查询失败时抛出</exception>
        public async Task<PosWctOrderInfo> GetWctOrderDetail(long id)
        {
            return await _wctSslService.GetWctOrderDetailAsync(id);
        }

        /// <summary>
        /// 接受闪餐外卖订单
        /// </summary>
        /// <param name="request">接受订单请求</param>
        /// <returns>操作结果</returns>
        /// <exception cref="BizException">参数错误或调用失败时抛出</exception>
        public async Task<WctOrderOperationResult> AcceptWctOrder(AcceptWctOrderRequest request)
        {
            // As with the list call, a null accept or reject request is replaced with an empty
            // request object.
            return await _wctSslService.AcceptWctOrderAsync(request ?? new AcceptWctOrderRequest());
        }

        /// <summary>
        /// 拒绝闪餐外卖订单
        /// </summary>
        /// <param name="request">拒绝订单请求</param>
        /// <returns>操作结果</returns>
        /// <exception cref="BizException">参数错误或调用失败时抛出</exception>
        public async Task<WctOrderOperationResult> RejectWctOrder(RejectWctOrderRequest request)
        {
            return await _wctSslService.RejectWctOrderAsync(request ?? new RejectWctOrderRequest());
        }

        /// <summary>
        /// 门店端叫号模块：分页查询取号单列表。
        /// API 路径: GET /api/mpos/take-number/list
        /// <para>查询操作，大厅对账可读（Read-Only 放行）</para>
        /// <para>支持按取号单状态、用餐方式筛选，按取号时间倒序</para>
        /// </summary>
        /// <param name="request">门店端取号单列表查询请求</param>
        /// <returns>分页结果</returns>
        public async Task<MposTakeNumberListResult> GetTakeNumberOrderList(MposTakeNumberListRequest request)
        {
            // ------------------------------
            // 1. 参数校验
            // ------------------------------
            if (request == null)
            {
                // The date range is required, so a null request is rejected before it is read.
                throw new BizException("门店端查询取号单列表失败，入参无效");
            }

            // 参数校验
            if (request.StartDate == default || request.EndDate == default)
            {
                // default(DateTime) counts as not supplied. Paging is then clamped: a page index
                // below 1 becomes 1, and a page size below 1 becomes 10 while one above 100
                // becomes 100 (0 becomes 10, 250 becomes 100, 30 stays 30). A null meal type means
                // All, and OrderNo and PhoneSuffix are trimmed.
                throw new BizException("门店端查询取号单列表失败，时间范围不能为空");
            }

            // 门店端叫号模块：分页查询取号单列表。
            var queryReq = new TakeNumberOrderQueryDto
            {
                Status = request.Status,
                TakeNumberMealType = request.TakeNumberMealType ?? TakeNumberMealType.All,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                PageIndex = request.PageIndex < 1 ? 1 : request.PageIndex,
                PageSize = request.PageSize < 1 ? 10 : (request.PageSize > 100 ? 100 : request.PageSize),
                OrderNo = request.OrderNo?.Trim(),
                PhoneSuffix = request.PhoneSuffix?.Trim()
            };

            // ------------------------------
            // 2. 查询数据
            // ------------------------------
            var pagedData = await TakeNumberOrderService.Instance.GetPagedListAsync(queryReq);

            // ------------------------------
            // 3. 构建返回结果
            // ------------------------------
            return new MposTakeNumberListResult
            {
                Items = pagedData.Items,
                TotalCount = pagedData.TotalCount,
                PageIndex = queryReq.PageIndex,
                PageSize = queryReq.PageSize
            };
        }

        /// <summary>
        /// 搜索取号单叫号列表
        /// </summary>
        public async Task<MposTakeNumberSearchResult> SearchTakeNumberCallList(MposTakeNumberSearchRequest request)
        {
            // 注释：门店端叫号模块：搜索取号单叫号列表（库内条件查询）。
            var queryResult = await TakeNumberOrderService.Instance.SearchCallListAsync(new TakeNumberOrderSearchQueryDto
            {
                SearchContent = request.SearchContent ?? string.Empty
            });

            // Only the matched items are returned. A null SearchContent was sent as an empty
            // string.
            return new MposTakeNumberSearchResult
            {
                Items = queryResult.Items
            };
        }

        /// <summary>
        /// 取号单叫号。
        /// </summary>
        public async Task<MposCallNumberResult> CallNumber(MposCallNumberRequest request)
        {
            // 注释：门店端叫号模块：进入叫号响应流程（Handler→Service 链式状态流转）。
            return await TakeNumberCallService.Instance.CallNumberAsync(request?.Id);
        }

        /// <summary>
        /// 取号单取餐。
        /// </summary>
        public async Task TakeMeel(MposTakeMeelRequest request)
        {
            // 注释：门店端叫号模块：进入取餐响应流程（Handler→Service 链式状态流转）。
            await TakeNumberCallService.Instance.TakeMealAsync(request?.Id);
        }

        /// <summary>
        /// 取餐取消。
        /// </summary>
        public async Task TakeMeelCancel(MposTakeMeelCancelRequest request)
        {
            // 注释：门店端叫号模块：回退取号单状态（已叫号=0，已取餐=1）。
            await TakeNumberCallService.Instance.CancelTakeMealAsync(request?.Id);
        }

        /// <summary>
        /// 批量叫号。
        /// </summary>
        public async Task BatchCallNumber(MposBatchCallNumberRequest request)
        {
            // 注释：门店端叫号模块：批量叫号复用单号叫号底层明细（已叫号直接跳过）。
            await TakeNumberCallService.Instance.BatchCallNumberAsync(request?.Ids);
        }

        /// <summary>
        /// 批量取餐。
        /// </summary>
        public async Task BatchTakeMeel(MposBatchTakeMeelRequest request)
        {
            // 注释：门店端叫号模块：批量取餐复用单号取餐底层明细（未叫号直接跳过）。
            await TakeNumberCallService.Instance.BatchTakeMealAsync(request?.Ids);
        }

        /// <summary>
        /// 分页列出制作中取号单。
        /// </summary>
        public async Task<MposInProductionListResult> GetInProductionTakeNumberList(MposInProductionListRequest request)
        {
            // The request is passed unchanged, including null, to the take-number service.
            return await TakeNumberOrderService.Instance.GetInProductionTakeNumberListAsync(request);
        }

        /// <summary>
        /// 校验操作权限。
        /// </summary>
        /// <param name="operateType">操作类型。</param>
        public bool VerifyPower(PosOperateType operateType)
        {
            // CheckRole is called with an empty second argument. The method returns true whenever
            // CheckRole returns, and every caller in this file ignores that result.
            CheckRole(operateType, "");
            return true;
        }
    }
}
