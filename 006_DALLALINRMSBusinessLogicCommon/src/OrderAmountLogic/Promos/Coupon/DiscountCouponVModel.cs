using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

/// <summary>
/// 折扣券
/// </summary>
public class DiscountCouponVModel : BaseCouponVModel
{
    /// <summary>
    /// 优惠规则
    /// </summary>
    public CouponDiscountPreferentialRuleConfig PromoRuleVm { get; set; }
}
