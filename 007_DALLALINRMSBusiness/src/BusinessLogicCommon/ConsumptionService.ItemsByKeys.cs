/*
 * Provides list-based overloads for mobile ordering that act on several dish items at once. Each
 * one finds its targets among OrderLogic's in-memory items or promos, changes them, reruns
 * CalcConsumptionAmount when amounts shift, and then saves through SaveChangesAsync or
 * SaveShopCartAsync. FindItemsByKeys is the shared lookup: a key can match a group flag, an item
 * guid or the text of an item Id, so one key can pull in every item of a dish group. Served
 * marking works differently: it writes the dish rows directly and then copies the flag onto the
 * loaded items, without recalculating.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：移动端（MPos）按菜品键批量操作的重载，优惠移除，已上（划菜）状态
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 按菜品键（菜品组标识、条目标识或条目Id）找菜品条目
        /// </summary>
        private List<OrderItemData> FindItemsByKeys(List<string> keys)
        {
            // Null or empty keys give an empty list rather than an exception, so a caller such as
            // CancelPresent sees zero matches and raises its own error.
            if (keys == null || keys.Count == 0) return new List<OrderItemData>();
            // An item is returned when any of its three fields is in keys, and it appears once
            // even if several keys hit it. Id is compared as decimal text, so the key "123"
            // matches Id 123.
            return OrderLogic.OrderItems
                .Where(t => keys.Contains(t.GroupUniFlag) || keys.Contains(t.Guid) || keys.Contains(t.Id.ToString()))
                .ToList();
        }

        /// <summary>
        /// 取消赠送（多个菜品）：选中的已赠送菜品恢复为不赠送，一次保存
        /// </summary>
        public async Task CancelPresent(List<string> keys)
        {
            // Only items that are currently presented (FreeType not 0) are reverted, and matched
            // items already at 0 are ignored. If none remain, the call fails before anything
            // changes.
            var items = FindItemsByKeys(keys).Where(t => t.FreeType != 0).ToList();
            if (items.Count == 0) throw new MessageException("菜品未赠送");
            foreach (var item in items) item.FreeType = 0;
            OrderLogic.CalcConsumptionAmount();
            // The argument is true only when every reverted item is still a shopping-cart item;
            // any mix with ordered items passes false.
            await SaveChangesAsync(items.All(t => t.IsShopCart));
        }

        /// <summary>
        /// 移出购物车菜品（多个菜品）并保存；一个都不在购物车中时抛出异常
        /// </summary>
        public async Task RemoveShopCartItem(List<string> keys)
        {
            int removed = 0;
            // Duplicate keys are collapsed so the same key is not tried twice. A null list counts
            // as empty and ends in the not-in-cart error.
            foreach (var key in (keys ?? new List<string>()).Distinct())
            {
                if (OrderLogic.RemoveShopCartItem(key)) removed++;
            }
            // Partial success is accepted: the cart is saved if at least one key removed
            // something, and keys that removed nothing are skipped silently.
            if (removed == 0) throw new MessageException("购物车中没有该菜品");
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 清除多个活动的全部优惠，一次保存
        /// </summary>
        public async Task ClearPromoByActivityId(List<long> activityIds)
        {
            if (activityIds == null || activityIds.Count == 0) return;
            int removed = OrderLogic.ConsumptionPromos.RemoveAll(t => activityIds.Contains(t.ActivityId));
            // When no promo matched, nothing is recalculated or saved, so unknown activity ids
            // make the call a no-op.
            if (removed == 0) return;
            OrderLogic.CalcConsumptionAmount();
            await SaveChangesAsync(false);
        }

        /// <summary>
        /// 整单备注（多条备注以逗号连接）
        /// </summary>
        public async Task SetOrderRemarks(List<string> remarks)
        {
            // Blank and whitespace-only remarks are dropped before joining, so ["a", " ", "b"]
            // becomes "a,b". A null list is treated as empty.
            await SetOrderRemarks(string.Join(",", (remarks ?? new List<string>()).Where(t => !string.IsNullOrWhiteSpace(t))));
        }

        /// <summary>
        /// 移除指定的优惠（按优惠Id），重算并保存
        /// </summary>
        public async Task RemoveConsumptionPromos(List<long> promoIds)
        {
            if (promoIds == null || promoIds.Count == 0) return;
            int removed = OrderLogic.ConsumptionPromos.RemoveAll(t => promoIds.Contains(t.Id));
            // Same rule as the activity overload: an id list that matches no promo leaves the
            // amounts and storage untouched.
            if (removed == 0) return;
            OrderLogic.CalcConsumptionAmount();
            await SaveChangesAsync(false);
        }

        /// <summary>
        /// 已下单菜品设为已上（划菜）或取消已上，记录划菜人与时间
        /// </summary>
        public async Task SetItemServed(List<string> keys, bool served, long staffId, string staffName)
        {
            // GetOrderedItemIds turns the keys into item ids. An empty result stops the call with
            // an error before any write.
            var ids = GetOrderedItemIds(keys);
            if (ids.Count == 0) throw new MessageException("没有可操作的已下单菜品");
            // One timestamp serves both CrossedTime and ModifiedOn, so the two values are exactly
            // equal.
            var now = DateTime.Now;
            if (served)
            {
                await Db.Updateable<PosOrderDishInfo>()
                    .SetColumns(t => new PosOrderDishInfo { IsCrossed = 1, CrossedStaffId = staffId, CrossedStaffName = staffName, CrossedTime = now, ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
            }
            else
            {
                // Un-serving clears the staff id and name but does not set CrossedTime.
                await Db.Updateable<PosOrderDishInfo>()
                    .SetColumns(t => new PosOrderDishInfo { IsCrossed = 0, CrossedStaffId = 0, CrossedStaffName = "", ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
            }
            // After the database write, the matching loaded items get the same IsCrossed value, so
            // the in-memory order agrees with the rows without being reloaded.
            foreach (var item in OrderLogic.OrderItems.Where(t => ids.Contains(t.Id))) item.IsCrossed = served ? 1 : 0;
        }
    }
}
