using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

/// <summary>
/// 优惠券发放方式
/// </summary>
public enum CouponGiveType
{
    /// <summary>
    /// 一次性发放
    /// </summary>
    [Description("一次性发放")]
    OneTime = 1,
}
