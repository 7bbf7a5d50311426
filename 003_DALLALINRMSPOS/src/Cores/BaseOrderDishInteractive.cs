/*
 * Flattens a list of order items: each item's feed and cook sub-items are moved out into the same
 * top-level list and tagged with their parent's Id, and package parent dishes get their dish
 * config refreshed along the way.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.POS.Cores
{
    public class BaseOrderDishInteractive
    {
        protected static void ConvertOrderItemCooking(List<OrderItemData> listOrderDishes)
        {
            // Sub-items are gathered into separate lists because the loop is still enumerating
            // listOrderDishes, and adding to it there would break the foreach.
            List<OrderItemData> listFeedOrderItem = new();
            List<OrderItemData> listCookOrderItem = new();

            foreach (var orderItem in listOrderDishes)
            {
                if (orderItem.PackageFlag == OrderDishPackageFlag.PackageDishParent) //如果是套餐主菜
                {
                    // A null DishConfig is replaced by a new default config, so RefreshDishConfig
                    // always receives an instance.
                    var dishConfig = orderItem.DishConfig ?? new OrderDishExtraConfig();
                    orderItem.RefreshDishConfig(dishConfig);
                }

                if (orderItem.FeedItems is not null && orderItem.FeedItems.Count > 0)
                {
                    foreach (var feedItem in orderItem.FeedItems)
                    {
                        feedItem.ParentItemId = orderItem.Id;
                        listFeedOrderItem.Add(feedItem);
                    }
                    // After the move, the parent no longer holds these sub-items; they are linked
                    // only through ParentItemId in the flat list.
                    orderItem.FeedItems?.Clear();
                }


                if (orderItem.CookItems is not null && orderItem.CookItems.Count > 0)
                {
                    foreach (var cookItem in orderItem.CookItems)
                    {
                        cookItem.ParentItemId = orderItem.Id;
                        listCookOrderItem.Add(cookItem);
                    }
                    orderItem.CookItems?.Clear();
                }
            }

            // Feeds go in before cooks, all after the original items; for example, parent A with
            // feeds F1 and F2 and cook C1 becomes [A, F1, F2, C1].
            listOrderDishes.AddRange(listFeedOrderItem);
            listOrderDishes.AddRange(listCookOrderItem);
        }

    }
}
