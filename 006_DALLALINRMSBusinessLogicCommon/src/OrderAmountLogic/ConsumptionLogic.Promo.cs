/*
 * Reads ConsumptionPromos, the promotions already applied to this consumption, to build the
 * checkout summary and answer used-or-not and count questions; a null list always counts as empty.
 * The activity checks and conflict lists elsewhere in the class rely on these queries.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：已用优惠的查询与汇总
/// </summary>
public partial class ConsumptionLogic
{
    /// <summary>
    /// 结账时的优惠汇总：同一优惠编码、活动、名称的优惠合并为一条（金额、数量相加），金额为 0 的不列出
    /// </summary>
    public List<ConsumptionPromoData> GetSettlePromoSummary()
    {
        // Rows are grouped by PromoCode, ActivityId, ActivityName and CouponId. Id, PromoType,
        // PromoId and ExtraInfo come from each group's first row, and amount, quantity and
        // CurrentUseNum are summed. Example: two rows of one coupon for 8 and 12 become one row of
        // 20.
        return (ConsumptionPromos ?? new List<ConsumptionPromoData>())
            .GroupBy(t => new { t.PromoCode, t.ActivityId, t.ActivityName, t.CouponId })
            .Select(g =>
            {
                var first = g.First();
                return new ConsumptionPromoData
                {
                    Id = first.Id,
                    ActivityId = first.ActivityId,
                    ActivityName = string.IsNullOrWhiteSpace(first.ActivityName) ? GetPromoName(first.PromoCode) : first.ActivityName,
                    PromoCode = first.PromoCode,
                    PromoType = first.PromoType,
                    PromoId = first.PromoId,
                    CouponId = first.CouponId,
                    ExtraInfo = first.ExtraInfo,
                    TotalPromoAmount = g.Sum(t => t.TotalPromoAmount),
                    Quantity = g.Sum(t => t.Quantity),
                    CurrentUseNum = g.Sum(t => t.CurrentUseNum)
                };
            })
            .Where(t => t.TotalPromoAmount != 0)
            .ToList();
    }

    /// <summary>
    /// 活动是否已使用
    /// </summary>
    public bool IsPromoActivityUsed(long activityId)
    {
        // Only PromoActivity rows count, so a coupon row with the same ActivityId does not mark
        // the activity as used.
        return (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Any(t => t.ActivityId == activityId && t.PromoType == OrderPromoType.PromoActivity);
    }

    /// <summary>
    /// 已使用的活动数
    /// </summary>
    public int PromoActivityUsedCount()
    {
        // Counts distinct ActivityId values, so an activity spread over several items counts once.
        return (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Where(t => t.PromoType == OrderPromoType.PromoActivity).Select(t => t.ActivityId).Distinct().Count();
    }

    /// <summary>
    /// 已使用的券数（优惠券与会员券，按券去重）
    /// </summary>
    public int HasUsedCouponPromo()
    {
        // Returns a count, not a flag, and callers test it with > 0; rows sharing a CouponId count
        // once.
        return (ConsumptionPromos ?? new List<ConsumptionPromoData>())
            .Where(t => t.PromoType == OrderPromoType.Coupon || t.PromoType == OrderPromoType.MemberCoupon)
            .Select(t => t.CouponId).Distinct().Count();
    }

    /// <summary>
    /// 是否使用了会员价
    /// </summary>
    public bool HasUseMemberPriceActivity() => (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Any(t => t.PromoCode == PromotionCode.MemberPrice);

    /// <summary>
    /// 是否使用了会员日
    /// </summary>
    public bool HasUseMemberDayActivity() => (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Any(t => t.PromoCode == PromotionCode.MemberDay);

    /// <summary>
    /// 是否有整单手动折扣或减价
    /// </summary>
    public bool ExistsWholeOderManualDiscount() => (ConsumptionPromos ?? new List<ConsumptionPromoData>())
        .Any(t => t.PromoCode == PromotionCode.ManualOrderDiscountRate || t.PromoCode == PromotionCode.ManualOrderDiscountAmount);
}
