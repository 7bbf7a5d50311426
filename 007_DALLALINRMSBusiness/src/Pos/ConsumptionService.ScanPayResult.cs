/*
 * Polls a payment record every two seconds until its status differs from the status captured when
 * the scan payment started, or is no longer Paying, and then returns the fresh record. If the
 * token is cancelled first, the wait ends and null is returned.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Services
{
    public partial class ConsumptionService
    {
        /// <summary>
        /// 扫码支付结果轮询间隔
        /// </summary>
        private static readonly TimeSpan ScanPayQueryInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// 重新获取扫码支付结果：轮询支付记录，直到状态与传入的不同或不再是支付中；取消（超时）前仍在支付中时返回 null
        /// </summary>
        /// <param name="pay">支付记录（发起扫码支付时的状态）</param>
        /// <param name="cancellationToken">等待结果的取消标记</param>
        public async Task<PosConsumptionPayInfo> TryGetScanPayResult(PosConsumptionPayInfo pay, CancellationToken cancellationToken)
        {
            if (pay == null)
            {
                throw new MessageException("支付记录为空");
            }
            var business = new OrderPayBusiness();
            while (!cancellationToken.IsCancellationRequested)
            {
                var payInfo = await business.GetById(pay.Id);
                if (payInfo == null)
                {
                    throw new MessageException("支付记录不存在");
                }
                // If the passed-in status was not Paying, this condition holds on the first read,
                // so the record comes back at once without any waiting.
                if (payInfo.PayStatus != pay.PayStatus || payInfo.PayStatus != PayStatus.Paying)
                {
                    return payInfo;
                }
                try
                {
                    await Task.Delay(ScanPayQueryInterval, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // Task.Delay throws when the token is cancelled mid-wait; that is treated as a
                    // timeout, so the loop ends and null is returned instead of the exception.
                    break;
                }
            }
            return null;
        }
    }
}
