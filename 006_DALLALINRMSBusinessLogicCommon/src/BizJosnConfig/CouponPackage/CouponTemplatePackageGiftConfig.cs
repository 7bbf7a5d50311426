using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.CouponPackage;

/// <summary>
/// 券包赠送配置
/// </summary>
public class CouponTemplatePackageGiftConfig
{
    /// <summary>
    /// 券包内的优惠券
    /// </summary>
    public List<GiveCouponConfig> GiveCoupons { get; set; } = new List<GiveCouponConfig>();
}
