namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 推送给移动端（MPOS）的MQTT消息
/// </summary>
public class MqttMsgVModel
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public MqttMsgType MsgType { get; set; }

    /// <summary>
    /// 消息数据（JSON）
    /// </summary>
    public string Data { get; set; }
}
