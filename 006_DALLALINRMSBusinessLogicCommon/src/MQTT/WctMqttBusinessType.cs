namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 扫码点餐（WCT）MQTT 消息的业务类型。
/// </summary>
public enum WctMqttBusinessType
{
    /// <summary>连接检测</summary>
    Ping,
    /// <summary>导入扫码点餐订单</summary>
    ImportWctOrder,
    /// <summary>呼叫服务员</summary>
    WaiterCall,
    /// <summary>催菜</summary>
    CallUpDish,
    /// <summary>查询扫码点餐订单是否已处理</summary>
    CheckWctOrderIsHandled,
}
