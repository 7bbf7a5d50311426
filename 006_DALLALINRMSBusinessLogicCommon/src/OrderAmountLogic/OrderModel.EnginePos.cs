/*
 * Adds a constructor for orders without items and the package quantity recalculation.
 * ChangeOrderPackageItemsNum picks the package row and rescales each other row that has a positive
 * MultipleNum by the package's ItemNum. Every rescaled row, and the package itself, goes through
 * ChangeRequestItemsNum so its cooking and feeding rows follow. Amounts are then refreshed, with
 * the package last.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderModel
{
    /// <summary>
    /// 由订单与费用组成（没有菜品）
    /// </summary>
    public OrderModel(OrderData order, List<OrderFeeData> orderFees) : this(order, orderFees, new List<OrderItemData>())
    {
    }

    /// <summary>
    /// 按套餐的份数重算套餐子菜的数量：列表中的套餐（套餐标记为套餐的行，没有时为第一行）份数不变，
    /// 其余各行（及套餐自身的子项）数量 = 每份数量(MultipleNum) × 套餐份数（没有每份数量的行不变）；各行的做法与加料数量 = 每份数量 × 所属行的数量；重算各行金额
    /// </summary>
    public static void ChangeOrderPackageItemsNum(List<OrderItemData> items)
    {
        if (items == null || items.Count == 0)
        {
            return;
        }
        var package = items.FirstOrDefault(t => t.PackageFlag == OrderDishPackageFlag.Package) ?? items[0];
        var children = items.Where(t => t != package).ToList();
        // Rows that appear both in items and in the package's ChildItems are added only once,
        // because Contains compares references.
        children.AddRange((package.ChildItems ?? new List<OrderItemData>()).Where(t => !children.Contains(t)));
        ChangeRequestItemsNum(package);
        foreach (var child in children)
        {
            // Rows without a per-portion MultipleNum keep their quantity and are not refreshed.
            if (child.MultipleNum <= 0)
            {
                continue;
            }
            // Example: package ItemNum 3 and child MultipleNum 2 give the child ItemNum and
            // Quantity 6. A cooking row on that child with MultipleNum 1 then becomes 1 × 6 = 6.
            child.ItemNum = child.MultipleNum * package.ItemNum;
            child.Quantity = child.ItemNum;
            ChangeRequestItemsNum(child);
            child.RefreshAmount();
        }
        package.RefreshAmount();
    }

    private static void ChangeRequestItemsNum(OrderItemData item)
    {
        foreach (var request in (item.CookItems ?? new List<OrderItemData>()).Concat(item.FeedItems ?? new List<OrderItemData>()))
        {
            if (request.MultipleNum > 0)
            {
                request.ItemNum = request.MultipleNum * item.ItemNum;
                request.Quantity = request.ItemNum;
            }
        }
    }
}
