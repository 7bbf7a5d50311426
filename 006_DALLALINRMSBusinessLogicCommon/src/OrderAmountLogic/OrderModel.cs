namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 一张订单及其菜品与费用
/// </summary>
public partial class OrderModel
{
    /// <summary>
    /// 订单
    /// </summary>
    public OrderData Order { get; set; }

    /// <summary>
    /// 订单菜品
    /// </summary>
    public List<OrderItemData> OrderItems { get; set; } = new List<OrderItemData>();

    /// <summary>
    /// 订单费用
    /// </summary>
    public List<OrderFeeData> OrderFees { get; set; } = new List<OrderFeeData>();
}
