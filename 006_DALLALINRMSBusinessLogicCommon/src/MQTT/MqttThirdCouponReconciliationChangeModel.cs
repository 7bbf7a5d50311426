namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 扫码点餐券变更通知：按交易号做三方券对账。
/// </summary>
public class MqttThirdCouponReconciliationChangeModel
{
    /// <summary>交易号</summary>
    public string TradeNo { get; set; }
}
