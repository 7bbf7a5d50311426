/*
 * Checks ConvertOrderItemCooking, which the test class inherits by deriving from
 * BaseOrderDishInteractive. The method moves each dish's FeedItems and then its CookItems to the
 * end of the list in dish order. It points each moved item's ParentItemId at its dish's Id and
 * empties the nested lists.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.Cores;

namespace Pos.Tests;

/// <summary>
/// 下单前把菜品上挂的加料、做法拆成平铺的明细行：BaseOrderDishInteractive.ConvertOrderItemCooking
/// </summary>
public class OrderDishInteractiveTests : BaseOrderDishInteractive
{
    [Fact]
    public void FeedAndCookItems_AreFlattenedAfterDishes_PointingAtTheirDish()
    {
        var feed = new OrderItemData { Id = 11, ItemName = "加蛋" };
        var cook = new OrderItemData { Id = 12, ItemName = "少辣" };
        var cook2 = new OrderItemData { Id = 22, ItemName = "免葱" };
        var dish1 = new OrderItemData { Id = 1, FeedItems = [feed], CookItems = [cook] };
        // Null FeedItems must be tolerated, and only the dish's CookItems are moved.
        var dish2 = new OrderItemData { Id = 2, FeedItems = null, CookItems = [cook2] };
        var list = new List<OrderItemData> { dish1, dish2 };

        ConvertOrderItemCooking(list);

        // Dishes keep their places. Dish 1's feed comes before its cook, and both come before dish
        // 2's extras.
        Assert.Equal([dish1, dish2, feed, cook, cook2], list);
        Assert.Equal([1L, 1L, 2L], new[] { feed.ParentItemId, cook.ParentItemId, cook2.ParentItemId });
        Assert.Empty(dish1.FeedItems);
        Assert.Empty(dish1.CookItems);
        Assert.Empty(dish2.CookItems);
    }
}
