/*
 * Builds an order model either empty, for deserialization, or from order, fees and items, turning
 * null fee or item lists into empty lists.
 */
namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderModel
{
    /// <summary>
    /// 空订单（json 反序列化使用）
    /// </summary>
    public OrderModel()
    {
    }

    /// <summary>
    /// 由订单、费用、菜品组成
    /// </summary>
    public OrderModel(OrderData order, List<OrderFeeData> orderFees, List<OrderItemData> orderItems)
    {
        Order = order;
        OrderFees = orderFees ?? new List<OrderFeeData>();
        OrderItems = orderItems ?? new List<OrderItemData>();
    }
}
