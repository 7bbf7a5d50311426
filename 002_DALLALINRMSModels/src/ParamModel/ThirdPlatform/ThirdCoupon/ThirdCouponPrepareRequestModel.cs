using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon
{
    /// <summary>
    /// 第三方券准核销入参
    /// </summary>
    public class ThirdCouponPrepareRequestModel
    {
        /// <summary>
        /// 第三方平台类型 7-美团 25-抖音...
        /// </summary>
        public ThirdPlatformType ThirdPlatformType { get; set; }

        /// <summary>
        /// 核销券码
        /// </summary>
        public string CouponCode { get; set; }
    }
}
