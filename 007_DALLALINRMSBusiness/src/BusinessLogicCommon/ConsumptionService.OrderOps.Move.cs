/*
 * Copies placed dishes to other tables, moves dishes between orders, and merges one table's order
 * into another. All three work on the in-memory ConsumptionLogic in OrderLogic and then persist
 * through ConsumptionDbMapper. A target table with no open order (order id ≤ 0) gets a new
 * standard POS order for one guest before anything moves. Item ownership is rewritten recursively
 * on OrderId, and on ConsumptionId when needed, so sub-items always follow their parent. When the
 * target is another consumption, both are changed and saved in one transaction, and the service
 * then refreshes or replaces OrderLogic and passes both consumption ids to NotifyUpload.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels;

using Newtonsoft.Json;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：复制菜品、转菜、并台
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 复制方式：仅复制到购物车（1、2 为复制后直接下单，1 打印后厨小票）
        /// </summary>
        private const int CopyTypeShopCartOnly = 3;

        /// <summary>
        /// 已结束的订单状态（不能再加菜、转入菜品）
        /// </summary>
        private static readonly DiningOrderStatus[] FinishedStatuses =
        {
            DiningOrderStatus.ClearPaid, DiningOrderStatus.LeftTable, DiningOrderStatus.Cancel, DiningOrderStatus.BackOrdered
        };

        #region 复制菜品

        /// <summary>
        /// 复制菜品到其他桌台：选中的菜品（未退）按原数量复制为新条目，加入每个目标订单
        /// （目标桌台没有订单时先开台）；复制方式 3 只放入目标的购物车，否则直接下单。返回是否复制了菜品
        /// </summary>
        public async Task<bool> CopyOrderItems(CopyOrderItemParamVModel param)
        {
            // A null param is absorbed by the null-conditional, so it yields the same message
            // instead of a NullReferenceException.
            if (param?.ItemIds == null || param.ItemIds.Count == 0) throw new MessageException("请选择要复制的菜品");
            if (param.TableOrderIdMaps == null || param.TableOrderIdMaps.Count == 0) throw new MessageException("请选择目标桌台");
            // Only this service's own consumption is searched. Ids that aren't found and dishes
            // already returned are dropped silently, and if nothing remains the method returns
            // false without touching any target.
            var sources = OrderLogic.OrderItems.Where(t => param.ItemIds.Contains(t.Id) && t.IsReturn == 0).ToList();
            if (sources.Count == 0) return false;
            // Each map entry is (tableId, orderId) and targets are handled one by one, each with
            // its own save. A later target that throws leaves the earlier targets already written.
            foreach (var (tableId, orderId) in param.TableOrderIdMaps.Select(t => (t.Item1, t.Item2)))
            {
                long targetOrderId = orderId;
                // An id of 0 or less means the table has no open order. The new order's id is used
                // from here on and is re-read below like any other target.
                if (targetOrderId <= 0)
                {
                    targetOrderId = await OrderService.AddOrderBySingle(new AddOrderVModel
                    {
                        TableId = tableId,
                        PeopleNum = 1,
                        CreateBy = param.OperatorId,
                        OrderSource = OrderSourceType.POS,
                        PropertyType = OrderPropertyType.Standard
                    });
                }
                var targetOrder = await Db.Queryable<PosOrderInfo>().InSingleAsync(targetOrderId);
                // StatusCode 1 is the only accepted live-row value, so a deleted or cancelled
                // order row is rejected here before any copy is made.
                if (targetOrder == null || targetOrder.StatusCode != 1) throw new MessageException("目标订单不存在");
                // 仅复制到购物车时读取目标的购物车并保存；直接下单时只下复制的菜品（不带目标购物车中原有的菜品）
                bool cartOnly = param.CopyType == CopyTypeShopCartOnly;
                // Both factory calls produce a separate service for the target consumption. This
                // service's OrderLogic is only read, and it never receives the copies.
                var target = cartOnly
                    ? await CreateConsumptionServiceFromShopCart(targetOrder.ConsumptionId)
                    : await CreateConsumptionServiceByConsumptionId(targetOrder.ConsumptionId);
                // The target consumption's status is checked here, not the source's. Copying from
                // a finished source consumption is allowed.
                if (FinishedStatuses.Contains(target.OrderLogic.Consumption.ConsumptionStatus)) throw new MessageException($"桌台[{targetOrder.TableName}]的订单已结束");
                // Every source is cloned through CopyAsNewItem before it enters the target, so
                // source dishes are never shared between consumptions. AddToShopCart returns the
                // items as added, and those are what get moved next.
                var added = target.OrderLogic.AddToShopCart(sources.Select(CopyAsNewItem).ToList());
                // This matters when the target consumption joins several tables. Without it, the
                // copies would stay in whichever order AddToShopCart put them in rather than the
                // chosen table's order.
                MoveToOrder(target.OrderLogic, added, targetOrderId);
                if (cartOnly)
                {
                    await target.SaveShopCartAsync();
                }
                else
                {
                    await target.WriteOrder(param.OperatorId, param.OperatorName);
                }
                var db = Db;
                // The log belongs to the target consumption and names the source table and each
                // dish with its quantity. Quantities use the "0.##" format, so 2.00 prints as 2
                // and 1.50 as 1.5, e.g. "Rice×1.5".
                await AddOperationLogAsync(db, target.OrderLogic.Consumption, LogOperationType.OrderDishes, "复制菜品",
                    $"从{OrderLogic.MainOrder?.Order?.TableName}复制：{string.Join("、", sources.Select(t => $"{t.ItemName}×{t.ItemNum:0.##}"))}", param.OperatorId, param.OperatorName, 0, null);
            }
            // Reached only after every target was saved and logged.
            return true;
        }

        /// <summary>
        /// 复制为新的购物车条目：新的条目Id与标识，去掉退菜、赠送、划菜、起菜、称重确认等状态
        /// </summary>
        private static OrderItemData CopyAsNewItem(OrderItemData source)
        {
            // The JSON round trip builds new objects for the item and all its sub-items. Clearing
            // flags and ids on the copy therefore leaves the source dish untouched.
            var copy = JsonConvert.DeserializeObject<OrderItemData>(JsonConvert.SerializeObject(source));
            void Clear(OrderItemData item)
            {
                item.IsReturn = 0;
                item.IsCrossed = 0;
                item.IsCallUp = 0;
                item.IsSendKitchen = 0;
                // OrderId and ConsumptionId are zeroed so the copy belongs to no order until
                // MoveToOrder and the target's save assign them.
                item.OrderId = 0;
                item.ConsumptionId = 0;
                foreach (var sub in item.AllSubItems()) Clear(sub);
            }
            Clear(copy);
            // The old group flag is captured before the ids are reset. Afterwards, the sub-items
            // that shared the parent's group are re-pointed to the copy's Guid together with the
            // parent, while sub-items in other groups keep their flag.
            string oldGroup = copy.GroupUniFlag;
            ResetIds(copy, 0);
            // A zero ParentItemId makes the copy a top-level item in the target.
            copy.ParentItemId = 0;
            copy.GroupUniFlag = copy.Guid;
            foreach (var sub in copy.AllSubItems().Where(t => t.GroupUniFlag == oldGroup)) sub.GroupUniFlag = copy.Guid;
            return copy;
        }

        /// <summary>
        /// 加入主订单的菜品移到指定订单（联台时目标订单不一定是主订单）
        /// </summary>
        private static void MoveToOrder(ConsumptionLogic logic, List<OrderItemData> items, long orderId)
        {
            // If orderId isn't one of this logic's orders, the method does nothing. The items then
            // keep both their current place and their OrderId.
            var order = logic.Orders.FirstOrDefault(t => t.Order.Id == orderId);
            if (order == null) return;
            void SetOrder(OrderItemData item)
            {
                item.OrderId = orderId;
                foreach (var sub in item.AllSubItems()) SetOrder(sub);
            }
            foreach (var item in items)
            {
                SetOrder(item);
                // The current holder is found by reference. Items already in the target order only
                // get their OrderId set and are not moved.
                var from = logic.Orders.FirstOrDefault(t => t.OrderItems.Contains(item));
                if (from == null || from == order) continue;
                from.OrderItems.Remove(item);
                order.OrderItems.Add(item);
            }
        }

        #endregion

        #region 转菜

        /// <summary>
        /// 转菜：已下单的菜品转到目标订单（目标桌台没有订单时先开台）。同一消费单内只换订单；
        /// 其他消费单时菜品移入目标消费单，两张消费单都重算并保存，各记操作日志
        /// </summary>
        public async Task ItemSwitchOrder(ItemSwitchOrderParam param)
        {
            if (param?.OrderItemIds == null || param.OrderItemIds.Count == 0) throw new MessageException("请选择要转的菜品");
            // Only the source consumption is checked here. A target in another consumption is
            // checked after it is loaded.
            if (FinishedStatuses.Contains(OrderLogic.Consumption.ConsumptionStatus)) throw new MessageException("订单已结束，不能转菜");
            var items = OrderLogic.OrderItems.Where(t => param.OrderItemIds.Contains(t.Id)).ToList();
            if (items.Count == 0) throw new MessageException("未找到要移动的菜品");
            // Cart items and returned dishes reject the whole request rather than being skipped.
            if (items.Any(t => t.IsShopCart)) throw new MessageException("购物车中的菜品不能转菜");
            if (items.Any(t => t.IsReturn == 1)) throw new MessageException("已退的菜品不能转菜");

            long aimOrderId = param.AimOrderId;
            // This uses the same open-table rule as copying, but here a target table id is then
            // required.
            if (aimOrderId <= 0)
            {
                if (param.AimTableId <= 0) throw new MessageException("请选择目标桌台");
                aimOrderId = await OrderService.AddOrderBySingle(new AddOrderVModel
                {
                    TableId = param.AimTableId,
                    PeopleNum = 1,
                    CreateBy = param.OperatorId,
                    OrderSource = OrderSourceType.POS,
                    PropertyType = OrderPropertyType.Standard
                });
            }
            var db = Db;
            var aimOrder = await db.Queryable<PosOrderInfo>().InSingleAsync(aimOrderId);
            if (aimOrder == null || aimOrder.StatusCode != 1) throw new MessageException("目标订单不存在");
            // This is rejected only when every selected dish already sits in the target order.
            // With a mix, only the others actually move.
            if (items.All(t => t.OrderId == aimOrderId)) throw new MessageException("目标桌台不能为当前桌台");
            string names = string.Join("、", items.Select(t => $"{t.ItemName}×{t.ItemNum:0.##}"));
            // Source table names are taken before anything moves, de-duplicated and comma-joined.
            // For example, dishes from A1, A1 and A2 give "A1,A2".
            string fromTables = string.Join(",", items.Select(t => OrderLogic.Orders.First(o => o.OrderItems.Contains(t)).Order.TableName).Distinct());

            // Within one consumption only order membership changes, so a single save and a single
            // log suffice.
            if (aimOrder.ConsumptionId == OrderLogic.Consumption.Id)
            {
                MoveToOrder(OrderLogic, items, aimOrderId);
                var result = await db.UseTranAsync(async () =>
                {
                    await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param.OperatorId, param.OperatorName);
                    await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.ItemSwitchOrder, "转菜", $"{fromTables}转菜到{aimOrder.TableName}：{names}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                });
                // SqlSugar's UseTranAsync reports a failure through its result instead of
                // throwing, so the failure is turned into a MessageException here.
                if (!result.IsSuccess) throw new MessageException("转菜失败：" + result.ErrorMessage);
                await ThenRefreshConsumptionAsync();
                return;
            }

            // The target consumption is loaded as its own logic. OrderLogic stays the source, and
            // both are saved below.
            var aimLogic = await CreateConsumptionLogicByConsumptionId(aimOrder.ConsumptionId);
            if (FinishedStatuses.Contains(aimLogic.Consumption.ConsumptionStatus)) throw new MessageException($"桌台[{aimOrder.TableName}]的订单已结束");
            var aimModel = aimLogic.Orders.FirstOrDefault(t => t.Order.Id == aimOrderId) ?? throw new MessageException("目标订单不存在");
            long aimCid = aimLogic.Consumption.Id;
            void SetTarget(OrderItemData item)
            {
                item.OrderId = aimOrderId;
                item.ConsumptionId = aimCid;
                foreach (var sub in item.AllSubItems()) SetTarget(sub);
            }
            foreach (var item in items)
            {
                // The dish leaves this consumption before its OrderId and ConsumptionId, and those
                // of all its sub-items, are rewritten to the target's. It is then added to the
                // target order model.
                RemoveFromOrder(item);
                SetTarget(item);
                aimModel.OrderItems.Add(item);
            }
            // A target still below Ordered (for example one just opened) is raised to Ordered
            // because it now holds placed dishes. The order row is raised the same way inside the
            // transaction, and the "<" guard there never lowers a later status.
            if (aimLogic.Consumption.ConsumptionStatus < DiningOrderStatus.Ordered)
            {
                aimLogic.Consumption.ConsumptionStatus = DiningOrderStatus.Ordered;
            }
            var switchResult = await db.UseTranAsync(async () =>
            {
                // 先保存目标消费单（菜品改属目标），再保存本消费单（不会把已转走的菜品标记删除）
                await ConsumptionDbMapper.SaveAsync(db, aimLogic, param.OperatorId, param.OperatorName);
                await db.Updateable<PosOrderInfo>().SetColumns(t => t.OrderStatus == DiningOrderStatus.Ordered)
                    .Where(t => t.Id == aimOrderId && t.OrderStatus < DiningOrderStatus.Ordered).ExecuteCommandAsync();
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param.OperatorId, param.OperatorName);
                // One log is written per consumption with identical text, so both tables'
                // histories show the switch.
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.ItemSwitchOrder, "转菜", $"{fromTables}转菜到{aimOrder.TableName}：{names}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                await AddOperationLogAsync(db, aimLogic.Consumption, LogOperationType.ItemSwitchOrder, "转菜", $"{fromTables}转菜到{aimOrder.TableName}：{names}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!switchResult.IsSuccess) throw new MessageException("转菜失败：" + switchResult.ErrorMessage);
            await ThenRefreshConsumptionAsync();
            // Both consumptions changed, so both ids are passed for upload.
            NotifyUpload(OrderLogic.Consumption.Id, aimCid);
        }

        #endregion

        #region 并台

        /// <summary>
        /// 并台：并入的订单（本消费单的订单）的全部菜品移到目标订单，并入的订单取消并清台。
        /// 目标在其他消费单时：本消费单没有其他订单则取消，其支付、优惠、订金转入目标消费单；
        /// 重算并保存，记录操作日志。完成后本服务改为目标消费单
        /// </summary>
        public async Task MergeOrder(MergeOrderParamVModel param)
        {
            // Both order ids must be positive, and merging an order into itself is refused next.
            if (param == null || param.FromOrderId <= 0 || param.ToOrderId <= 0) throw new MessageException("目标订单信息不能为空");
            if (param.FromOrderId == param.ToOrderId) throw new MessageException("不能并到同一桌台");
            // The merged order must belong to this service's consumption. The target may be in any
            // consumption.
            var fromModel = OrderLogic.Orders.FirstOrDefault(t => t.Order.Id == param.FromOrderId) ?? throw new MessageException("并入的订单不存在");
            if (FinishedStatuses.Contains(OrderLogic.Consumption.ConsumptionStatus)) throw new MessageException("订单已结束，不能并台");
            var db = Db;
            long toOrderId = param.ToOrderId;
            var toOrder = await db.Queryable<PosOrderInfo>().InSingleAsync(toOrderId);
            if (toOrder == null || toOrder.StatusCode != 1) throw new MessageException("目标订单不存在");

            long fromCid = OrderLogic.Consumption.Id;
            long toCid = toOrder.ConsumptionId;
            bool sameConsumption = toCid == fromCid;
            // For the same consumption, OrderLogic is reused, so moving and saving happen on one
            // object and the single save below covers both sides.
            var toLogic = sameConsumption ? OrderLogic : await CreateConsumptionLogicByConsumptionId(toCid);
            if (FinishedStatuses.Contains(toLogic.Consumption.ConsumptionStatus)) throw new MessageException($"桌台[{toOrder.TableName}]的订单已结束");
            var toModel = toLogic.Orders.FirstOrDefault(t => t.Order.Id == toOrderId) ?? throw new MessageException("目标订单不存在");

            // 购物车菜品不随并台移动（留在购物车由设备下单）
            var items = fromModel.OrderItems.Where(t => !t.IsShopCart).ToList();
            void SetTarget(OrderItemData item)
            {
                item.OrderId = toOrderId;
                item.ConsumptionId = toCid;
                foreach (var sub in item.AllSubItems()) SetTarget(sub);
            }
            foreach (var item in items)
            {
                fromModel.OrderItems.Remove(item);
                SetTarget(item);
                toModel.OrderItems.Add(item);
            }
            // Cart items left in the merged order are dropped from memory only. The consumption's
            // open cart rows are re-pointed to the target consumption inside the transaction.
            fromModel.OrderItems.RemoveAll(t => t.IsShopCart);
            OrderLogic.Orders.Remove(fromModel);
            // fromEmpty is true when the merged order was this consumption's last one.
            bool fromEmpty = OrderLogic.Orders.Count == 0;
            // There are three MainOrderId cases. Another consumption with nothing left gives 0.
            // Another consumption with orders left, where the main order was merged, gives the
            // first remaining order. The same consumption gives the target order. Example: orders
            // 11 (main) and 12 in one consumption, merging 11 into 12, gives MainOrderId 12.
            if (!sameConsumption && fromEmpty && OrderLogic.Consumption.MainOrderId == param.FromOrderId)
            {
                OrderLogic.Consumption.MainOrderId = 0;
            }
            if (!sameConsumption && !fromEmpty && OrderLogic.Consumption.MainOrderId == param.FromOrderId)
            {
                OrderLogic.Consumption.MainOrderId = OrderLogic.Orders[0].Order.Id;
            }
            if (sameConsumption && OrderLogic.Consumption.MainOrderId == param.FromOrderId)
            {
                OrderLogic.Consumption.MainOrderId = toOrderId;
            }
            string content = $"{fromModel.Order.TableName}并台到{toOrder.TableName}";
            var now = DateTime.Now;
            long fromOrderId = param.FromOrderId;
            var result = await db.UseTranAsync(async () =>
            {
                // The target is saved first. In the same-consumption case this is also the only
                // save of the source, since toLogic and OrderLogic are the same object.
                await ConsumptionDbMapper.SaveAsync(db, toLogic, param.OperatorId, param.OperatorName);
                // The merged order row is cancelled, its table cleared and its StatusCode set to
                // 0. The cancel reason is the "from-table 并台到 to-table" text.
                await db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo { OrderStatus = DiningOrderStatus.Cancel, IsClearTable = 1, StatusCode = 0, CancelReason = content, CancelTime = now, ModifiedOn = now })
                    .Where(t => t.Id == fromOrderId).ExecuteCommandAsync();
                await db.Updateable<PosShopCartInfo>().SetColumns(t => t.ConsumptionId == toCid).Where(t => t.ConsumptionId == fromCid && t.StatusCode == 1).ExecuteCommandAsync();
                if (!sameConsumption)
                {
                    // An emptied source consumption hands its pay, promo and deposit rows to the
                    // target and is then cancelled. Otherwise it is saved with its remaining
                    // orders and its table list is refreshed.
                    if (fromEmpty)
                    {
                        await db.Updateable<PosConsumptionPayInfo>().SetColumns(t => t.ConsumptionId == toCid).Where(t => t.ConsumptionId == fromCid).ExecuteCommandAsync();
                        await db.Updateable<PosConsumptionPromoInfo>().SetColumns(t => t.ConsumptionId == toCid).Where(t => t.ConsumptionId == fromCid).ExecuteCommandAsync();
                        await db.Updateable<PosConsumptionDepositInfo>().SetColumns(t => t.ConsumptionId == toCid).Where(t => t.ConsumptionId == fromCid).ExecuteCommandAsync();
                        await db.Updateable<PosConsumptionInfo>()
                            .SetColumns(t => new PosConsumptionInfo { ConsumptionStatus = (int)DiningOrderStatus.Cancel, StatusCode = 0, CancelReason = content, CancelTime = now, ModifiedOn = now })
                            .Where(t => t.Id == fromCid).ExecuteCommandAsync();
                    }
                    else
                    {
                        await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param.OperatorId, param.OperatorName);
                        await RefreshConsumptionTablesAsync(db, fromCid, param.OperatorId, param.OperatorName);
                    }
                }
                // The target's table list is refreshed in every case because it now holds the
                // merged table's dishes.
                await RefreshConsumptionTablesAsync(db, toCid, param.OperatorId, param.OperatorName);
                await AddOperationLogAsync(db, toLogic.Consumption, LogOperationType.MergeOrder, "并台", content, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("并台失败：" + result.ErrorMessage);
            // Whether a cart was loaded is captured before OrderLogic is replaced, so the cart is
            // reloaded for the target consumption only if there was one.
            bool withCart = ShopCart != null;
            // After a merge this service always represents the target consumption, even when the
            // source still has orders.
            OrderLogic = await CreateConsumptionLogicByConsumptionId(toCid);
            ShopCart = null;
            if (withCart) await LoadShopCartAsync();
            NotifyUpload(toCid, fromCid);
        }

        #endregion
    }
}
