namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 云端 MQTT 消息的动作类型（MqttMsgData.At）。
/// </summary>
public enum MqttMsgActionType
{
    /// <summary>下载基础数据</summary>
    DownloadBasicData,
    /// <summary>扫码点餐订单同步到门店</summary>
    WctOrderSyncToRms,
    /// <summary>扫码点餐券变更（三方券对账）</summary>
    WctCouponChangeSyncToRms,
    /// <summary>取号/通知消息</summary>
    TakeNumberWoman,
    /// <summary>扫码点餐商品信息变更</summary>
    WctProductInfoChanged,
    /// <summary>小程序业务消息（WctMqttBizRequestData）</summary>
    WctMiniappBusiness,
    /// <summary>云端转发的请求信令</summary>
    CloudForwardRequest,
    /// <summary>刷新</summary>
    Refresh,
}
