using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 优惠码（优惠来源）
/// </summary>
public enum PromotionCode
{
    /// <summary>
    /// 类别折
    /// </summary>
    [Description("类别折")]
    CategoryDiscount = 1,

    /// <summary>
    /// 菜品折
    /// </summary>
    [Description("菜品折")]
    DishDiscount = 2,

    /// <summary>
    /// 整单折扣
    /// </summary>
    [Description("整单折扣")]
    WholeOrderDiscount = 3,

    /// <summary>
    /// 特价优惠
    /// </summary>
    [Description("特价优惠")]
    SpecialPrice = 4,

    /// <summary>
    /// 会员日
    /// </summary>
    [Description("会员日")]
    MemberDay = 5,

    /// <summary>
    /// 会员价
    /// </summary>
    [Description("会员价")]
    MemberPrice = 6,

    /// <summary>
    /// 优惠券
    /// </summary>
    [Description("优惠券")]
    Coupon = 7,

    /// <summary>
    /// 会员券
    /// </summary>
    [Description("会员券")]
    MemberCoupon = 8,

    /// <summary>
    /// 单品减价
    /// </summary>
    [Description("单品减价")]
    ItemDiscReducePrice = 9,

    /// <summary>
    /// 单品手动折扣
    /// </summary>
    [Description("单品手动折扣")]
    ItemManualDiscount = 10,

    /// <summary>
    /// 单品手动券
    /// </summary>
    [Description("单品手动券")]
    ItemManualCoupon = 11,

    /// <summary>
    /// 手动折扣
    /// </summary>
    [Description("手动折扣")]
    UserDiscount = 12,

    /// <summary>
    /// 多重折扣
    /// </summary>
    [Description("多重折扣")]
    UserMultiDiscount = 13,

    /// <summary>
    /// 整单手动折扣
    /// </summary>
    [Description("整单手动折扣")]
    ManualOrderDiscountRate = 14,

    /// <summary>
    /// 整单手动减价
    /// </summary>
    [Description("整单手动减价")]
    ManualOrderDiscountAmount = 15,

    /// <summary>
    /// 手动免单
    /// </summary>
    [Description("手动免单")]
    ManualFreeOrderAmountPromo = 16,

    /// <summary>
    /// 赠送
    /// </summary>
    [Description("赠送")]
    PresentAmount = 17,

    /// <summary>
    /// 抹零
    /// </summary>
    [Description("抹零")]
    PresentMaling = 18,

    /// <summary>
    /// 手动减价
    /// </summary>
    [Description("手动减价")]
    DISPLAY_MANUAL_REDUCE = 19,

    /// <summary>
    /// 手动促销折扣
    /// </summary>
    [Description("手动促销折扣")]
    DISPLAY_MANUAL__DO__PROMOTION_DISC = 20,

    /// <summary>
    /// 满减优惠
    /// </summary>
    [Description("满减优惠")]
    满减优惠 = 21,

    /// <summary>
    /// 同 ItemManualDiscount
    /// </summary>
    [Description("单品手动折扣")]
    单品折扣 = ItemManualDiscount,
}
