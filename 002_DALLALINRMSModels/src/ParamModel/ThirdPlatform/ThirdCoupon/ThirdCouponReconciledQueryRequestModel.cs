namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon
{
    /// <summary>
    /// 查询第三方核销成功入参
    /// </summary>
    public class ThirdCouponReconciledQueryRequestModel
    {
        /// <summary>
        /// 第三方交易号集合
        /// </summary>
        public List<string> TradeNos { get; set; }
    }
}
