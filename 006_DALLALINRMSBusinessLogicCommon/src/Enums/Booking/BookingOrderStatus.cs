using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 预订单状态
/// <para>全部 is the lowest value: pages treat any status above it as a concrete filter.</para>
/// </summary>
public enum BookingOrderStatus
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    All = 0,

    /// <summary>
    /// 未到店
    /// </summary>
    [Description("未到店")]
    NotArrive = 1,

    /// <summary>
    /// 已到店
    /// </summary>
    [Description("已到店")]
    HasArrived = 2,

    /// <summary>
    /// 已逾期
    /// </summary>
    [Description("已逾期")]
    Overdue = 3,

    /// <summary>
    /// 已取消
    /// </summary>
    [Description("已取消")]
    Cancel = 4,

    /// <summary>
    /// 已删除
    /// </summary>
    [Description("已删除")]
    已删除 = 5,

    /// <summary>
    /// 同 All
    /// </summary>
    [Description("全部")]
    全部 = All,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    NotArrived = NotArrive,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    UnArrived = NotArrive,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    未到店 = NotArrive,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    到店未结束 = NotArrive,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    Pending = NotArrive,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    Scheduled = NotArrive,

    /// <summary>
    /// 同 NotArrive
    /// </summary>
    [Description("未到店")]
    预订中 = NotArrive,

    /// <summary>
    /// 同 NotArrive（生效中的预订）
    /// </summary>
    [Description("未到店")]
    EFFECT = NotArrive,

    /// <summary>
    /// 同 HasArrived
    /// </summary>
    [Description("已到店")]
    Arrived = HasArrived,

    /// <summary>
    /// 同 HasArrived
    /// </summary>
    [Description("已到店")]
    Arrival = HasArrived,

    /// <summary>
    /// 同 HasArrived
    /// </summary>
    [Description("已到店")]
    已到店 = HasArrived,

    /// <summary>
    /// 同 HasArrived
    /// </summary>
    [Description("已到店")]
    到店已结束 = HasArrived,

    /// <summary>
    /// 同 Overdue
    /// </summary>
    [Description("已逾期")]
    预订过期 = Overdue,

    /// <summary>
    /// 同 Overdue
    /// </summary>
    [Description("已逾期")]
    预计超时 = Overdue,

    /// <summary>
    /// 同 Cancel
    /// </summary>
    [Description("已取消")]
    Cancelled = Cancel,

    /// <summary>
    /// 同 Cancel
    /// </summary>
    [Description("已取消")]
    取消预订 = Cancel,
}
