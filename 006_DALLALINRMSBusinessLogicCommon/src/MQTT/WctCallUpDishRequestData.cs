using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.MQTT;

/// <summary>
/// 扫码点餐催菜。
/// </summary>
public class WctCallUpDishRequestData
{
    /// <summary>订单 id</summary>
    public long ConsumptionId { get; set; }

    /// <summary>要催的菜品分组键</summary>
    public List<string> GroupUniKeys { get; set; }
}
