/*
 * Sends the locally recorded coupon payments of one trade to the cloud for cross-checking.
 */
namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 三方券：券支付记录核对
    /// </summary>
    public partial class ThirdCouponApi
    {
        /// <summary>
        /// 提交本地券支付记录给云端核对（thirdCoupon/CouponReconciliation）
        /// </summary>
        public async Task CouponReconciliation(string tradeNo, List<object> coupons)
        {
            // The reply is read as object and discarded; the task only signals completion.
            await PostAsync<object>("thirdCoupon/CouponReconciliation", new { tradeNo, coupons });
        }
    }
}
