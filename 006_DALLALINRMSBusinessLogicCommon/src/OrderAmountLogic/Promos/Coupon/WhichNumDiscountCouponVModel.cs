using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

/// <summary>
/// 第几件折扣券
/// </summary>
public class WhichNumDiscountCouponVModel : BaseCouponVModel
{
    /// <summary>
    /// 优惠规则
    /// </summary>
    public CouponWhichNumDiscountPreferentialRuleConfig PromoRuleVm { get; set; }
}
