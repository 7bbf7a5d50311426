/*
 * Applies item gifting, price changes, gift cancellation and removal of an activity's promos to
 * the in-memory order. After each, it recalculates amounts and saves. Cart items are saved only
 * with the shopping cart; ordered items are also written to the consumption order in a
 * transaction.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：赠菜、取消赠送、清除活动优惠
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 赠送标记（free_type）：1 赠送
        /// </summary>
        private const int FreeTypePresent = 1;

        /// <summary>
        /// 赠菜：按条目赠送指定数量（全部赠送时整条标记赠送，否则拆出赠送条目），赠送菜品应收为 0；
        /// 购物车菜品保存购物车，已下单菜品保存消费单并记录操作日志
        /// </summary>
        public async Task OrderItemPresent(ManualPresentParamVModel param)
        {
            if (param?.ItemIdNumMaps == null || param.ItemIdNumMaps.Count == 0) throw new MessageException("请选择要赠送的菜品");
            bool hasOrdered = false;
            var names = new List<string>();
            // Items are checked and changed one at a time, so an invalid entry later in the map
            // throws after earlier entries have been changed in memory.
            foreach (var (itemId, num) in param.ItemIdNumMaps)
            {
                var item = OrderLogic.OrderItems.FirstOrDefault(t => t.Id == itemId);
                if (item == null) throw new MessageException("赠送的菜品不存在");
                if (item.IsReturn == 1) throw new MessageException($"{item.ItemName}已退菜，不能赠送");
                if (item.FreeType != 0) throw new MessageException($"{item.ItemName}已赠送");
                if (num <= 0 || num > item.ItemNum) throw new MessageException($"{item.ItemName}的赠送数量不正确");
                // Any item that is not a cart item means the consumption order must also be saved
                // below.
                hasOrdered |= !item.IsShopCart;
                names.Add($"{item.ItemName}×{num:0.##}");
                // Gifting the whole quantity marks the existing entry, with no split.
                if (num == item.ItemNum)
                {
                    item.FreeType = FreeTypePresent;
                    SetGiftReason(item, param);
                    continue;
                }
                // A serialize and deserialize round trip of a one-item ConsumptionLogic produces
                // an independent copy of the item.
                var present = ConsumptionLogic.DeserializeAmountLogic(ConsumptionLogic.SerializeAmountLogic(new ConsumptionLogic
                {
                    Orders = new List<OrderModel> { new OrderModel(new OrderData(), new List<OrderFeeData>(), new List<OrderItemData> { item }) }
                })).Orders[0].OrderItems[0];
                ResetIds(present, 0);
                // The copy gets its own group flag, so it does not group with the source entry.
                present.GroupUniFlag = present.Guid;
                present.ItemNum = num;
                present.FreeType = FreeTypePresent;
                SetGiftReason(present, param);
                // Example: an entry of 3 with 1 gifted keeps 2, and a gifted entry of 1 is
                // inserted right after it in the same order.
                item.ItemNum -= num;
                var order = OrderLogic.Orders.First(t => t.OrderItems.Contains(item));
                order.OrderItems.Insert(order.OrderItems.IndexOf(item) + 1, present);
            }
            OrderLogic.CalcConsumptionAmount();
            await SaveShopCartAsync();
            if (hasOrdered)
            {
                var db = Db;
                var result = await db.UseTranAsync(async () =>
                {
                    await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param.OperatorId, param.OperatorName);
                    // The log line lists each gifted item as name×quantity, with up to two
                    // decimals.
                    await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.GiveDishes, "赠菜", $"赠菜：{string.Join("、", names)}，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                });
                if (!result.IsSuccess) throw new MessageException("赠菜失败：" + result.ErrorMessage);
            }
        }

        /// <summary>
        /// 赠送原因记在菜品业务扩展信息中（随菜品上传，菜品敏感操作报表按它显示原因）
        /// </summary>
        private static void SetGiftReason(OrderItemData item, ManualPresentParamVModel param)
        {
            item.BizExtraVm.GiftReasonId = param.ReasonId;
            item.BizExtraVm.GiftReasonName = param.ReasonName;
            item.RefreshBizExtra(item.BizExtraVm);
        }

        /// <summary>
        /// 改价：菜品（按菜品组标识、条目标识或条目Id）改为新价格并记录改价信息，保存；已退或已赠送的菜品不能改价
        /// </summary>
        public async Task ChangeItemPrice(string key, ChangePriceExtraVModel changePrice)
        {
            if (changePrice == null || changePrice.LastPrice < 0) throw new MessageException("价格不正确");
            // The key is compared with the group flag, the entry Guid and the Id as text, and the
            // first match is used.
            var item = OrderLogic.OrderItems.FirstOrDefault(t => t.GroupUniFlag == key || t.Guid == key || t.Id.ToString() == key);
            if (item == null) throw new MessageException("菜品不存在");
            if (item.IsReturn == 1 || item.FreeType != 0) throw new MessageException("已退或已赠送的菜品不能改价");
            // Repeated changes keep the first original price. It comes from an earlier change
            // record, or from the item's own original price when none exists.
            if (changePrice.OriginalPrice == 0) changePrice.OriginalPrice = item.ChangePriceExtraVm?.OriginalPrice ?? item.ItemOriginPrice;
            item.RefreshChangePriceExtra(changePrice);
            OrderLogic.CalcConsumptionAmount();
            await SaveChangesAsync(item.IsShopCart);
        }

        /// <summary>
        /// 取消赠送：条目恢复为不赠送并保存
        /// </summary>
        public async Task CancelPresent(long itemId)
        {
            var item = OrderLogic.OrderItems.FirstOrDefault(t => t.Id == itemId);
            if (item == null || item.FreeType == 0) throw new MessageException("菜品未赠送");
            item.FreeType = 0;
            OrderLogic.CalcConsumptionAmount();
            await SaveChangesAsync(item.IsShopCart);
        }

        /// <summary>
        /// 清除某个活动的全部优惠并保存
        /// </summary>
        public async Task ClearPromoByActivityId(long activityId)
        {
            int removed = OrderLogic.ConsumptionPromos.RemoveAll(t => t.ActivityId == activityId);
            // When no promo matched the activity, nothing is recalculated or saved.
            if (removed == 0) return;
            OrderLogic.CalcConsumptionAmount();
            await SaveChangesAsync(false);
        }

        /// <summary>
        /// 保存修改：购物车菜品的修改只保存购物车，否则保存消费单
        /// </summary>
        private async Task SaveChangesAsync(bool onlyShopCart)
        {
            // The cart is always saved first. The consumption order is written in a transaction
            // only for changes outside the cart.
            await SaveShopCartAsync();
            if (onlyShopCart) return;
            var db = Db;
            var result = await db.UseTranAsync(async () => await ConsumptionDbMapper.SaveAsync(db, OrderLogic));
            if (!result.IsSuccess) throw new MessageException("保存订单失败：" + result.ErrorMessage);
        }
    }
}
