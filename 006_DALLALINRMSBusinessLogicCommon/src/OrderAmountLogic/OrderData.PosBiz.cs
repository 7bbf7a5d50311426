using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 订单表中只读取、不随金额逻辑回写的字段：状态、类型、桌台备注与联台名称由各自的更新语句修改，
/// 保存消费单时不复制到订单表（见 ConsumptionDbMapper）；金额逻辑的 json（挂单、快照……）带着它们
/// </summary>
public partial class OrderData
{
    /// <summary>
    /// 订单状态（pos_order.order_status）
    /// </summary>
    public DiningOrderStatus OrderStatus { get; set; }

    /// <summary>
    /// 订单类型（堂食、外带等，pos_order.order_type）
    /// </summary>
    public OrderType OrderType { get; set; }

    /// <summary>
    /// 订单性质（正餐、快餐，pos_order.order_property）
    /// </summary>
    public OrderPropertyType OrderProperty { get; set; }

    /// <summary>
    /// 桌台备注（pos_order.table_remark）
    /// </summary>
    public string TableRemark { get; set; }

    /// <summary>
    /// 联台名称（pos_order.group_name）
    /// </summary>
    public string GroupName { get; set; }
}
