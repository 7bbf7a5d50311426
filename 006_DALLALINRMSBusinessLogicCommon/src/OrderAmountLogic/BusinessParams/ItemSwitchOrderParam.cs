namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 转菜参数：已下单菜品转到其他桌台的订单
/// </summary>
public class ItemSwitchOrderParam : OrderOperateParamVModel
{
    /// <summary>
    /// 要转的菜品行Id
    /// </summary>
    public List<long> OrderItemIds { get; set; } = new List<long>();

    /// <summary>
    /// 目标订单Id
    /// </summary>
    public long AimOrderId { get; set; }

    /// <summary>
    /// 目标桌台Id
    /// </summary>
    public long AimTableId { get; set; }
}
