/*
 * Derives each table's bill state from its current order status, then filters the floor plan by
 * area, keyword and display status while counting tables per status. FilterTables narrows the
 * input by area and then by keyword. It materializes the result once and fills the caller's count
 * dictionary for every DiningTableStatusType before it applies the selected status.
 * IsTableInStatus combines GetTableStatus with whether any item has left the shopping cart, so the
 * counts and the final filter follow the same rule.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz;

/// <summary>
/// 餐台：账单状态、按区域/关键字/状态筛选
/// </summary>
public static partial class BusinessHelper
{
    /// <summary>
    /// 按桌台搜索（其它值为按菜品名搜索）
    /// </summary>
    private const int TableSearchByTable = 1;

    /// <summary>
    /// 餐台的账单状态：无订单为空闲；已结账为待清台；已打单/预结（结账中）/待支付/部分支付为已预结；其余为未结账
    /// </summary>
    public static BillTableStatusType GetTableStatus(TableOrderVModel temp)
    {
        // A null model or one flagged IsEmpty counts as free without CurrentOrder being read;
        // CurrentOrder is only read after this guard.
        if (temp == null || temp.IsEmpty)
        {
            return BillTableStatusType.Empty;
        }
        // The stored integer status is cast to DiningOrderStatus. Any value not listed below,
        // including one outside the enum, falls through to UnPaid.
        switch ((DiningOrderStatus)temp.CurrentOrder.OrderStatus)
        {
            case DiningOrderStatus.ClearPaid:
                return BillTableStatusType.CheckedOut;
            case DiningOrderStatus.CheckBill:
            case DiningOrderStatus.PrePay:
            case DiningOrderStatus.AwaitPay:
            case DiningOrderStatus.已部分支付:
                return BillTableStatusType.PrePaid;
            // Left, cancelled and back-ordered orders stay on the table model but map to Empty, so
            // the table is counted under Free.
            case DiningOrderStatus.LeftTable:
            case DiningOrderStatus.Cancel:
            case DiningOrderStatus.BackOrdered:
                return BillTableStatusType.Empty;
            default:
                return BillTableStatusType.UnPaid;
        }
    }

    /// <summary>
    /// 获取符合搜索条件的餐台，并统计各筛选状态的餐台数（统计的是区域与关键字筛选后、状态筛选前的餐台）
    /// </summary>
    /// <param name="allTables">全部餐台</param>
    /// <param name="selectedAreaId">选中的区域（楼层）ID，0为全部，小于0为未选</param>
    /// <param name="searchKeyword">搜索关键字</param>
    /// <param name="tableStatusCountMaps">输出：各筛选状态的餐台数（填入全部状态）</param>
    /// <param name="currentSelectedStatus">选中的筛选状态</param>
    /// <param name="onlineConfig">门店系统配置</param>
    /// <param name="canTableSearch">按桌台搜索时判断餐台（餐台ID，关键字）是否匹配</param>
    /// <param name="selectedTableSearchType">1 按桌台搜索，其它按菜品名搜索</param>
    /// <param name="returnNoDataIfNoSelectArea">未选区域时不返回餐台</param>
    public static IEnumerable<TableOrderVModel> FilterTables(List<TableOrderVModel> allTables, long selectedAreaId, string searchKeyword,
        Dictionary<DiningTableStatusType, int> tableStatusCountMaps, DiningTableStatusType currentSelectedStatus, ShopSystemConfigVModel onlineConfig,
        Func<long, string, bool> canTableSearch, int selectedTableSearchType = 1, bool returnNoDataIfNoSelectArea = false)
    {
        // A null list is treated as empty, so every count becomes zero instead of throwing.
        IEnumerable<TableOrderVModel> tables = allTables ?? new List<TableOrderVModel>();
        // A negative area id with returnNoDataIfNoSelectArea set empties the set. A negative id
        // without the flag, or an id of 0, keeps every floor. Only a positive id filters by
        // FloorId. For example, -1 with the flag false returns all tables.
        if (selectedAreaId < 0 && returnNoDataIfNoSelectArea)
        {
            tables = Enumerable.Empty<TableOrderVModel>();
        }
        else if (selectedAreaId > 0)
        {
            tables = tables.Where(t => t.FloorId == selectedAreaId);
        }

        // Trimming first means a keyword of only spaces skips keyword filtering entirely.
        var keyword = searchKeyword?.Trim();
        if (!string.IsNullOrEmpty(keyword))
        {
            if (selectedTableSearchType == TableSearchByTable)
            {
                // A table matches if the caller's delegate accepts its id or if its name contains
                // the keyword, ignoring case. DisplayTableName is preferred over TableName.
                // Without a delegate, only the name test applies.
                tables = tables.Where(t => (canTableSearch != null && canTableSearch(t.TableId, keyword))
                    || (t.DisplayTableName ?? t.TableName ?? string.Empty).Contains(keyword, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                // Dish search keeps tables whose order has an item whose name contains the
                // keyword, ignoring case. Tables without OrderLogic never match.
                tables = tables.Where(t => t.OrderLogic != null && t.OrderLogic.OrderItems.Any(i => (i.ItemName ?? string.Empty).Contains(keyword, StringComparison.OrdinalIgnoreCase)));
            }
        }

        // The result is materialized once, so the per-status counts and the final status filter
        // run the area and keyword predicates only once and see the same tables.
        var list = tables.ToList();
        var statuses = Enum.GetValues(typeof(DiningTableStatusType)).Cast<DiningTableStatusType>().ToList();
        foreach (var status in statuses)
        {
            // Every enum value is written, overwriting any earlier entries, so the dictionary must
            // be non-null. Example: three tables, one free and two unpaid with only one holding a
            // sent item, give All=3, None=3, Free=1, OrderPlace=1 and NotOrder=1.
            tableStatusCountMaps[status] = list.Count(t => IsTableInStatus(t, status));
        }

        // None and All return the counted list unchanged. Any other status returns a deferred
        // filter over that same list.
        if (currentSelectedStatus == DiningTableStatusType.None || currentSelectedStatus == DiningTableStatusType.All)
        {
            return list;
        }
        return list.Where(t => IsTableInStatus(t, currentSelectedStatus));
    }

    /// <summary>
    /// 餐台是否属于筛选状态
    /// </summary>
    private static bool IsTableInStatus(TableOrderVModel table, DiningTableStatusType status)
    {
        var billStatus = GetTableStatus(table);
        // An item counts as ordered once it is out of the shopping cart. This flag splits UnPaid
        // tables into OrderPlace and NotOrder.
        var hasOrderedItem = table.OrderLogic != null && table.OrderLogic.OrderItems.Any(i => !i.IsShopCart);
        switch (status)
        {
            case DiningTableStatusType.None:
            case DiningTableStatusType.All:
                return true;
            case DiningTableStatusType.Free:
                return billStatus == BillTableStatusType.Empty;
            case DiningTableStatusType.OrderPlace:
                return billStatus == BillTableStatusType.UnPaid && hasOrderedItem;
            case DiningTableStatusType.NotOrder:
                return billStatus == BillTableStatusType.UnPaid && !hasOrderedItem;
            case DiningTableStatusType.PrePaid:
                return billStatus == BillTableStatusType.PrePaid;
            case DiningTableStatusType.ClearTable:
                return billStatus == BillTableStatusType.CheckedOut;
            case DiningTableStatusType.Charging:
                // Charging cuts across the bill states: it covers any UnPaid or PrePaid table
                // whose order has HasTimerCharge equal to 1. Such a table is therefore counted
                // here and also under its bill status.
                return billStatus != BillTableStatusType.Empty && billStatus != BillTableStatusType.CheckedOut && table.CurrentOrder.HasTimerCharge == 1;
            // Enum values not handled above match nothing, so their count is always 0.
            default:
                return false;
        }
    }
}
