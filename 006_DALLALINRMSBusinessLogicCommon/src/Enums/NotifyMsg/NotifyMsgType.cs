using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.NotifyMsg;

/// <summary>
/// 需要跳转处理的消息类型（编号与 Models.Enums.NotifyMsgType 相同）
/// </summary>
public enum NotifyMsgType
{
    /// <summary>
    /// 新的外卖订单
    /// </summary>
    [Description("外卖订单")]
    ThirdPartyOrderNew = 1000,

    /// <summary>
    /// 待处理的扫码点餐订单
    /// </summary>
    [Description("扫码点餐")]
    PendingWorkOrder = 1001,

    /// <summary>
    /// 外卖退单
    /// </summary>
    [Description("外卖退单")]
    ThirdPartyOrderCancel = 2001,
}
