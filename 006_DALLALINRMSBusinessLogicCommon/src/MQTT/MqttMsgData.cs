namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 云端经 MQTT 推送给本地服务的消息。
/// </summary>
public class MqttMsgData
{
    /// <summary>消息动作类型</summary>
    public MqttMsgActionType At { get; set; }

    /// <summary>消息内容（JSON 文本）</summary>
    public string Msg { get; set; }

    /// <summary>消息 id（回复时作为 requestId）</summary>
    public string MsgId { get; set; }

    /// <summary>发送方标识，回复发往 notify/rmsx_wct/{Host}</summary>
    public string Host { get; set; }
}
