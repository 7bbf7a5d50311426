using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

/// <summary>
/// 菜品券
/// </summary>
public class GoodsCouponVModel : BaseCouponVModel
{
    /// <summary>
    /// 优惠规则
    /// </summary>
    public CouponGoodPreferentialRuleConfig PromoRuleVm { get; set; }

    /// <summary>
    /// 本单已使用次数（次票券）
    /// </summary>
    public int CurrentUsedNum { get; set; }
}
