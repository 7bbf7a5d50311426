namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 扫码点餐呼叫服务员。
/// </summary>
public class WctCallWaiterRequestData
{
    /// <summary>呼叫内容</summary>
    public string Content { get; set; }

    /// <summary>桌台名称</summary>
    public string TableName { get; set; }
}
