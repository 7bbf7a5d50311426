using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 预订冲突类型（冲突订单 Type，默认 1）
/// </summary>
public enum BookingConflictType
{
    /// <summary>
    /// 预订
    /// </summary>
    [Description("预订")]
    Booking = 1,

    /// <summary>
    /// 就餐
    /// </summary>
    [Description("就餐")]
    Dining = 2,
}
