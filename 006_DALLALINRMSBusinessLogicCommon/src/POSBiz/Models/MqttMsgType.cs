namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 推送给移动端（MPOS）的MQTT消息类型
/// </summary>
public enum MqttMsgType
{
    /// <summary>
    /// 无（仅通知刷新桌台）
    /// </summary>
    None = 0,

    /// <summary>
    /// 线上菜单数据变更
    /// </summary>
    OnlineMenuDataChanged = 1,

    /// <summary>
    /// 播放语音
    /// </summary>
    PlayVoice = 2,

    /// <summary>
    /// 订单状态更新
    /// </summary>
    OrderStatusUpdate = 3,

    /// <summary>
    /// 订单已结账
    /// </summary>
    AlreadyCheckOutConsumption = 4,

    /// <summary>
    /// 桌台通知：当有下单改变时
    /// </summary>
    PosTableNotice_当有下单改变时 = 5,

    /// <summary>
    /// 重复连接（同一IP有多台终端）
    /// </summary>
    RepeatConnect = 6
}
