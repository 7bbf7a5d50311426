/*
 * Holds two background-task entry points that share DbConnectHelper.Db. BeginUploadScore sends one
 * stored score change to the cloud MemberApi and writes the outcome back onto that same
 * PosConsumptionScoreInfo row. ThirdCouponReconciliation collects local coupon payments, either
 * for one pay number or for a recent business-date window, and posts them to ThirdCouponApi. The
 * second method makes no cloud call when nothing matches.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单积分上传与三方券核对（本地服务后台任务调用）
    /// 云端接口：
    ///   member/ScoreChange                 （MemberApi.ScoreChange）
    ///   thirdCoupon/CouponReconciliation   请求 { tradeNo, coupons:[{ consumptionId, payNo, couponNo, couponName, couponCounts, paidAmount }] }
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 积分同步状态：已上传
        /// </summary>
        private const int ScoreSyncStatusUploaded = 1;

        /// <summary>
        /// 三方券核对时回看的天数（交易号为空时）
        /// </summary>
        private const int ThirdCouponReconciliationDays = 1;

        /// <summary>
        /// 上传一条消费赠送积分：ScoreData 为积分变更参数（JSON），成功后记录云端交易号、凭证号与应答，
        /// 失败时累加错误次数并记录错误信息（错误次数达到 99 后不再重试）
        /// </summary>
        public static async Task BeginUploadScore(PosConsumptionScoreInfo item)
        {
            var db = DbConnectHelper.Db;
            // The id is copied into a local so the Where expressions below compare against a plain
            // value.
            var id = item.Id;
            try
            {
                // A ScoreData string that fails to deserialize throws here, so it lands in the
                // catch block and is counted as an error like a failed cloud call.
                var param = JsonConvert.DeserializeObject<MemberCardScoreChangeParamModel>(item.ScoreData);
                var result = await new MemberApi().ScoreChange(true, param);
                var successResult = JsonConvert.SerializeObject(result);
                // A null result still marks the row uploaded, with empty trade and voucher
                // numbers; SuccessResult then holds the JSON text "null".
                var tradeNo = result?.TradeNo ?? string.Empty;
                var voucherNo = result?.VoucherNo ?? string.Empty;
                // The success update clears ErrMsg but leaves ErrTimes as it was.
                await db.Updateable<PosConsumptionScoreInfo>()
                    .SetColumns(t => new PosConsumptionScoreInfo { SyncStatus = ScoreSyncStatusUploaded, TradeNo = tradeNo, VoucherNo = voucherNo, SuccessResult = successResult, ErrMsg = "" })
                    .Where(t => t.Id == id)
                    .ExecuteCommandAsync();
            }
            catch (Exception ex)
            {
                LogUtil.Error($"上传消费积分失败：{item.ConsumptionId}", ex);
                // The count comes from the in-memory item, not a fresh read, so a row loaded with
                // ErrTimes 2 is written back as 3.
                var errTimes = item.ErrTimes + 1;
                var errMsg = ex.Message;
                await db.Updateable<PosConsumptionScoreInfo>()
                    .SetColumns(t => new PosConsumptionScoreInfo { ErrTimes = errTimes, ErrMsg = errMsg })
                    .Where(t => t.Id == id)
                    .ExecuteCommandAsync();
            }
        }

        /// <summary>
        /// 三方券核对：把本地的券支付记录（指定交易号的，或交易号为空时最近一天的）交给云端，
        /// 由云端与平台核销记录核对
        /// </summary>
        public static async Task ThirdCouponReconciliation(string tradeNo = null)
        {
            var db = DbConnectHelper.Db;
            // The filter below compares against beginTime.Date, so one day back reaches midnight
            // of the previous day; business dates of yesterday and today both match.
            var beginTime = DateTime.Now.AddDays(-ThirdCouponReconciliationDays);
            // Only rows with a non-empty CouponNo are sent. A given tradeNo matches PayNo exactly
            // with no date limit, and a blank one applies only the date window.
            var pays = await db.Queryable<PosConsumptionPayInfo>()
                .Where(t => t.CouponNo != null && t.CouponNo != "")
                .WhereIF(!tradeNo.IsNullOrWhiteSpace(), t => t.PayNo == tradeNo)
                .WhereIF(tradeNo.IsNullOrWhiteSpace(), t => t.BusinessDate >= beginTime.Date)
                .ToListAsync();
            // An empty result skips the cloud call entirely.
            if (pays.Count == 0) return;

            // The anonymous properties use the camelCase names of the cloud request body, and
            // tradeNo is passed through even when it is null or blank.
            await new ThirdCouponApi().CouponReconciliation(tradeNo, pays.Select(t => new
            {
                consumptionId = t.ConsumptionId,
                payNo = t.PayNo,
                couponNo = t.CouponNo,
                couponName = t.CouponName,
                couponCounts = t.CouponCounts,
                paidAmount = t.PaidAmount,
            }).ToList<object>());
        }
    }
}
