/*
 * Edits items in the consumption held by OrderLogic and builds new items from cached dish data.
 * Cart edits change the in-memory OrderItemData objects, call OrderLogic.CalcConsumptionAmount
 * where prices or contents change, and then persist through SaveShopCartAsync. Changes to dishes
 * already ordered write PosOrderDishInfo rows in a transaction before touching memory.
 * PrepareCartSubItem gives sub-items the ids and parent links a cart item needs. NewItemFromDish
 * turns a BiDishInfo and its spec maps from DataCache into a cart item; both the packing-box
 * builder and GetMustOrderItemForSaveOrder use it, the latter to report dishes still required
 * before an order is placed.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：购物车菜品编辑、营销员、原价、餐盒、下单必点菜品
    /// </summary>
    public partial class ConsumptionService
    {
        #region 购物车菜品编辑

        /// <summary>
        /// 修改购物车中套餐、多拼、拼菜的子菜：按菜品组标识找购物车主菜品，子菜换成传入的子菜（补齐条目标识），
        /// 备注改为传入的备注，重算并保存购物车
        /// </summary>
        public async Task ChangeShopCartChildItemInfo(string groupUniFlag, string remark, List<OrderItemData> childItems)
        {
            // The flag may match either an item's GroupUniFlag or its Guid, and the first match
            // wins.
            var item = OrderLogic.GetShopCartItems().FirstOrDefault(t => t.GroupUniFlag == groupUniFlag || t.Guid == groupUniFlag);
            if (item == null) throw new MessageException("购物车中没有该菜品");
            if (childItems == null || childItems.Count == 0) throw new MessageException("子菜不能为空");
            // Each new child gets ids and links to the found item. The new list then replaces the
            // old one wholesale, so any child not passed in is dropped.
            foreach (var child in childItems)
            {
                PrepareCartSubItem(child, item);
            }
            item.ChildItems = childItems;
            item.Remark = remark;
            // Amounts are recalculated before saving, so the stored cart carries totals for the
            // new children.
            OrderLogic.CalcConsumptionAmount();
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 修改购物车菜品：按菜品键（菜品组标识、条目标识或条目Id）找购物车菜品，换成编辑后的菜品
        /// （与键相同的编辑菜品，否则按顺序对应；保留原条目Id、标识与所属订单），重算并保存购物车
        /// </summary>
        public async Task ChangeShopCartItems(List<string> keys, List<OrderItemData> editItems)
        {
            if (keys == null || keys.Count == 0) throw new MessageException("请选择菜品");
            if (editItems == null || editItems.Count == 0) throw new MessageException("编辑数据不能为空");
            var cartItems = OrderLogic.GetShopCartItems();
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                // A key may be a GroupUniFlag, a Guid or an Id as text. A key with no cart match
                // aborts the call with an error.
                var old = cartItems.FirstOrDefault(t => t.GroupUniFlag == key || t.Guid == key || t.Id.ToString() == key);
                if (old == null) throw new MessageException("购物车中没有该菜品");
                // An edit is matched by the same key or by the old item's non-zero Id; otherwise
                // the edit at the key's position is used. For example, keys [a, b] with edits [x,
                // y] pair b with y. With no match and no edit at that index, the key is skipped.
                var edit = editItems.FirstOrDefault(t => t.GroupUniFlag == key || t.Guid == key || (t.Id != 0 && t.Id == old.Id))
                    ?? (i < editItems.Count ? editItems[i] : null);
                if (edit == null) continue;
                // Identity and ownership fields come from the old item, so the replacement takes
                // over its place and links whatever the edit carried.
                edit.Id = old.Id;
                edit.Guid = old.Guid;
                edit.GroupUniFlag = old.GroupUniFlag;
                edit.ParentItemId = old.ParentItemId;
                edit.OrderId = old.OrderId;
                edit.ConsumptionId = old.ConsumptionId;
                edit.IsShopCart = true;
                if (edit.ItemNum <= 0) throw new MessageException($"{edit.ItemName}的数量必须大于0");
                foreach (var sub in edit.AllSubItems().ToList())
                {
                    PrepareCartSubItem(sub, edit);
                }
                // The edit replaces the old object at the same index in its owning order's list,
                // which keeps the item order.
                var order = OrderLogic.Orders.First(t => t.OrderItems.Contains(old));
                order.OrderItems[order.OrderItems.IndexOf(old)] = edit;
            }
            OrderLogic.CalcConsumptionAmount();
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 购物车子项：补齐条目Id与标识，挂到主菜品下，标记为购物车菜品
        /// </summary>
        private static void PrepareCartSubItem(OrderItemData sub, OrderItemData parent)
        {
            // Only missing ids and flags are generated, so existing sub-items keep theirs. An
            // empty GroupUniFlag inherits the parent's group.
            if (sub.Id == 0) sub.Id = ConsumptionLogic.GetSnowFlakeId();
            if (string.IsNullOrEmpty(sub.Guid)) sub.Guid = System.Guid.NewGuid().ToString("N");
            if (string.IsNullOrEmpty(sub.GroupUniFlag)) sub.GroupUniFlag = parent.GroupUniFlag;
            sub.ParentItemId = parent.Id;
            sub.OrderId = parent.OrderId;
            sub.ConsumptionId = parent.ConsumptionId;
            sub.IsShopCart = true;
            // Recursion walks nested sub-items, so each level points to its immediate parent and
            // carries the same order and consumption ids.
            foreach (var child in sub.AllSubItems()) PrepareCartSubItem(child, sub);
        }

        #endregion

        #region 营销员

        /// <summary>
        /// 购物车全部菜品（含子菜、做法、加料）的营销员改为指定员工（为 null 时清除），保存购物车
        /// </summary>
        public async Task ChangeShopCartCommissionStaff(BiStaffInfo staff)
        {
            var items = OrderLogic.GetShopCartItems();
            if (items.Count == 0) throw new MessageException("购物车中没有菜品");
            // Each cart item is flattened together with all its sub-items, so children get the
            // same staff as their dish.
            foreach (var item in items.SelectMany(t => new[] { t }.Concat(t.AllSubItems())))
            {
                // A null staff clears the assignment to id 0 and a null name.
                item.WaiterId = staff?.StaffId ?? 0;
                item.WaiterName = staff?.StaffName;
            }
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 已下单菜品（按菜品键）的营销员改为指定员工（为 null 时清除），写入菜品并记录操作日志
        /// </summary>
        public async Task ChangeOrderedDishCommissionStaff(BiStaffInfo staff, List<string> keys)
        {
            // Cart items are excluded here; only dishes already ordered are written to the
            // database.
            var items = FindItemsByKeys(keys).Where(t => !t.IsShopCart).ToList();
            if (items.Count == 0) throw new MessageException("没有可修改营销员的菜品");
            // Sub-items are included, so their dish rows are updated by id together with the main
            // dishes.
            var all = items.SelectMany(t => new[] { t }.Concat(t.AllSubItems())).ToList();
            var ids = all.Select(t => t.Id).ToList();
            long staffId = staff?.StaffId ?? 0;
            string staffName = staff?.StaffName;
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { WaiterId = staffId, WaiterName = staffName, ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
                // The log text names only the top-level dishes and uses a placeholder word when no
                // staff is given. Operator and authorizer are recorded as 0 and null.
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.ModifyTableHead, "修改营销员",
                    $"{string.Join("、", items.Select(t => t.ItemName))}的营销员改为{(staffName ?? "无")}", 0, null, 0, null);
            });
            if (!result.IsSuccess) throw new MessageException("修改营销员失败：" + result.ErrorMessage);
            // Memory is updated only after the transaction succeeds, so a failed write leaves the
            // loaded items unchanged.
            foreach (var item in all)
            {
                item.WaiterId = staffId;
                item.WaiterName = staffName;
            }
        }

        #endregion

        #region 原价

        /// <summary>
        /// 按菜品键改原价（菜品、规格的最新原价）：未手动改价的菜品，售价与原价相同时一起改；重算，
        /// 购物车菜品保存购物车，已下单菜品保存消费单
        /// </summary>
        public async Task AutoChangeOriginalItemPrice(Dictionary<string, decimal> itemKeyPriceMaps)
        {
            // A null or empty map returns without recalculating or saving anything.
            if (itemKeyPriceMaps == null || itemKeyPriceMaps.Count == 0) return;
            bool hasOrdered = false;
            foreach (var (key, price) in itemKeyPriceMaps)
            {
                if (price < 0) throw new MessageException("价格不正确");
                // Returned items are skipped.
                foreach (var item in FindItemsByKeys(new List<string> { key }).Where(t => t.IsReturn == 0))
                {
                    // The selling price follows the new original price only when it still equals
                    // the old original price and was never changed by hand. For example, price 20
                    // and origin 20 with a new price of 25 set both to 25. A reduced price of 18
                    // stays 18, and only the origin becomes 25.
                    if (item.ItemPrice == item.ItemOriginPrice && !item.IsManualUpdateDishPrice && item.IsChangePrice == 0)
                    {
                        item.ItemPrice = price;
                        item.OrItemPrice = price;
                    }
                    item.ItemOriginPrice = price;
                    // This becomes true once any affected item is already ordered. The flag passed
                    // on is true only when every changed item was a cart item.
                    hasOrdered |= !item.IsShopCart;
                }
            }
            OrderLogic.CalcConsumptionAmount();
            await SaveChangesAsync(!hasOrdered);
        }

        #endregion

        #region 餐盒

        /// <summary>
        /// 菜品（及其子菜）按规格设置的餐盒：餐盒菜品 × 每份数量 × 菜品数量，作为挂在该菜品下的购物车餐盒条目。
        /// 键为餐盒所属菜品的菜品组标识与餐盒菜品Id；没有餐盒时返回空字典
        /// </summary>
        public static Dictionary<string, OrderItemData> GetPackingBoxes(OrderItemData item)
        {
            var result = new Dictionary<string, OrderItemData>();
            // Returned items and lunch boxes get no boxes, so a box never gets a box of its own.
            if (item == null || item.IsReturn == 1 || item.ItemType == OrderDishItemType.LunchBox) return result;
            var specMaps = DataCache.Instance.DishSpecMaps;
            // Only the item and its direct ChildItems are checked, not deeper levels.
            var owners = new[] { item }.Concat(item.ChildItems ?? new List<OrderItemData>());
            foreach (var owner in owners)
            {
                // The map for the owner's exact spec is used when it names a box. An owner with
                // SpecId 0 falls back to the map of the dish's default spec.
                var map = specMaps.FirstOrDefault(t => t.DishId == owner.ItemId && t.SpecId == owner.SpecId && t.PackingBoxDishId > 0)
                    ?? (owner.SpecId == 0 ? specMaps.FirstOrDefault(t => t.DishId == owner.ItemId && t.IsDefault == 1 && t.PackingBoxDishId > 0) : null);
                if (map == null || map.PackingBoxDishNum <= 0) continue;
                var boxDish = DataCache.Instance.GetBaseDishById(map.PackingBoxDishId);
                if (boxDish == null) continue;
                decimal ownerNum = owner == item ? item.ItemNum : owner.ItemNum;
                // The box count is the per-portion count times the owner's ItemNum; for example, 2
                // boxes per portion with ItemNum 3 gives 6.
                var box = NewItemFromDish(boxDish, map.PackingBoxDishNum * ownerNum);
                if (box == null) continue;
                box.ItemType = OrderDishItemType.LunchBox;
                box.GroupQty = 2;
                box.PrincipalChildUniFlag = item.GroupUniFlag;
                box.IsTakeOut = 1;
                // The key uses the top item's GroupUniFlag even for a child owner, so a parent and
                // its children that use the same box dish merge into one entry. For example, 3
                // boxes from the parent and 1 from a child give ItemNum 4.
                string key = $"{item.GroupUniFlag}_{boxDish.DishId}";
                if (result.TryGetValue(key, out var same))
                {
                    same.ItemNum += box.ItemNum;
                    same.Quantity = same.ItemNum;
                }
                else
                {
                    result[key] = box;
                }
            }
            return result;
        }

        /// <summary>
        /// 由菜品（默认规格）生成购物车条目：售价、原价取规格价，单位、部门、收入科目、税率取菜品
        /// </summary>
        private static OrderItemData NewItemFromDish(BiDishInfo dish, decimal num, long specId = 0)
        {
            var maps = DataCache.Instance.DishSpecMaps.Where(t => t.DishId == dish.DishId).ToList();
            // The spec is chosen in this order: the requested spec if it has a map, else the
            // default spec, else any map. A dish with no maps yields price 0 and SpecId 0.
            var map = (specId > 0 ? maps.FirstOrDefault(t => t.SpecId == specId) : null) ?? maps.FirstOrDefault(t => t.IsDefault == 1) ?? maps.FirstOrDefault();
            decimal price = map?.DishPrice ?? 0;
            var spec = map == null ? null : DataCache.Instance.Specs.FirstOrDefault(t => t.SpecId == map.SpecId);
            var unitName = dish.UnitId > 0 ? DataCache.Instance.Units.FirstOrDefault(t => t.UnitId == dish.UnitId)?.UnitName : null;
            // One new Guid serves as both Guid and GroupUniFlag, so the item starts as its own
            // group.
            string guid = System.Guid.NewGuid().ToString("N");
            return new OrderItemData
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                Guid = guid,
                GroupUniFlag = guid,
                ItemId = dish.DishId,
                ItemSerial = dish.DishSerial,
                ItemName = dish.DishName,
                ItemAlias = dish.DishAlias,
                ItemTypeId = dish.DishTypeId,
                ItemType = OrderDishItemType.Dish,
                SpecId = map?.SpecId ?? 0,
                SpecName = spec?.SpecName,
                UnitId = dish.UnitId,
                UnitName = unitName,
                OrderUnitId = dish.OrderUnitId,
                UseDoubleUnit = dish.IsDoubleUnit == 1,
                UnitWeightRate = dish.UnitWeightRate,
                DishProperty = (OrderDishProperty)dish.DishProperty,
                IsTemp = dish.IsTemporary,
                DepartmentId = dish.DepartmentId,
                DepartmentName = DataCache.Instance.Departments.Find(t => t.DepartmentId == dish.DepartmentId)?.DepartmentName,
                IncomeSubjectId = dish.IncomeSubjectId,
                TaxRate = dish.TaxRate,
                EstimatedCosts = map?.EstimatedCosts ?? 0,
                ItemNum = num,
                Quantity = num,
                ItemPrice = price,
                OrItemPrice = price,
                ItemOriginPrice = price,
                IsShopCart = true
            };
        }

        #endregion

        #region 下单必点

        /// <summary>
        /// 必点方案：启用 1
        /// </summary>
        private const int MustPlanEnabled = 1;

        /// <summary>
        /// 必点方案：下单必选 1
        /// </summary>
        private const int MustPlanPlaceOrderMust = 1;

        /// <summary>
        /// 必点方案触发规则：2 按人头（其他按桌）
        /// </summary>
        private const int MustPlanTriggerByPeople = 2;

        /// <summary>
        /// 下单时还需点的必点菜品：今天有效、启用且下单必选的必点方案，方案中的菜品（或规格）
        /// 已点（购物车与已下单、未退）数量不足必点数量（按人头为 人数×数量，按桌为 桌数×数量）时，
        /// 给出该菜品与还需点的数量（按金额的方案给出方案中未点的菜品，由点菜人自选）
        /// </summary>
        public List<SaveOrderMustItemVModel> GetMustOrderItemForSaveOrder()
        {
            var result = new List<SaveOrderMustItemVModel>();
            var today = DateTime.Today;
            var db = Db;
            // Plans are filtered in the database on status, enable and must-at-order flags, then
            // by date in memory. IsAllDate 1 ignores the dates, and a ValidEndDate of
            // DateTime.MinValue means the plan has no end.
            var plans = db.Queryable<BmMustOrderPlanPublishedInfo>()
                .Where(t => t.StatusCode == 1 && t.IsEnable == MustPlanEnabled && t.PlaceOrderMust == MustPlanPlaceOrderMust)
                .ToList()
                .Where(t => t.IsAllDate == 1 || (t.ValidBeginDate.Date <= today && (t.ValidEndDate == DateTime.MinValue || t.ValidEndDate.Date >= today)))
                .ToList();
            if (plans.Count == 0) return result;
            var planIds = plans.Select(t => t.PlanId).ToList();
            var details = db.Queryable<BmMustOrderPlanDetailPublishedInfo>().Where(t => planIds.Contains(t.PlanId)).OrderBy(t => t.SortIndex).ToList();
            // Only items that are not returned count as already ordered.
            var items = OrderLogic.OrderItems.Where(t => t.IsReturn == 0).ToList();
            // Both counts are at least 1, so a consumption with 0 people or no orders still
            // requires one set.
            int people = Math.Max(1, OrderLogic.Consumption.PeopleNum);
            int tables = Math.Max(1, OrderLogic.Orders.Count);
            foreach (var plan in plans)
            {
                // Trigger rule 2 multiplies by people, and any other rule by the number of orders.
                // For example, a count of 1 gives 4 with 4 people, or 2 with 2 orders when counted
                // by table.
                decimal multiplier = plan.TriggerRule == MustPlanTriggerByPeople ? people : tables;
                decimal mustNum = plan.MustOrderTypeCount * multiplier;
                var planModel = new MustOrderPlanModel
                {
                    MustOrderRule = plan.MustOrderRule,
                    MustOrderType = plan.MustOrderType,
                    MustOrderTypeCount = (int)plan.MustOrderTypeCount
                };
                foreach (var detail in details.Where(t => t.PlanId == plan.PlanId))
                {
                    // For DataType 3 the DataId is a dish-spec map id, resolved to its dish and
                    // spec. Otherwise DataId is the dish id and the detail's own SpecId is used.
                    // Only types 2 and 3 go on.
                    long dishId = detail.DataType == 3 ? DataCache.Instance.DishSpecMaps.FirstOrDefault(t => t.DishSpecId == detail.DataId)?.DishId ?? 0 : detail.DataId;
                    long specId = detail.DataType == 3 ? DataCache.Instance.DishSpecMaps.FirstOrDefault(t => t.DishSpecId == detail.DataId)?.SpecId ?? detail.SpecId : detail.SpecId;
                    if (detail.DataType != 2 && detail.DataType != 3) continue;
                    var dish = DataCache.Instance.GetBaseDishById(dishId);
                    if (dish == null) continue;
                    // A specId of 0 counts every spec of the dish.
                    decimal ordered = items.Where(t => t.ItemId == dishId && (specId == 0 || t.SpecId == specId)).Sum(t => t.ItemNum);
                    // With rule 1 the shortfall is the required number minus the ordered quantity;
                    // for example, 4 required and 1 ordered leaves 3. With any other rule the dish
                    // is listed, with lack 1, only when none of it is ordered.
                    decimal lack = plan.MustOrderRule == 1 ? mustNum - ordered : (ordered > 0 ? 0 : 1);
                    if (lack <= 0) continue;
                    // Under rules other than 1 the suggested item has quantity 0 and MustNum 0, so
                    // the quantity is left to the person ordering.
                    var item = NewItemFromDish(dish, plan.MustOrderRule == 1 ? lack : 0, specId);
                    result.Add(new SaveOrderMustItemVModel
                    {
                        Item = item,
                        MustOrderPlan = planModel,
                        TrigeType = plan.TriggerRule,
                        TrigeTypeName = plan.PlanName,
                        TrigeItemId = dishId,
                        TrigeSpecId = specId,
                        MustNum = plan.MustOrderRule == 1 ? mustNum : 0
                    });
                }
            }
            return result;
        }

        #endregion
    }
}
