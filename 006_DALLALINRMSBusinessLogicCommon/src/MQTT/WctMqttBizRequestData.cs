namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 扫码点餐（WCT）经 MQTT 推送到本地服务的业务消息。
/// </summary>
public class WctMqttBizRequestData
{
    /// <summary>业务类型</summary>
    public WctMqttBusinessType BizType { get; set; }

    /// <summary>发送方是否需要回复</summary>
    public bool NeedReply { get; set; }

    /// <summary>Data 是否压缩（base64 编码的压缩数据）</summary>
    public bool IsCompressed { get; set; }

    /// <summary>压缩方式：1 LZ4，2 Zstd</summary>
    public int CompressType { get; set; }

    /// <summary>业务数据（JSON 文本，压缩时为 base64）</summary>
    public string Data { get; set; }
}
