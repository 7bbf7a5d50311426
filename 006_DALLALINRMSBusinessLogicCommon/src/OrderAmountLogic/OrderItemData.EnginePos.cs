/*
 * Adds dish-row state to the order item: the ticket-out scheme name plus reminder, urgent, call-up
 * and order-batch values. Json.NET picks up public ShouldSerialize<Property> methods by naming
 * convention, so every state value here returns false and is left out of any JSON written from the
 * item. TicketOutName has no such method and is written like the item's other properties.
 */
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 菜品表中由各自的更新语句修改的状态（催菜、加急、起菜、下单批次；这些语句同时改内存中的值）：随菜品读取用于显示，
/// 不参与序列化（保存菜品时不回写，不覆盖这些语句写入的值）；出品方案名称随菜品保存
/// </summary>
public partial class OrderItemData
{
    /// <summary>
    /// 出品方案名称（pos_order_dish.ticket_out_name）
    /// </summary>
    public string TicketOutName { get; set; }

    /// <summary>
    /// 催菜次数（pos_order_dish.remind_count）
    /// </summary>
    public int RemindCount { get; set; }

    /// <summary>
    /// 最后催菜时间（pos_order_dish.last_remind_time）
    /// </summary>
    public DateTime LastRemindTime { get; set; }

    /// <summary>
    /// 加急次数（pos_order_dish.urgent_remind_count）
    /// </summary>
    public int UrgentRemindCount { get; set; }

    /// <summary>
    /// 最后加急时间（pos_order_dish.last_urgent_remind_time）
    /// </summary>
    public DateTime LastUrgentRemindTime { get; set; }

    /// <summary>
    /// 起菜时间（pos_order_dish.call_up_time）
    /// </summary>
    public DateTime CallUpTime { get; set; }

    /// <summary>
    /// 是否加急：1 是（pos_order_dish.is_urgent）
    /// </summary>
    public int IsUrgent { get; set; }

    /// <summary>
    /// 下单批次（pos_order_dish.order_log_id，同一次下单的菜品相同）
    /// </summary>
    public long OrderLogId { get; set; }

    /// <summary>
    /// Each of these returns false unconditionally. They affect only writing, so reading JSON that
    /// contains these values still sets the properties.
    /// </summary>
    public bool ShouldSerializeRemindCount() => false;

    public bool ShouldSerializeLastRemindTime() => false;

    public bool ShouldSerializeUrgentRemindCount() => false;

    public bool ShouldSerializeLastUrgentRemindTime() => false;

    public bool ShouldSerializeCallUpTime() => false;

    public bool ShouldSerializeOrderLogId() => false;

    public bool ShouldSerializeIsUrgent() => false;
}
