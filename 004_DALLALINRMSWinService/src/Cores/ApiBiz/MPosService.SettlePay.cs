/*
 * Handles an on-site checkout from the MPOS device. It loads the order context for the consumption
 * and resolves the chosen payment pattern from the cached payment types. It then checks the
 * operator's role for that pattern, optionally clears order-level promotions, and calls the
 * matching payment method on the consumption service. Member payments refresh the card afterwards,
 * and non-preview orders flush pending data before the result is built. The result echoes
 * request.Amount as the paid amount, always reports PayInfoId as 0, and reads the remaining
 * obligation from the order logic after payment. Every failed check throws MessageException with a
 * user-facing message.
 */
using System.Linq.Expressions;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using Newtonsoft.Json;
using SqlSugar;
using BankPayParamVModel = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams.BankPayParamVModel;
using CashPayParamVModel = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams.CashPayParamVModel;
using CustomPayParamVModel = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams.CustomPayParamVModel;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

/// <summary>
/// MPOS 公开能力接口服务
///
/// 功能说明：
/// - 为 MPOS 移动终端等对外设备提供标准化 HTTP API 能力
/// </summary>
public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// 现场结账
    ///
    /// 功能：处理 MPOS 端的现场结账请求，支持多种支付方式
    /// </summary>
    public async Task<MPosSettlePayResult> SettlePay(MPosSettlePayRequest request)
    {
        // A null request is rejected before any order context is loaded.
        if (request == null)
        {
            throw new MessageException("参数错误");
        }

        // 1. 加载订单业务上下文
        var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

        // 2. 获取支付方式信息
        var paymentTypeInfo = DataCache.Instance.PaymentTypes.FirstOrDefault(p => p.PaymentPatternId == request.PaymentPatternId);
        // The pattern is matched on PaymentPatternId against the cached payment types, so an id
        // missing from the cache is rejected even if it exists elsewhere.
        if (paymentTypeInfo == null)
        {
            throw new MessageException("支付方式不存在");
        }

        // With no logged-in user the operator falls back to id 0 and an empty name. The same
        // values are also used as the authorizer for credit, deposit and deduction coupon
        // payments.
        var operatorId = ServiceContext.Current.User?.StaffId ?? 0;
        var operatorName = ServiceContext.Current.User?.DisplayName ?? "";
        // The cached numeric pattern type is cast to the enum that drives both the role switch and
        // the payment switch below.
        var paymentPatternType = (PaymentPatternType)paymentTypeInfo.PaymentPatternType;

        // 3. 权限验证
        switch (paymentPatternType)
        {
            // Each pattern maps to its own role check. Gift card, deposit and coupon patterns
            // check discount roles, and the four coupon-like patterns share one role. A pattern
            // not listed here skips the check and is only stopped by the default branch of the
            // payment switch.
            case PaymentPatternType.CashPay:
                CheckRole(Role.PosOperateType.Posorderbasepay_CashPay, "");
                break;
            case PaymentPatternType.BankPay:
                CheckRole(Role.PosOperateType.Posorderbasepay_BankPay, "");
                break;
            case PaymentPatternType.CustomPay:
                CheckRole(Role.PosOperateType.Posorderbasepay_CustomPay, "");
                break;
            case PaymentPatternType.MemberStoreValue:
                CheckRole(Role.PosOperateType.Posorderbasepay_MemberStoreValue, "");
                break;
            case PaymentPatternType.MemberScore:
                CheckRole(Role.PosOperateType.Posorderbasepay_MemberScore, "");
                break;
            case PaymentPatternType.CreditPay:
                CheckRole(Role.PosOperateType.Posorderbasepay_Credit, "");
                break;
            case PaymentPatternType.OnlinePay:
                CheckRole(Role.PosOperateType.Posorderbasepay_OnlinePay, "");
                break;
            case PaymentPatternType.GiftCardPay:
                CheckRole(Role.PosOperateType.Posorderdiscount_GiftCard, "");
                break;
            case PaymentPatternType.DepositPay:
                CheckRole(Role.PosOperateType.Posorderdiscount_Deposit, "");
                break;
            case PaymentPatternType.DeductionCouponPay:
                CheckRole(Role.PosOperateType.Posorderdiscount_DeductionCoupon, "");
                break;
            case PaymentPatternType.DeductionFreeCouponPay:
            case PaymentPatternType.PluDealCouponPay:
            case PaymentPatternType.VirtualCouponPay:
            case PaymentPatternType.GroupCouponPay:
                CheckRole(Role.PosOperateType.Posorderdiscount_Coupon, "");
                break;
        }

        // 4. 处理订单级促销活动变化
        if (!request.ClearPromoActivityIds.IsNullOrEmpty())
        {
            // The promotions are cleared before the payment switch, so the payment below runs
            // against the order with those promotions already removed.
            await consumptionService.ClearPromoByActivityId(request.ClearPromoActivityIds);
        }

        // 5. 执行结账，支持多种支付方式
        switch (paymentPatternType)
        {
            case PaymentPatternType.CashPay:
                // Cash, bank and custom payments take request.Amount as given, with
                // IsForPreparePay set to false.
                await consumptionService.CashPay(new CashPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    IsForPreparePay = false
                }, paymentTypeInfo);
                break;

            case PaymentPatternType.BankPay:
                await consumptionService.BankPay(new BankPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    IsForPreparePay = false
                }, paymentTypeInfo);
                break;

            case PaymentPatternType.CustomPay:
                await consumptionService.CustomPay(new CustomPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    IsForPreparePay = false
                }, paymentTypeInfo);
                break;

            case PaymentPatternType.CreditPay:
                // A null or non-positive creditor id is rejected. Creditor name, phone and remark
                // are passed through unchecked.
                if (request.CreditorId == null || request.CreditorId <= 0)
                {
                    throw new MessageException("请选择挂账客户");
                }

                await consumptionService.CreditPay(new CreditPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    AuthId = operatorId,
                    AuthName = operatorName,
                    CreditorId = request.CreditorId.Value,
                    CreditorName = request.CreditorName,
                    CreditorPhone = request.CreditorPhone,
                    Remark = request.Remark
                }, paymentTypeInfo);
                break;

            case PaymentPatternType.MemberStoreValue:
                // The card id sent by the device must equal the card already attached to the
                // loaded order; a missing or different card stops the payment.
                if (request.CardId == null)
                {
                    throw new MessageException("会员卡参数错误");
                }

                var memberCard = consumptionService.OrderLogic.CardInfo;
                if (memberCard == null || memberCard.CardId != request.CardId.Value)
                {
                    throw new MessageException("会员信息不匹配，请重新登录");
                }

                // After the stored-value payment the card is reloaded through ProcessCardAsync,
                // using the id of the card attached to the order.
                await consumptionService.MemberPay(new MemberCardPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    Card = memberCard
                }, paymentTypeInfo);

                // 刷新会员信息
                await ProcessCardAsync(consumptionService, memberCard.CardId);
                break;

            case PaymentPatternType.MemberScore:
                // Only a positive UsedScore passes. The card comes from the order context, and no
                // card id from the request is compared.
                if (request.UsedScore <= 0)
                {
                    throw new MessageException("积分参数错误");
                }

                var memberCardForScore = consumptionService.OrderLogic.CardInfo;
                if (memberCardForScore == null)
                {
                    throw new MessageException("会员参数错误");
                }

                await consumptionService.MemberScorePay(new MemberScorePayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    Card = memberCardForScore,
                    UsedScore = request.UsedScore
                }, paymentTypeInfo);

                // 刷新会员信息
                await ProcessCardAsync(consumptionService, memberCardForScore.CardId);
                break;

            case PaymentPatternType.DepositPay:
                // The deposit is looked up only among the deposits attached to this order, by its
                // consumption deposit id.
                if (request.ConsumptionDepositId == null || request.ConsumptionDepositId <= 0)
                {
                    throw new MessageException("请选择订金");
                }

                var deposit = consumptionService.OrderLogic.ConsumptionDeposits
                    .FirstOrDefault(d => d.Id == request.ConsumptionDepositId);

                if (deposit == null)
                {
                    throw new MessageException("订金数据不存在");
                }

                // The applied amount is the smaller of the deposit balance and the amount still
                // owed, ignoring request.Amount. For example, a balance of 500 and an obligation
                // of 320 applies 320, while a balance of 100 applies 100. Unlike the other
                // branches, no paymentTypeInfo is passed.
                await consumptionService.DepositPay(new DepositPayParamVModel
                {
                    Amount = Math.Min(deposit.BalanceAmount, consumptionService.OrderLogic.TotalObligationAmount),
                    AuthId = operatorId,
                    AuthName = operatorName,
                    DepositOrderId = deposit.DepositId,
                    DepositSerial = deposit.DepositSerial,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    ConsumptionDepositId = deposit.Id
                });
                break;

            case PaymentPatternType.DeductionCouponPay:
                // UsedCouponNum is nullable, and a null value compares false here, so null passes
                // this check and becomes 1 below.
                if (request.UsedCouponNum <= 0)
                {
                    throw new MessageException("请选择使用券数量");
                }

                // A missing CouponInfoJson is parsed as "{}", which yields an empty coupon object
                // rather than null. Amount is sent as 0 instead of request.Amount.
                var couponInfo = JsonConvert.DeserializeObject<DeductionCouponVModel>(request.CouponInfoJson ?? "{}");
                await consumptionService.DeductionCouponPay(new DeductionCouponPayParamVModel
                {
                    Amount = 0,
                    AuthId = operatorId,
                    AuthName = operatorName,
                    CouponInfo = couponInfo,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    UsedCouponNum = request.UsedCouponNum ?? 1
                }, paymentTypeInfo);
                break;

            case PaymentPatternType.GiftCardPay:
                // 购物卡支付处理
                var giftCard = JsonConvert.DeserializeObject<GiftCardVModel>(request.GiftCardJson ?? "{}");
                // Because a missing GiftCardJson is parsed as "{}", this null check only triggers
                // when the JSON text itself is null.
                if (giftCard == null)
                {
                    throw new MessageException("礼品卡参数错误");
                }

                await consumptionService.GiftCardPay(new GiftCardPayParamVModel
                {
                    Amount = request.Amount,
                    OperatorId = operatorId,
                    OperatorName = operatorName,
                    GiftCard = giftCard
                }, paymentTypeInfo);
                break;

            default:
                // Patterns without a branch end here, such as OnlinePay and the coupon types other
                // than DeductionCouponPay, even though the role switch accepted them.
                throw new MessageException($"MPOS结账暂不支持该支付方式: {paymentTypeInfo.PaymentPatternName}");
        }

        // 6. 非预览订单时刷新待处理数据
        if (request.OrderContextType != MPosOrderContextType.PreviewOrder)
        {
            // Preview orders skip FlushPending, so their payment changes stay in the loaded
            // context only.
            await FlushPending();
        }

        // 7. 获取结账结果
        return new MPosSettlePayResult
        {
            Success = true,
            OrderLogic = BuildOrderLogicResult(consumptionService),
            PayInfoId = 0,
            PaidAmount = request.Amount,
            RemainingObligationAmount = consumptionService.OrderLogic.TotalObligationAmount
        };
    }
}
