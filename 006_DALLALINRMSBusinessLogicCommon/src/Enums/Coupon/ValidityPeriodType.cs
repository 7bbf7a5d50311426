using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

/// <summary>
/// 优惠券有效期类型
/// </summary>
public enum ValidityPeriodType
{
    /// <summary>
    /// 永久有效
    /// </summary>
    [Description("永久有效")]
    None = 0,

    /// <summary>
    /// 固定时间段
    /// </summary>
    [Description("固定时间段")]
    FixedTime = 1,

    /// <summary>
    /// 赠送后N天内有效
    /// </summary>
    [Description("赠送后N天内有效")]
    Day = 2,

    /// <summary>
    /// 同 FixedTime
    /// </summary>
    [Description("固定时间段")]
    Fixed = FixedTime,

    /// <summary>
    /// 同 Day
    /// </summary>
    [Description("赠送后N天内有效")]
    ValidDays = Day,
}
