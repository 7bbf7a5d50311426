/*
 * Tracks which order of a multi-order consumption is selected by storing only its id and resolving
 * it against Orders on every read, falling back to the main order.
 */
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：团单中当前选中的订单
/// </summary>
public partial class ConsumptionLogic
{
    /// <summary>
    /// 选中的订单Id（0 为主订单）
    /// </summary>
    public long SelectedOrderId { get; set; }

    /// <summary>
    /// 当前选中的订单；未选或选中的订单已不在消费单中时为主订单
    /// </summary>
    [JsonIgnore]
    public OrderModel SelectedOrder => Orders?.FirstOrDefault(t => t.Order != null && t.Order.Id == SelectedOrderId) ?? MainOrder;

    /// <summary>
    /// 按订单Id选中订单；订单不在消费单中时返回 false 且不改变选中
    /// </summary>
    public bool SetSelectedOrderByOrderId(long orderId)
    {
        // Selection changes only when an order with this id exists; a null Orders also gives
        // false.
        if (Orders?.Any(t => t.Order != null && t.Order.Id == orderId) != true) return false;
        SelectedOrderId = orderId;
        return true;
    }

    /// <summary>
    /// 按桌台Id选中该桌台的订单；没有时返回 false 且不改变选中
    /// </summary>
    public bool SetSelectedOrderByTableId(long tableId)
    {
        // The first order at that table in Orders is picked.
        var order = Orders?.FirstOrDefault(t => t.Order != null && t.Order.TableId == tableId);
        if (order == null) return false;
        SelectedOrderId = order.Order.Id;
        return true;
    }
}
