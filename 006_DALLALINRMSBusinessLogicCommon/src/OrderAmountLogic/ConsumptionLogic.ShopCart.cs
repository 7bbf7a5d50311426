/*
 * Manages the cart: dishes that are in the main order but not yet placed. AddToShopCart creates
 * the main order if there is none. It stamps each incoming entry and its sub entries with ids, the
 * order and the consumption, then either appends the entry or folds its quantity into a matching
 * plain cart entry. The change, remove and spec methods find one cart entry by a string key
 * through FindShopCartItem. Every mutating method ends with CalcConsumptionAmount, so amounts are
 * recalculated once after the whole change.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：购物车（未下单菜品）的增减
/// </summary>
public partial class ConsumptionLogic
{
    /// <summary>
    /// 菜品加入购物车（主订单）：补齐条目标识与菜品组标识，标记为购物车菜品；
    /// mergeSame 时与购物车中同菜品、同规格、同单位、无做法加料子菜且未赠送的条目合并数量；
    /// multiplyByBanquetSeats 时数量乘以宴会桌数。返回加入（或合并到）的条目。
    /// </summary>
    public List<OrderItemData> AddToShopCart(List<OrderItemData> items, bool mergeSame = false, bool multiplyByBanquetSeats = false)
    {
        var result = new List<OrderItemData>();
        if (items == null || items.Count == 0) return result;
        var order = MainOrder;
        if (order == null)
        {
            // The new order gets a fresh id and starts with empty fee and item lists. It is added
            // to Orders so that later calls find it.
            order = new OrderModel(new OrderData { Id = GetSnowFlakeId(), ConsumptionId = Consumption?.Id ?? 0 }, new List<OrderFeeData>(), new List<OrderItemData>());
            Orders.Add(order);
        }
        // The banquet table count is clamped to at least 1, so a missing, zero or negative value
        // leaves quantities unchanged. For example, 3 tables and ItemNum 2 give ItemNum 6.
        int banquetNum = Math.Max(1, order.Order?.TableBanquetNum ?? 1);
        foreach (var item in items)
        {
            // Ids are assigned before the merge check, so a merged entry still gets an id and
            // guid, but it is then discarded.
            PrepareShopCartItem(item, order);
            if (multiplyByBanquetSeats && banquetNum > 1)
            {
                item.ItemNum *= banquetNum;
            }
            // Only plain entries merge: no child, cook, feed or box entries, and FreeType 0.
            if (mergeSame && item.AllSubItems().Any() == false && item.FreeType == 0)
            {
                // A match must also be a non-returned, non-removed, ungifted cart entry with no
                // sub entries and the same effective sale price. A dish with a changed price
                // therefore stays on its own line.
                var same = order.OrderItems.FirstOrDefault(t => t.IsShopCart && !t.IsRemoved && t.ItemId == item.ItemId && t.SpecId == item.SpecId
                    && t.OrderUnitId == item.OrderUnitId && SalePrice(t) == SalePrice(item) && t.FreeType == 0 && t.IsReturn == 0 && t.AllSubItems().Any() == false);
                if (same != null)
                {
                    same.ItemNum += item.ItemNum;
                    // The result holds the existing entry, not the incoming one. If two incoming
                    // items merge into the same entry, it appears twice in the result.
                    result.Add(same);
                    continue;
                }
            }
            order.OrderItems.Add(item);
            result.Add(item);
        }
        CalcConsumptionAmount();
        return result;
    }

    /// <summary>
    /// Effective sale price: ItemPrice when it is nonzero, otherwise the origin price. For example,
    /// ItemPrice 0 with origin 18 gives 18.
    /// </summary>
    private static decimal SalePrice(OrderItemData item) => item.ItemPrice != 0 ? item.ItemPrice : item.ItemOriginPrice;

    /// <summary>
    /// Recursive. It keeps any existing Id, Guid or GroupUniFlag. A missing GroupUniFlag falls back
    /// to the entry's own Guid, so a lone entry forms its own group.
    /// </summary>
    private void PrepareShopCartItem(OrderItemData item, OrderModel order)
    {
        if (item.Id == 0) item.Id = GetSnowFlakeId();
        if (string.IsNullOrEmpty(item.Guid)) item.Guid = System.Guid.NewGuid().ToString("N");
        if (string.IsNullOrEmpty(item.GroupUniFlag)) item.GroupUniFlag = item.Guid;
        item.IsShopCart = true;
        item.OrderId = order.Order?.Id ?? 0;
        item.ConsumptionId = Consumption?.Id ?? 0;
        foreach (var sub in item.AllSubItems())
        {
            // The parent Id was already set above, so sub entries always receive a nonzero
            // ParentItemId unless they already had one.
            if (sub.ParentItemId == 0) sub.ParentItemId = item.Id;
            PrepareShopCartItem(sub, order);
        }
    }

    /// <summary>
    /// 按条目Id查菜品（含子菜、做法、加料）
    /// </summary>
    public OrderItemData GetOrderItemById(long id)
    {
        // Searches each entry in OrderItems plus its direct sub entries only. Sub entries nested
        // deeper are not reached.
        return OrderItems.SelectMany(t => new[] { t }.Concat(t.AllSubItems())).FirstOrDefault(t => t.Id == id);
    }

    /// <summary>
    /// 购物车菜品的数量增减（按菜品组标识或条目标识）；减到 0 及以下时移出购物车。返回是否找到
    /// </summary>
    public bool ChangeShopCartItemNum(string key, decimal changeNum)
    {
        var item = FindShopCartItem(key);
        if (item == null) return false;
        // changeNum is signed. For example, 2 plus -2 gives 0, and the entry is then removed
        // instead of being kept at zero or below.
        item.ItemNum += changeNum;
        if (item.ItemNum <= 0)
        {
            RemoveItem(item);
        }
        CalcConsumptionAmount();
        return true;
    }

    /// <summary>
    /// 移出购物车菜品（按菜品组标识或条目标识）。返回是否找到
    /// </summary>
    public bool RemoveShopCartItem(string key)
    {
        var item = FindShopCartItem(key);
        if (item == null) return false;
        RemoveItem(item);
        CalcConsumptionAmount();
        return true;
    }

    /// <summary>
    /// 购物车菜品换规格（按菜品组标识或条目标识）：换成新规格及其售价并重算金额。返回是否找到
    /// </summary>
    public bool ChangeOrderItemSpec(string key, ChangeOrderItemSpecParamVModel param)
    {
        var item = FindShopCartItem(key);
        // A null param returns false, just as an unknown key does.
        if (item == null || param == null) return false;
        item.SpecId = param.SpecId;
        item.SpecName = param.SpecName;
        // Origin and sale price are both set to the new price, so any earlier difference between
        // them is dropped.
        item.ItemOriginPrice = param.SalePrice;
        item.ItemPrice = param.SalePrice;
        CalcConsumptionAmount();
        return true;
    }

    private OrderItemData FindShopCartItem(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        // The key may be a group flag, a guid or the numeric Id as text; the first cart entry that
        // matches wins. Entries sharing a GroupUniFlag resolve to the first one.
        return GetShopCartItems().FirstOrDefault(t => t.GroupUniFlag == key || t.Guid == key || t.Id.ToString() == key);
    }

    private void RemoveItem(OrderItemData item)
    {
        foreach (var order in Orders)
        {
            // Removal is by list Remove and stops at the first order that held the entry.
            if (order.OrderItems.Remove(item)) return;
        }
    }
}
