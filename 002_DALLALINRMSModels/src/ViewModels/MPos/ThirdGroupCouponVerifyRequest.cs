using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Request to verify a third-party coupon; UsedCouponNum defaults to 1 and OrderContextType
    /// defaults to Restaurant when the client omits them.
    /// </summary>
    public class ThirdGroupCouponVerifyRequest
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
        /// 支付方式模式Id
        /// </summary>
        public long PaymentPatternId { get; set; }
        /// <summary>
        /// 优惠券对应的三方类型
        /// <para>5饿了么</para>
        /// <para>6美团</para>
        /// <para>7美团快驴</para>
        /// </summary>
        public ThirdPlatformType ThirdPlatformType { get; set; }
        /// <summary>
        /// 可用券数量
        /// </summary>
        public int AvailableNum { get; set; }
        /// <summary>
        /// 作废券码列表
        /// </summary>
        public List<string> CouponCodes { get; set; }
        /// <summary>
        /// 实际使用券数（兼容单码多次核销）
        /// </summary>
        public int UsedCouponNum { get; set; } = 1;
        /// <summary>
        /// 模版数据
        /// </summary>
        public ThirdCouponTemplateVModel ThirdCouponTemplateVModel { get; set; }
        /// <summary>
        /// 核销请求ID
        /// <para>核销缓存标识</para>
        /// </summary>
        public string VerifyRequestId { get; set; }
        /// <summary>
        /// 订单上下文类型
        /// <para>0门店 1零售</para>
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }
}
