using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Request to prepare a third-party group-buy coupon against a consumption before it is
    /// verified.
    /// </summary>
    public class ThirdGroupCouponPrepareRequest
    {
        /// <summary>
        /// 商品消费Id
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 三方券唯一标识
        /// </summary>
        public string CouponCode { get; set; }
        /// <summary>
        /// 优惠券对应的三方类型
        /// <para>5饿了么</para>
        /// <para>6美团</para>
        /// <para>7美团快驴</para>
        /// </summary>
        public ThirdPlatformType ThirdPlatformType { get; set; }
    }
}
