using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 预订时间方式
/// </summary>
public enum BookingTimeType
{
    /// <summary>
    /// 未设置
    /// </summary>
    [Description("未设置")]
    Unset = 0,

    /// <summary>
    /// 按到达时间
    /// </summary>
    [Description("按到达时间")]
    Arrive = 1,

    /// <summary>
    /// 按用餐时段（显示时段名称而非钟点）
    /// </summary>
    [Description("按用餐时段")]
    FixedTime = 2,

    /// <summary>
    /// 同 Arrive
    /// </summary>
    [Description("按到达时间")]
    Time = Arrive,

    /// <summary>
    /// 同 Arrive
    /// </summary>
    [Description("按到达时间")]
    SpecifiedTime = Arrive,

    /// <summary>
    /// 同 FixedTime
    /// </summary>
    [Description("按用餐时段")]
    BusinessTimespan = FixedTime,

    /// <summary>
    /// 同 FixedTime
    /// </summary>
    [Description("按用餐时段")]
    Timespan = FixedTime,
}
