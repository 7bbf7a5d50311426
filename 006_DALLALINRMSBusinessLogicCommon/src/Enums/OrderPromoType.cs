using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 消费单优惠的类别（pos_consumption_promo.promo_type）
/// </summary>
public enum OrderPromoType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 营销活动（类别折、菜品折、特价、会员日、会员价、满减）
    /// </summary>
    [Description("活动优惠")]
    PromoActivity = 1,

    /// <summary>
    /// 营销活动（同 PromoActivity）
    /// </summary>
    [Description("活动优惠")]
    PromotionActivity = PromoActivity,

    /// <summary>
    /// 优惠券
    /// </summary>
    [Description("优惠券")]
    Coupon = 2,

    /// <summary>
    /// 优惠券（同 Coupon）
    /// </summary>
    [Description("优惠券")]
    优惠券 = Coupon,

    /// <summary>
    /// 会员券（同 Coupon：会员的券在选券与扫券中都按优惠券读取）
    /// </summary>
    [Description("会员券")]
    MemberCoupon = Coupon,

    /// <summary>
    /// 手动优惠（手动折扣、减价、赠送、免单、抹零）
    /// </summary>
    [Description("手动优惠")]
    Manual = 4,

    /// <summary>
    /// 桌台限制（最低消费等）
    /// </summary>
    [Description("桌台限制")]
    TableLimit = 5,
}
