namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 扫码点餐（WCT）MQTT 消息的回复：status 0 成功，1 处理异常，2 未实现的业务类型。
/// </summary>
public class MqttMsgResponseData
{
    /// <summary>data 是否压缩</summary>
    public bool compressed { get; set; }

    /// <summary>回复内容（JSON 文本或错误信息）</summary>
    public string data { get; set; }

    /// <summary>对应请求消息的 MsgId</summary>
    public string requestId { get; set; }

    /// <summary>0 成功，1 处理异常，2 未实现的处理</summary>
    public int status { get; set; }
}
