/*
 * Handles deposit payments, refunds, transfers and binding to a consumption record, all through
 * the cloud deposit API. Each write operation checks its arguments and derives any missing
 * amounts. It then calls FillPaymentParam to add the trade number, business type, terminal and
 * business date, and sends one request, turning a null reply into a MessageException. The caller
 * keeps the trade number from the returned or mutated parameter and passes it to the matching
 * search method. That method uses PollUntilSettledAsync to query repeatedly until the status is
 * settled. CreditService reuses FillPaymentParam and PollUntilSettledAsync as static helpers.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace DALLALIN.RMS.Business.Services.Booking
{
    /// <summary>
    /// 订金业务：收款、收款结果查询、退款（多退）、退款结果查询、转结、绑定消费单。
    /// 订金单保存在云端，本地只在消费单上记录使用的订金（ConsumptionService.CreateConsumptionDeposit）。
    /// </summary>
    public class DepositService
    {
        /// <summary>
        /// 查询支付/退款结果的间隔
        /// </summary>
        private static readonly TimeSpan SearchInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// 查询支付/退款结果的最长时间
        /// </summary>
        private static readonly TimeSpan SearchTimeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Stateless API client created once per service instance and used for every cloud call
        /// below.
        /// </summary>
        private readonly DepositApi _api = new DepositApi();

        /// <summary>
        /// 订金收款：补齐交易号、终端、营业日等支付参数后提交云端，返回订金单（Status 为 Paid 时收款成功）
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositOrderPayAsync(DepositOrderCreateModel param)
        {
            if (param == null)
            {
                throw new MessageException("参数错误");
            }
            // Amounts fall back on each other, so a caller can send only ReceiveAmount. For
            // example, ReceiveAmount 100 with the others 0 gives OperationAmount 100, then
            // PayActualAmount 100, and ReceiveAmount stays 100.
            if (param.OperationAmount <= 0)
            {
                param.OperationAmount = param.ReceiveAmount;
            }
            // Checked again after the fallback, because ReceiveAmount may also be 0 or negative.
            if (param.OperationAmount <= 0)
            {
                throw new MessageException("支付金额必需大于0");
            }
            if (param.PayActualAmount <= 0)
            {
                param.PayActualAmount = param.OperationAmount;
            }
            if (param.ReceiveAmount <= 0)
            {
                param.ReceiveAmount = param.OperationAmount;
            }
            // Mutates param, so the generated TradeNo is visible to the caller afterwards and can
            // be passed to DepositOrderPaySearchAsync.
            FillPaymentParam(param, BusinessType.订金管理);

            LogUtil.Info($"订金收款：交易号 {param.TradeNo}，金额 {param.OperationAmount}，支付方式 {param.PaymentPatternName}");
            var result = await _api.DepositOrderPayAsync(param);
            if (result == null)
            {
                throw new MessageException("订金收款失败：云端无应答");
            }
            return result;
        }

        /// <summary>
        /// 按交易号轮询订金收款结果，直到不再是支付中、被取消或超时；超时仍无结果时返回最后一次的结果
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositOrderPaySearchAsync(string tradeNo, CancellationTokenSource cancellationToken = null)
        {
            // A null token source becomes CancellationToken.None, so polling then stops only when
            // the status settles or the 60-second limit passes.
            return await PollUntilSettledAsync(tradeNo, _api.DepositPaySearchAsync, t => t.PayStatus, "未查询到订金收款记录", cancellationToken?.Token ?? CancellationToken.None);
        }

        /// <summary>
        /// 订金退款：RefundAmount 退还给客户，TransferAmount 转结（不退钱）；返回退款结果（PayStatus）
        /// </summary>
        public async Task<DepositRefundResponseModel> DepositOrderRefundAsync(DepositOrderRefundParamModel param)
        {
            // The deposit can be identified either by BusinessId or by DepositSerial; one of the
            // two is enough.
            if (param == null || (param.BusinessId <= 0 && param.DepositSerial.IsNullOrWhiteSpace()))
            {
                throw new MessageException("参数错误");
            }
            // Each part may be zero, but neither may be negative and the sum must be positive. For
            // example, refund 30 with transfer 0 passes, while 0 and 0 is rejected.
            if (param.RefundAmount < 0 || param.TransferAmount < 0 || param.RefundAmount + param.TransferAmount <= 0)
            {
                throw new MessageException("退款金额必需大于0");
            }
            if (param.OperationAmount <= 0)
            {
                // For example, RefundAmount 30 and TransferAmount 20 give OperationAmount 50 when
                // the caller left it unset.
                param.OperationAmount = param.RefundAmount + param.TransferAmount;
            }
            FillPaymentParam(param, BusinessType.订金管理);

            LogUtil.Info($"订金退款：订金单 {param.BusinessId}，交易号 {param.TradeNo}，退款 {param.RefundAmount}，转结 {param.TransferAmount}");
            var result = await _api.DepositOrderRefundAsync(param);
            if (result == null)
            {
                throw new MessageException("订金退款失败：云端无应答");
            }
            return result;
        }

        /// <summary>
        /// 按交易号轮询订金退款结果，直到不再是处理中、被取消或超时
        /// </summary>
        public async Task<DepositRefundResponseModel> DepositOrderRefundSearchAsync(string tradeNo, CancellationTokenSource cancellationToken = null)
        {
            return await PollUntilSettledAsync(tradeNo, _api.DepositRefundSearchAsync, t => t.PayStatus, "未查询到订金退款记录", cancellationToken?.Token ?? CancellationToken.None);
        }

        /// <summary>
        /// 订金转结：把订金单剩余金额（TransferAmount）转出，返回转结后的订金单
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositOrderTransferAsync(DepositOrderTransferParamModel param)
        {
            if (param == null || param.DepositOrderId <= 0)
            {
                throw new MessageException("参数错误");
            }
            if (param.TransferAmount <= 0)
            {
                throw new MessageException("转结金额必需大于0");
            }
            // An unset date is replaced with the wall-clock date, not with the cached business
            // date that FillPaymentParam uses.
            if (param.BusinessDate == default)
            {
                param.BusinessDate = DateTime.Now;
            }
            LogUtil.Info($"订金转结：订金单 {param.DepositOrderId}，金额 {param.TransferAmount}");
            var result = await _api.DepositOrderTransferAsync(param);
            if (result == null)
            {
                throw new MessageException("订金转结失败：云端无应答");
            }
            return result;
        }

        /// <summary>
        /// 订金单绑定到消费单（IsBindConsumption 为 0 时表示使用时关联，不锁定订金单）
        /// </summary>
        public async Task DepositBindConsumption(DepositBindConsumptionParamModel param)
        {
            if (param == null || param.DepositOrderId <= 0 || param.ConsumptionId <= 0)
            {
                throw new MessageException("参数错误");
            }
            // The API reports success as a bool, so a false reply becomes an exception and the
            // method only returns on success.
            if (!await _api.DepositBindConsumptionAsync(param))
            {
                throw new MessageException("订金单绑定消费单失败");
            }
        }

        /// <summary>
        /// 补齐支付参数：交易号、业务类型、终端、营业日
        /// </summary>
        internal static void FillPaymentParam(BasePaymentParamModel param, BusinessType businessType)
        {
            // A caller-supplied trade number is kept, so calling again with the same parameter
            // object reuses the trade number generated the first time. A new one is the business
            // type's integer value, the shop code and a snowflake id joined with no separator.
            if (param.TradeNo.IsNullOrWhiteSpace())
            {
                param.TradeNo = $"{(int)businessType}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";
            }
            if (param.BusinessType == default)
            {
                param.BusinessType = businessType;
            }
            // With no current service context or terminal, TerminalType and TerminalId keep
            // whatever the caller set.
            var terminal = ServiceContext.Current?.RequestTerminal;
            if (param.TerminalType == default && terminal != null)
            {
                param.TerminalType = terminal.TerminalType;
            }
            if (param.TerminalId == 0 && terminal != null)
            {
                param.TerminalId = terminal.DeviceId;
            }
            if (param.BusinessDate == default)
            {
                param.BusinessDate = DataCache.Instance.CurrentBusinessDate;
            }
        }

        /// <summary>
        /// 按交易号轮询结果，直到不再是支付中、被取消或超时；超时仍无结果时返回最后一次的结果，一直无结果时抛出 notFound
        /// </summary>
        internal static async Task<T> PollUntilSettledAsync<T>(string tradeNo, Func<string, Task<T>> search, Func<T, PayStatus> status, string notFound, CancellationToken token = default) where T : class
        {
            if (tradeNo.IsNullOrWhiteSpace())
            {
                throw new MessageException("交易号为空");
            }
            // The deadline is measured from the first call. With a 2-second delay and a 60-second
            // limit this gives roughly 30 searches, and the last one happens at or after the
            // deadline.
            var deadline = DateTime.Now + SearchTimeout;
            T result;
            while (true)
            {
                // Cancellation is checked before each search. The delay below also observes the
                // token, so cancelling surfaces as an OperationCanceledException rather than a
                // result.
                token.ThrowIfCancellationRequested();
                result = await search(tradeNo);
                // Stops on the first non-null result whose status is no longer pending. At the
                // deadline it stops with whatever came last, even if that status is still pending.
                if ((result != null && !IsPaying(status(result))) || DateTime.Now >= deadline)
                {
                    break;
                }
                await Task.Delay(SearchInterval, token);
            }
            // Null here means every search up to the deadline returned nothing.
            return result ?? throw new MessageException(notFound);
        }

        /// <summary>
        /// 结果仍未确定（支付中、待支付、待确认）
        /// </summary>
        internal static bool IsPaying(PayStatus status)
        {
            // Any status outside these four counts as final, including success, failure and
            // reversal.
            return status == PayStatus.Paying || status == PayStatus.WaitPaying || status == PayStatus.PayTiming || status == PayStatus.WaitforConfirm;
        }
    }
}
