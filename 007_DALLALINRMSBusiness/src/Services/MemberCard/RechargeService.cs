/*
 * Validates and completes requests for member card recharge, physical card sale with recharge, and
 * recharge refund, then sends them to the member API. A null reply is turned into a message
 * exception. Recharge and card sale share CheckRechargeParam, which fills the amount fields from
 * one another, applies the no-gift option and lets DepositService fill in payment details. Refund
 * runs its own checks and then calls the same payment filler with the member recharge business
 * type. Every call logs its card or order, its trade number and its amounts before the remote
 * call.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.Business.Services.MemberCard
{
    /// <summary>
    /// 会员卡充值：充值支付、实体卡售卡并充值、充值退款（数据保存在云端）
    /// </summary>
    public class RechargeService
    {
        /// <summary>
        /// One API object is created per service instance and reused by all three operations.
        /// </summary>
        private readonly MemberApi _api = new MemberApi();

        /// <summary>
        /// 会员卡充值支付；返回充值单（ExecuteStatus 为 2 时支付成功，否则 ExecuteErrorMsg 为原因）
        /// </summary>
        public async Task<MemberCardRechargeResponse> OrderPayAsync(MemberRechargeParamModel param)
        {
            // Validation changes the parameter in place, so the log line and the API call both see
            // the completed amounts.
            CheckRechargeParam(param);
            LogUtil.Info($"会员充值：卡 {param.CardId}，交易号 {param.TradeNo}，充值 {param.Amount}，赠送 {param.GiftAmount}/{param.GiftScore}");
            // A null reply becomes an exception, so callers always get a non-null result. They
            // must still check ExecuteStatus.
            return await _api.RechargeOrderPay(param) ?? throw new MessageException("充值失败：云端无应答");
        }

        /// <summary>
        /// 实体卡售卡并充值（工本费 NominalFee 一并收取）；返回充值单（ExecuteStatus 为 2 时成功）
        /// </summary>
        public async Task<MemberCardRechargeResponse> PhysicalCardSaleAndRecahrgeAsync(MemberRechargeParamModel param)
        {
            // The sale flag lets a card be sold with zero recharge amount.
            CheckRechargeParam(param, true);
            if (param.NominalFee < 0)
            {
                throw new MessageException("工本费不能小于0");
            }
            // Set after validation, so this request always goes out as a card opening whatever the
            // caller sent.
            param.IsOpenCard = true;
            LogUtil.Info($"实体卡售卡充值：卡 {param.CardId}，交易号 {param.TradeNo}，充值 {param.Amount}，工本费 {param.NominalFee}");
            return await _api.PhysicalCardSaleAndRecharge(param) ?? throw new MessageException("售卡失败：云端无应答");
        }

        /// <summary>
        /// 充值退款：整单退（IsRefundAllAmount）或按本金/赠送金额/积分部分退
        /// </summary>
        public async Task<MemberCardRechargeResponse> OrderRefundAsync(RevokeCardRechargeParam param)
        {
            // Either a voucher number or a positive order id identifies the recharge to refund.
            if (param == null || (param.VoucherNo.IsNullOrWhiteSpace() && param.OrderId <= 0))
            {
                throw new MessageException("参数错误");
            }
            // Unless this is a full refund, at least one of principal, gift amount or score must
            // be positive.
            if (!param.IsRefundAllAmount && param.SelfAmount <= 0 && param.GiveAmount <= 0 && param.RefundScore <= 0)
            {
                throw new MessageException("请输入退款金额");
            }
            // Runs after the positive check. For example, SelfAmount -5 with GiveAmount 10 passes
            // the previous check and is rejected here.
            if (param.SelfAmount < 0 || param.GiveAmount < 0 || param.RefundScore < 0)
            {
                throw new MessageException("退款金额不能小于0");
            }
            // The defaults chain from the principal. For example, SelfAmount 50 and GiveAmount 10
            // with nothing else set give RefundAmount 50 and OperationAmount 50, so the gift
            // amount is not included.
            if (param.RefundAmount <= 0)
            {
                param.RefundAmount = param.SelfAmount;
            }
            if (param.OperationAmount <= 0)
            {
                param.OperationAmount = param.RefundAmount;
            }
            // Payment details are filled only after the amounts are settled.
            DepositService.FillPaymentParam(param, BusinessType.MemberRecharge);
            LogUtil.Info($"充值退款：充值单 {param.OrderId}/{param.VoucherNo}，交易号 {param.TradeNo}");
            return await _api.RechargeOrderRefund(param) ?? throw new MessageException("充值退款失败：云端无应答");
        }

        /// <summary>
        /// 校验并补全充值参数；售卡（isSaleCard）可以只售卡不充值，充值金额为 0
        /// </summary>
        private static void CheckRechargeParam(MemberRechargeParamModel param, bool isSaleCard = false)
        {
            if (param == null || param.CardId <= 0)
            {
                throw new MessageException("参数错误");
            }
            // A recharge needs either Amount or OperationAmount above zero. Card sale skips this
            // check.
            if (param.Amount <= 0 && param.OperationAmount <= 0 && !isSaleCard)
            {
                throw new MessageException("充值金额必需大于0");
            }
            // The amount fields fill each other. For example, Amount 100 with the rest 0 ends with
            // all three at 100. A card sale with all of them 0 keeps all at 0.
            if (param.Amount <= 0)
            {
                param.Amount = param.OperationAmount;
            }
            if (param.OperationAmount <= 0)
            {
                param.OperationAmount = param.Amount;
            }
            if (param.PayActualAmount <= 0)
            {
                param.PayActualAmount = param.OperationAmount;
            }
            // Negative gifts are rejected even when IsNoGift would clear them a moment later.
            if (param.GiftAmount < 0 || param.GiftScore < 0)
            {
                throw new MessageException("赠送金额或积分不能小于0");
            }
            // The no-gift option discards gift amount, gift score and the whole give list.
            if (param.IsNoGift)
            {
                param.GiftAmount = 0;
                param.GiftScore = 0;
                param.GiveList = new List<CardRechargeGiveParamModel>();
            }
            // An unset business type is treated as a stored value recharge.
            DepositService.FillPaymentParam(param, param.BusinessType == default ? BusinessType.StoredValueRecharge : param.BusinessType);
        }
    }
}
