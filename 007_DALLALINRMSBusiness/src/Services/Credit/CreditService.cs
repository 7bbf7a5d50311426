/*
 * Front-end service for credit customers and credit repayments, with all data stored through the
 * cloud CreditApi. Each write call validates its arguments and fills missing operator,
 * organisation and amount fields from ShopConfig and the current ServiceContext. Payment-type
 * calls also go through DepositService.FillPaymentParam with the repayment business type, which
 * gives them a trade number with that type's prefix. The search methods pass that trade number to
 * DepositService.PollUntilSettledAsync through a small wrapper, so they share its 2-second
 * interval and 60-second limit.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.Business.Services.Credit
{
    /// <summary>
    /// 挂账业务：挂账客户保存、还款支付与结果查询、还款撤销与结果查询（数据保存在云端）
    /// </summary>
    public class CreditService
    {
        private readonly CreditApi _api = new CreditApi();

        /// <summary>
        /// 保存挂账客户（新增或修改），返回客户Id（大于 0 为成功）
        /// </summary>
        public async Task<long> CreditCustomerSaveAsync(CreditCustomerSaveModel model)
        {
            if (model == null)
            {
                throw new MessageException("参数错误");
            }
            if (model.Name.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入客户名称");
            }
            if (model.CreditLimitAmount < 0)
            {
                throw new MessageException("挂账额度不能小于0");
            }
            // Zero means "not set", so the current shop's OrgId is used.
            if (model.OperOrgId == 0)
            {
                model.OperOrgId = ShopConfig.Instance.OrgId;
            }
            if (model.OperUserId == 0)
            {
                // With no current user this stays 0.
                model.OperUserId = ServiceContext.Current?.User?.StaffId ?? 0;
            }
            return await _api.CreditCustomerSaveAsync(model);
        }

        /// <summary>
        /// 挂账还款支付：还款金额 = 实收 + 优惠；返回支付结果（PayStatus 为 Success 时成功）
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentPayAsync(CreditRepaymentPayParamModel param)
        {
            if (param == null || param.CreditCustomerId <= 0)
            {
                throw new MessageException("参数错误");
            }
            if (param.RepaymentAmount <= 0)
            {
                throw new MessageException("还款金额必需大于0");
            }
            // Repayment against specific orders needs at least one order id. Other repayment types
            // are sent without any.
            if (param.RepaymentType == RepaymentType.回收订单 && (param.CreditOrderIds == null || param.CreditOrderIds.Count == 0))
            {
                throw new MessageException("请选择要还款的挂账单");
            }
            // OperationAmount falls back to the total repayment, while PayActualAmount below falls
            // back to ActualAmount, the amount actually collected.
            if (param.OperationAmount <= 0)
            {
                param.OperationAmount = param.RepaymentAmount;
            }
            if (param.PayActualAmount <= 0)
            {
                param.PayActualAmount = param.ActualAmount;
            }
            // Mutates param so the caller can read the generated TradeNo and pass it to
            // CreditRepaymentPaySearchAsync.
            DepositService.FillPaymentParam(param, BusinessType.挂账还款);
            LogUtil.Info($"挂账还款：客户 {param.CreditCustomerId}，交易号 {param.TradeNo}，还款 {param.RepaymentAmount}（实收 {param.ActualAmount}，优惠 {param.DiscountAmount}）");
            // A null reply is turned into an exception, so callers always get a non-null result or
            // an exception.
            return await _api.CreditRepaymentPayAsync(param) ?? throw new MessageException("还款失败：云端无应答");
        }

        /// <summary>
        /// 按交易号轮询还款支付结果，直到不再是支付中、被取消（抛出 OperationCanceledException）或超时
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentPaySearchAsync(string tradeNo, CancellationToken cancellationToken = default)
        {
            return await SearchAsync(tradeNo, _api.CreditRepaymentPaySearchAsync, "未查询到还款记录", cancellationToken);
        }

        /// <summary>
        /// 还款撤销（退回还款）；返回撤销结果（PayStatus 为 Reversed 时已撤销）
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentReserveAsync(RepaymentReverseParamModel param)
        {
            if (param == null || param.CreditRepaymentOrderId <= 0)
            {
                throw new MessageException("参数错误");
            }
            // Zero means "not set", so the current staff id is used when there is a user.
            if (param.CreatedBy == 0)
            {
                param.CreatedBy = ServiceContext.Current?.User?.StaffId ?? 0;
            }
            // Uses the same repayment business type as the payment, so a reversal's generated
            // trade number has the same prefix as the repayment's.
            DepositService.FillPaymentParam(param, BusinessType.挂账还款);
            LogUtil.Info($"还款撤销：还款单 {param.CreditRepaymentOrderId}，交易号 {param.TradeNo}");
            return await _api.CreditRepaymentReverseAsync(param) ?? throw new MessageException("还款撤销失败：云端无应答");
        }

        /// <summary>
        /// 按交易号轮询还款撤销结果，直到不再是处理中或超时
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentReserveSearchAsync(string tradeNo)
        {
            // No token is passed, so this poll ends only on a settled status, a thrown exception
            // or the timeout.
            return await SearchAsync(tradeNo, _api.CreditRepaymentReverseSearchAsync, "未查询到还款撤销记录");
        }

        /// <summary>
        /// Pins the generic poller to the repayment response type and its PayStatus, so every
        /// search in this class shares one polling behaviour.
        /// </summary>
        private static Task<CreditRepaymentResponseModel> SearchAsync(string tradeNo, Func<string, Task<CreditRepaymentResponseModel>> search, string notFound, CancellationToken cancellationToken = default)
        {
            return DepositService.PollUntilSettledAsync(tradeNo, search, t => t.PayStatus, notFound, cancellationToken);
        }
    }
}
