namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 消息层级类型
/// </summary>
public enum NotifyMsgLevel
{
    /// <summary>
    /// 门店级别
    /// </summary>
    Shop = 1,
    /// <summary>
    /// 设备级别
    /// </summary>
    Device,
    /// <summary>
    /// 员工级别
    /// </summary>
    Staff,
    /// <summary>
    /// 告警（门店级别，同 Shop）
    /// </summary>
    WARNNING = Shop
}
