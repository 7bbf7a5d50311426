using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

/// <summary>
/// 优惠券使用门槛类型（其余值为无门槛）
/// </summary>
public enum CouponPreferentialType
{
    /// <summary>
    /// 满额可用
    /// </summary>
    [Description("满额可用")]
    SatisfyAmount = 1,

    /// <summary>
    /// 每满额可用
    /// </summary>
    [Description("每满额可用")]
    EverySatisfyAmount = 2,
}
