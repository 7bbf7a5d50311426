using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 常用的优惠筛选与取值方法（供 Where/Select 直接传入方法组）
/// </summary>
public sealed class DelegateCache
{
    /// <summary>
    /// 消费单优惠的筛选与取值
    /// </summary>
    public static readonly DelegateCache Instance2 = new DelegateCache();

    private DelegateCache()
    {
    }

    /// <summary>
    /// 是否为券优惠（优惠券或会员券，与 ConsumptionLogic.HasUsedCouponPromo 一致）
    /// </summary>
    public bool IsCouponPromo(ConsumptionPromoData promo)
    {
        return promo != null && (promo.PromoType == OrderPromoType.Coupon || promo.PromoType == OrderPromoType.MemberCoupon);
    }

    /// <summary>
    /// 优惠使用的券Id
    /// </summary>
    public long GetPromoCouponId(ConsumptionPromoData promo)
    {
        return promo?.CouponId ?? 0;
    }
}
