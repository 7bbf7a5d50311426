using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Models.Entitys;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 桌台与其当前订单（桌台页、联台、开台使用）
/// </summary>
public class TableOrderVModel
{
    /// <summary>
    /// 桌台Id
    /// </summary>
    public long TableId { get; set; }

    /// <summary>
    /// 桌台名称
    /// </summary>
    public string TableName { get; set; }

    /// <summary>
    /// 桌台显示名称（虚拟桌台带序号）
    /// </summary>
    public string DisplayTableName { get; set; }

    /// <summary>
    /// 区域Id
    /// </summary>
    public long FloorId { get; set; }

    /// <summary>
    /// 区域名称
    /// </summary>
    public string FloorName { get; set; }

    /// <summary>
    /// 桌台人数
    /// </summary>
    public int TablePeopleNum { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int SortIndex { get; set; }

    /// <summary>
    /// 桌台
    /// </summary>
    public BiDiningTableInfo Table { get; set; }

    /// <summary>
    /// 当前订单，空台为 null
    /// </summary>
    public PosOrderInfo CurrentOrder { get; set; }

    /// <summary>
    /// 当前消费单的金额逻辑（查询时要求读取订单明细才有）
    /// </summary>
    [JsonIgnore]
    public ConsumptionLogic OrderLogic { get; set; }

    /// <summary>
    /// 同一桌台上的其他订单（拼桌）
    /// </summary>
    public List<TableOrderVModel> TableShareOrders { get; set; } = new List<TableOrderVModel>();

    /// <summary>
    /// 是否空台
    /// </summary>
    public bool IsEmpty => CurrentOrder == null;

    /// <summary>
    /// 是否有拼桌订单
    /// </summary>
    public bool HasShareOrder => TableShareOrders != null && TableShareOrders.Count > 0;

    /// <summary>
    /// 桌台与订单的标识（桌台Id_订单Id，空台订单Id为 0）
    /// </summary>
    public string SignFlag => $"{TableId}_{CurrentOrder?.Id ?? 0}";

    /// <summary>
    /// 当前订单Id（空台为 0）
    /// </summary>
    public long OrderId => CurrentOrder?.Id ?? 0;

    /// <summary>
    /// 桌台订单键：桌台Id:订单Id:消费单Id（桌台订单增量刷新的版本键）
    /// </summary>
    public string TableKey => $"{TableId}:{OrderId}:{CurrentOrder?.ConsumptionId ?? 0}";

    /// <summary>
    /// 当前订单的菜品（含购物车中未下单的）
    /// </summary>
    [JsonIgnore]
    public List<OrderItemData> CurrentOrderItems => CurrentOrder == null
        ? new List<OrderItemData>()
        : OrderLogic?.Orders?.FirstOrDefault(o => o.Order != null && o.Order.Id == CurrentOrder.Id)?.OrderItems ?? new List<OrderItemData>();

    /// <summary>
    /// 当前订单是否有购物车中未下单的菜品
    /// </summary>
    public bool HasShopCartItem => CurrentOrderItems.Any(t => t.IsShopCart && !t.IsRemoved);

    /// <summary>
    /// 桌台上当天未到店的预订（空桌时显示）
    /// </summary>
    public List<TableBookOrderVModel> BookOrders { get; set; } = new List<TableBookOrderVModel>();

    /// <summary>
    /// 当前订单的消费单Id（空桌为 0）
    /// </summary>
    public long ConsumptionId => CurrentOrder?.ConsumptionId ?? 0;
}
