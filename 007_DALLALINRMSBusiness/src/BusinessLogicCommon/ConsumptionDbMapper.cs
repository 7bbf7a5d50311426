/*
 * Moves a consumption between its database tables and the in-memory ConsumptionLogic. LoadAsync
 * reads every active row (status_code 1), copies entities into logic data by matching property
 * names, rebuilds each order's dish tree and passes everything to
 * ConsumptionLogic.CreateConsumptionLogic. SaveAsync recalculates amounts, upserts the
 * consumption, orders, dishes, fees and promotions, then sets status_code 0 on rows that are no
 * longer present. Both copy helpers use one shared Json.NET serializer, whose resolver stops five
 * order fields from being overwritten on save.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单金额逻辑与数据库表（pos_consumption / pos_order / pos_order_dish / pos_order_fee /
    /// pos_consumption_promo / pos_consumption_pay / pos_consumption_deposit）之间的读写。
    /// 同名属性互相复制；菜品按 parent_item_id 组成树（加料、做法、子菜）。
    /// </summary>
    internal static class ConsumptionDbMapper
    {
        /// <summary>
        /// Shared by Map and Populate. Ignoring nulls is what stops Populate from blanking target
        /// fields. The error handler marks every conversion error as handled, so a property whose
        /// types do not fit is skipped silently instead of failing the copy.
        /// </summary>
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true,
            ContractResolver = new OrderReadOnlyFieldsResolver()
        });

        /// <summary>
        /// 订单的状态、类型、性质、桌台备注与联台名称由各自的更新语句修改：从金额逻辑复制时略过（订单表读取时照常复制）
        /// </summary>
        private sealed class OrderReadOnlyFieldsResolver : DefaultContractResolver
        {
            private static readonly string[] ReadOnlyFields = { nameof(OrderData.OrderStatus), nameof(OrderData.OrderType), nameof(OrderData.OrderProperty), nameof(OrderData.TableRemark), nameof(OrderData.GroupName) };

            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // Only serialization is suppressed, and only for properties declared on OrderData.
                // Copying OrderData into PosOrderInfo therefore leaves these columns alone, while
                // Map<OrderData>(entity) still fills them because entity properties serialize
                // normally.
                if (property.DeclaringType == typeof(OrderData) && ReadOnlyFields.Contains(property.UnderlyingName)) property.ShouldSerialize = _ => false;
                return property;
            }
        }

        /// <summary>
        /// 同名属性复制为新对象
        /// </summary>
        public static T Map<T>(object source) where T : new()
        {
            // A null source yields default, which is null for class types, not an empty object.
            if (source == null) return default;
            return JObject.FromObject(source, Serializer).ToObject<T>(Serializer) ?? new T();
        }

        /// <summary>
        /// 同名属性复制到已有对象（来源中为 null 的属性不覆盖）
        /// </summary>
        public static void Populate(object source, object target)
        {
            if (source == null || target == null) return;
            // Populate only touches properties present in the JSON, so nulls and the skipped order
            // fields keep the target's existing values.
            using var reader = JObject.FromObject(source, Serializer).CreateReader();
            Serializer.Populate(reader, target);
        }

        #region 读取

        /// <summary>
        /// 读取消费单的全部数据组成金额逻辑
        /// </summary>
        public static async Task<ConsumptionLogic> LoadAsync(ISqlSugarClient db, PosConsumptionInfo consumption)
        {
            long cid = consumption.Id;
            // All seven reads filter on status_code 1, the flag SaveAsync clears for removed rows.
            // The OrderBy clauses fix the order of orders, dishes, promotions and payments inside
            // the logic.
            var orders = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).OrderBy(t => t.CreatedOn).ToListAsync();
            var dishes = await db.Queryable<PosOrderDishInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).OrderBy(t => t.SortIndex).ToListAsync();
            var fees = await db.Queryable<PosOrderFeeInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ToListAsync();
            var promos = await db.Queryable<PosConsumptionPromoInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).OrderBy(t => t.SortIndex).ToListAsync();
            var pays = await db.Queryable<ConsumptionPayData>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).OrderBy(t => t.CreatedOn).ToListAsync();
            var refunds = await db.Queryable<ConsumptionPayRefundData>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ToListAsync();
            var deposits = await db.Queryable<PosConsumptionDepositInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ToListAsync();

            var consumptionData = Map<ConsumptionData>(consumption);
            var orderModels = orders.Select(o =>
            {
                // Dishes are split by OrderId before the tree is built, so a parent in another
                // order is not found and its child becomes a root.
                var orderItems = BuildItemTree(dishes.Where(d => d.OrderId == o.Id).ToList());
                var orderFees = fees.Where(f => f.OrderId == o.Id).Select(Map<OrderFeeData>).ToList();
                var orderData = Map<OrderData>(o);
                // 订单业务扩展信息（已检查必点菜、快餐已改人数……）从 business_extra 读回
                orderData.BusinessExtraVm = o.BusinessExtraVm;
                return new OrderModel(orderData, orderFees, orderItems);
            }).ToList();
            // Refunds are attached to their payment by PaymentId; a refund whose payment is not
            // active is dropped.
            var payModels = pays.Select(p => new ConsumptionPayVModel
            {
                Pay = p,
                Refunds = refunds.Where(r => r.PaymentId == p.Id).ToList()
            }).ToList();
            var promoDatas = promos.Select(p =>
            {
                var data = Map<ConsumptionPromoData>(p);
                // Fields that differ in name or type are set by hand: the int is cast to
                // OrderPromoType and ItemNum becomes Quantity. SaveAsync reverses both.
                data.PromoType = (DALLALIN.RMS.BusinessLogicCommon.Enums.OrderPromoType)p.PromoType;
                data.Quantity = p.ItemNum;
                return data;
            }).ToList();
            var depositDatas = deposits.Select(Map<ConsumptionDepositData>).ToList();

            var logic = ConsumptionLogic.CreateConsumptionLogic(consumptionData, payModels, promoDatas, depositDatas, orderModels);
            logic.TotalPromoActivites = await ConsumptionService.LoadPromoActivitiesAsync(db);
            // 会员登录时写入的会员卡信息（CardExtra），重新加载后仍在
            if (consumption.CardId > 0 && !string.IsNullOrWhiteSpace(consumption.CardExtra))
                logic.CardInfo = JsonConvert.DeserializeObject<DALLALIN.RMS.BusinessLogicCommon.Models.CardDetailVModel>(consumption.CardExtra);
            return logic;
        }

        /// <summary>
        /// 市别名称（未选市别时为空）
        /// </summary>
        private static string TimespanName(long businessTimespanId) =>
            DataCache.Instance.BusinessTimespans.FirstOrDefault(t => t.BusinessTimespanId == businessTimespanId)?.BusinessTimespanName ?? string.Empty;

        private static List<OrderItemData> BuildItemTree(List<PosOrderDishInfo> dishes)
        {
            var datas = dishes.Select(d =>
            {
                var data = Map<OrderItemData>(d);
                // Guid falls back to the row Id as text when UId is empty. SaveItemAsync writes
                // Guid back to UId, so the fallback is stored on the next save.
                data.Guid = string.IsNullOrEmpty(d.UId) ? d.Id.ToString() : d.UId;
                data.ItemPrice = d.ItemOriginPrice;
                data.Quantity = d.ItemNum;
                // Every loaded dish is already saved, so none counts as a cart item.
                data.IsShopCart = false;
                data.BizExtra = d.BusinessExtra;
                return (entity: d, data);
            }).ToList();
            var byId = datas.ToDictionary(t => t.data.Id, t => t);
            var roots = new List<OrderItemData>();
            foreach (var (entity, data) in datas)
            {
                // A child is filed by kind: IsFeeding 1 goes to FeedItems, otherwise a RequestId
                // above 0 goes to CookItems, otherwise ChildItems. Example: root 10 with rows 11
                // (IsFeeding 1) and 12 (RequestId 5) gives FeedItems [11] and CookItems [12].
                // Children keep the SortIndex order of the query.
                if (entity.ParentItemId > 0 && byId.TryGetValue(entity.ParentItemId, out var parent))
                {
                    if (entity.IsFeeding == 1) parent.data.FeedItems.Add(data);
                    else if (entity.RequestId > 0) parent.data.CookItems.Add(data);
                    else parent.data.ChildItems.Add(data);
                }
                else
                {
                    // A row with no parent, or whose parent is not among this order's active rows,
                    // becomes a top-level item.
                    roots.Add(data);
                }
            }
            return roots;
        }

        #endregion

        #region 保存

        /// <summary>
        /// 把金额逻辑（不含购物车菜品）写回数据库：消费单金额与状态、订单、菜品、费用、优惠。
        /// 已不在逻辑中的菜品、费用、优惠标记删除（status_code=0）。调用方负责事务。
        /// </summary>
        public static async Task SaveAsync(ISqlSugarClient db, ConsumptionLogic logic, long operatorId = 0, string operatorName = null)
        {
            // Amounts are recalculated first, so everything written below matches the current
            // logic.
            logic.CalcConsumptionAmount();
            var now = DateTime.Now;
            long cid = logic.Consumption.Id;

            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(cid) ?? new PosConsumptionInfo { CreatedBy = operatorId, StatusCode = 1 };
            // Taken before Populate; Id is then forced back to the logic's id so the upsert
            // targets the right row.
            bool isNew = consumption.Id == 0;
            Populate(logic.Consumption, consumption);
            consumption.Id = cid;
            consumption.OrderNum = logic.Orders.Count;
            // Order ids are joined with commas, e.g. orders 101 and 102 give "101,102";
            // MainOrderId is 0 when there is no main order.
            consumption.OrderIds = string.Join(",", logic.Orders.Select(t => t.Order.Id));
            consumption.MainOrderId = logic.MainOrder?.Order?.Id ?? 0;
            // 区域与市别按订单写（报表的区域分布、餐段分布按它们统计）
            var floorOrders = logic.Orders.Where(t => t.Order.FloorId > 0).ToList();
            // Orders without a floor are left out and ids are deduplicated, e.g. floors 3, 3, 5
            // give "3,5"; names are deduplicated separately.
            consumption.FloorIds = string.Join(",", floorOrders.Select(t => t.Order.FloorId).Distinct());
            consumption.FloorNames = string.Join(",", floorOrders.Select(t => t.Order.FloorName).Distinct());
            consumption.BusinessTimespanId = logic.MainOrder?.Order?.BusinessTimespanId ?? 0;
            consumption.BusinessTimespanName = TimespanName(consumption.BusinessTimespanId);
            consumption.ModifiedOn = now;
            if (isNew) consumption.CreatedOn = now;
            await db.Storageable(consumption).ExecuteCommandAsync();

            // Ids of everything saved in this call; rows of the consumption that are missing from
            // these lists are soft deleted afterwards.
            var keepItemIds = new List<long>();
            var keepFeeIds = new List<long>();
            foreach (var order in logic.Orders)
            {
                // Existing order rows are updated in place. Because of the resolver, the five
                // protected order fields keep their stored values, and a new row keeps the
                // entity's initial values for them.
                var orderEntity = await db.Queryable<PosOrderInfo>().InSingleAsync(order.Order.Id) ?? new PosOrderInfo { CreatedOn = now, CreatedBy = operatorId, CreatedName = operatorName, StatusCode = 1 };
                Populate(order.Order, orderEntity);
                orderEntity.ConsumptionId = cid;
                orderEntity.BusinessTimespanName = TimespanName(orderEntity.BusinessTimespanId);
                orderEntity.ConsumptionSerialNumber = consumption.SerialNumber;
                orderEntity.IsGroupMain = order == logic.MainOrder ? 1 : 0;
                // Cart and removed items are not written, so their old rows fall out of
                // keepItemIds and are marked deleted below.
                var orderItems = order.OrderItems.Where(t => !t.IsShopCart && !t.IsRemoved).ToList();
                // Returned items and inactive fees are left out of the sums. Example: items priced
                // 30 and 20 with the 20 one returned, plus an active fee of 5, give item 30,
                // service 5 and total 35.
                orderEntity.ItemOriginSaleAmount = orderItems.Where(t => t.IsReturn == 0).Sum(t => t.TotalOriginAmount);
                orderEntity.ItemActualAmount = orderItems.Where(t => t.IsReturn == 0).Sum(t => t.TotalActualAmount);
                orderEntity.ServiceOriginAmount = order.OrderFees.Where(t => t.StatusCode == 1).Sum(t => t.OriginAmount);
                orderEntity.ServiceActualAmount = order.OrderFees.Where(t => t.StatusCode == 1).Sum(t => t.ActualAmount);
                orderEntity.TotalOriginAmount = orderEntity.ItemOriginSaleAmount + orderEntity.ServiceOriginAmount;
                orderEntity.TotalActualAmount = orderEntity.ItemActualAmount + orderEntity.ServiceActualAmount;
                orderEntity.ModifiedOn = now;
                await db.Storageable(orderEntity).ExecuteCommandAsync();

                // One counter per order, shared through the recursive saves. It only advances for
                // new rows, so existing dishes keep their SortIndex.
                int sort = 0;
                foreach (var item in orderItems)
                {
                    // 下单人：菜品首次保存时记为操作人（已下单列表按它显示）
                    item.CreatedName ??= operatorName;
                    await SaveItemAsync(db, item, orderEntity, 0, keepItemIds, ref_sort: () => ++sort, now, operatorId);
                }
                foreach (var fee in order.OrderFees)
                {
                    // The lookup runs before a new id is assigned, so a fee with Id 0 always gets
                    // a new entity.
                    var feeEntity = await db.Queryable<PosOrderFeeInfo>().InSingleAsync(fee.Id) ?? new PosOrderFeeInfo { CreatedOn = now };
                    if (fee.Id == 0) fee.Id = ConsumptionLogic.GetSnowFlakeId();
                    Populate(fee, feeEntity);
                    feeEntity.OrderId = orderEntity.Id;
                    feeEntity.ConsumptionId = cid;
                    feeEntity.ModifiedOn = now;
                    await db.Storageable(feeEntity).ExecuteCommandAsync();
                    // Every fee in the order is kept, including ones whose StatusCode is not 1;
                    // only fees that have left the logic are marked deleted.
                    keepFeeIds.Add(fee.Id);
                }
            }

            // The soft delete covers the whole consumption, so dishes and fees of orders that left
            // the logic are cleared too; order rows themselves are not touched here.
            await db.Updateable<PosOrderDishInfo>().SetColumns(t => t.StatusCode == 0)
                .Where(t => t.ConsumptionId == cid && t.StatusCode == 1 && !keepItemIds.Contains(t.Id)).ExecuteCommandAsync();
            await db.Updateable<PosOrderFeeInfo>().SetColumns(t => t.StatusCode == 0)
                .Where(t => t.ConsumptionId == cid && t.StatusCode == 1 && !keepFeeIds.Contains(t.Id)).ExecuteCommandAsync();

            var keepPromoIds = new List<long>();
            int promoSort = 0;
            foreach (var promo in logic.ConsumptionPromos)
            {
                if (promo.Id == 0) promo.Id = ConsumptionLogic.GetSnowFlakeId();
                var promoEntity = await db.Queryable<PosConsumptionPromoInfo>().InSingleAsync(promo.Id) ?? new PosConsumptionPromoInfo { CreatedOn = now, CreatedBy = operatorId, CreatedName = operatorName, StatusCode = 1 };
                Populate(promo, promoEntity);
                promoEntity.ConsumptionId = cid;
                promoEntity.ConsumptionSerialNumber = consumption.SerialNumber;
                promoEntity.BusinessDate = consumption.BusinessDate;
                promoEntity.PromoType = (int)promo.PromoType;
                // A blank name is filled from the promotion code.
                promoEntity.PromoName = promoEntity.PromoName.IsNullOrWhiteSpace() ? ConsumptionLogic.GetPromoName(promo.PromoCode) : promoEntity.PromoName;
                promoEntity.ItemNum = promo.Quantity;
                // Renumbered from 1 on every save, in list order, which is the order LoadAsync
                // reads back.
                promoEntity.SortIndex = ++promoSort;
                promoEntity.ModifiedOn = now;
                await db.Storageable(promoEntity).ExecuteCommandAsync();
                keepPromoIds.Add(promo.Id);
            }
            // Promotions dropped from the logic are marked deleted; payments and deposits are not
            // written by this method.
            await db.Updateable<PosConsumptionPromoInfo>().SetColumns(t => t.StatusCode == 0)
                .Where(t => t.ConsumptionId == cid && t.StatusCode == 1 && !keepPromoIds.Contains(t.Id)).ExecuteCommandAsync();
        }

        /// <summary>
        /// Saves one dish and then its sub items depth first; each row points to its parent through
        /// ParentItemId.
        /// </summary>
        private static async Task SaveItemAsync(ISqlSugarClient db, OrderItemData item, PosOrderInfo order, long parentId, List<long> keepIds, Func<int> ref_sort, DateTime now, long operatorId)
        {
            if (item.Id == 0) item.Id = ConsumptionLogic.GetSnowFlakeId();
            var entity = await db.Queryable<PosOrderDishInfo>().InSingleAsync(item.Id);
            bool isNew = entity == null;
            // New rows default order date and ordering staff to now and the operator before
            // Populate runs, so values carried by the item take precedence.
            entity ??= new PosOrderDishInfo { CreatedOn = now, CreatedBy = operatorId, OrderDate = now, OrderStaffId = operatorId, StatusCode = 1 };
            Populate(item, entity);
            // 大类按点菜时记下的菜品类别（报表的大类按它统计）
            entity.BigItemTypeId = item.ItemTypeExtraVm?.BigDishTypeId ?? entity.BigItemTypeId;
            entity.BigItemTypeName = item.ItemTypeExtraVm?.BigDishTypeName ?? entity.BigItemTypeName;
            entity.UId = item.Guid;
            // 菜品业务扩展信息（赠送原因、智盘标签等）存于 business_extra
            entity.BusinessExtra = item.BizExtra ?? entity.BusinessExtra;
            entity.OrderId = order.Id;
            entity.ConsumptionId = order.ConsumptionId;
            entity.ConsumptionSerialNumber = order.ConsumptionSerialNumber;
            entity.TableId = order.TableId;
            entity.TableName = order.TableName;
            entity.BusinessDate = order.BusinessDate;
            entity.OrderProperty = order.OrderProperty;
            // Set from the caller, overriding any ParentItemId copied by Populate; top-level items
            // get 0.
            entity.ParentItemId = parentId;
            // Example: a new dish A with a feed item B and a cook item C gets SortIndex 1, 2 and
            // 3, because the parent is saved before its children.
            if (isNew) entity.SortIndex = ref_sort();
            entity.ModifiedOn = now;
            await db.Storageable(entity).ExecuteCommandAsync();
            keepIds.Add(item.Id);

            foreach (var feed in item.FeedItems ?? new List<OrderItemData>())
            {
                await SaveItemAsync(db, feed, order, item.Id, keepIds, ref_sort, now, operatorId);
                // The flag is written separately so the row reloads as a feed item. Cook and child
                // items get no flag and reload as CookItems only when their RequestId is above 0.
                await db.Updateable<PosOrderDishInfo>().SetColumns(t => t.IsFeeding == 1).Where(t => t.Id == feed.Id).ExecuteCommandAsync();
            }
            foreach (var sub in (item.CookItems ?? new List<OrderItemData>()).Concat(item.ChildItems ?? new List<OrderItemData>()))
            {
                await SaveItemAsync(db, sub, order, item.Id, keepIds, ref_sort, now, operatorId);
            }
        }

        #endregion
    }
}
