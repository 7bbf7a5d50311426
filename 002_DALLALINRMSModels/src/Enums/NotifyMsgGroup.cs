namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 消息分组类型
/// </summary>
public enum NotifyMsgGroup
{
    /// <summary>
    /// 订单消息
    /// </summary>
    Order=1,
    /// <summary>
    /// 业务消息
    /// </summary>
    Business,
    /// <summary>
    /// 通知消息
    /// </summary>
    Notify
}
