namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 查询扫码点餐订单是否已被门店处理。
/// </summary>
public class WctOrderImportCheckRequestData
{
    /// <summary>扫码点餐订单 id</summary>
    public long WctOrderId { get; set; }
}
