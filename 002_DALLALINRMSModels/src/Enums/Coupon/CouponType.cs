using System.ComponentModel;

namespace DALLALIN.RMS.Enums.Coupon;

/// <summary>
/// 优惠券模板类型
/// </summary>
public enum CouponType
{
    /// <summary>
    /// 代金券
    /// </summary>
    [Description("代金券")]
    Voucher = 3001001,

    /// <summary>
    /// 折扣券
    /// </summary>
    [Description("折扣券")]
    Discount = 3001002,

    /// <summary>
    /// 菜品券
    /// </summary>
    [Description("菜品券")]
    Good = 3001003,

    /// <summary>
    /// 第几件折扣券
    /// </summary>
    [Description("第几件折扣券")]
    WhichNumDiscount = 3001004,

    /// <summary>
    /// 兑换券
    /// </summary>
    [Description("兑换券")]
    ExchangeCoupon = 3001005,

    /// <summary>
    /// 生日礼券
    /// </summary>
    [Description("生日礼券")]
    BirthdayGift = 3001006,

    /// <summary>
    /// 同 Voucher
    /// </summary>
    [Description("代金券")]
    VoucherCoupon = Voucher,

    /// <summary>
    /// 同 Discount
    /// </summary>
    [Description("折扣券")]
    DiscountCoupon = Discount,

    /// <summary>
    /// 同 Good
    /// </summary>
    [Description("菜品券")]
    GoodsCoupon = Good,
}
