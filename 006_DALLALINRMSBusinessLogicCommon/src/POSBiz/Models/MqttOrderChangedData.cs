namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// MQTT订单变更消息数据（MqttMsgVModel.Data 的内容）
/// </summary>
public class MqttOrderChangedData
{
    /// <summary>
    /// 订单ID
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 发起变更的设备ID
    /// </summary>
    public string DeviceId { get; set; }
}
