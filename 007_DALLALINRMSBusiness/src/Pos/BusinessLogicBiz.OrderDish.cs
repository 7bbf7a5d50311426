/*
 * Builds ordering data from DataCache. It lists sellable dishes with prices chosen by the floor's
 * price mode, creates one ordered dish item, and creates request or feeding items for that dish.
 * FindDishPriceViewList supplies the DishPriceModel that OrderOneDish turns into an OrderItemData.
 * OrderOneRequest makes child items that point back at that dish.
 * OrderRequestConatienAndItAdd_2025_02_27_BugFix then places those children into the dish's
 * CookItems or FeedItems within an order. Everything reads the cache, so results follow whatever
 * it currently holds.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    public static partial class BusinessLogicBiz
    {
        #region 点菜菜品

        /// <summary>
        /// 点菜用菜品列表（菜品、类别、规格价格），按菜品排序；菜品只取该渠道可售的（全渠道或售卖渠道含该渠道）。
        /// 规格价格按餐台所在楼层的菜价模式取：1~5 为第 1~5 套价格（未设置时为标准价），其他为标准价
        /// </summary>
        /// <param name="tableId">餐台Id（0 为不按餐台，取标准价）</param>
        /// <param name="floorId">楼层Id（为空时取餐台所在楼层）</param>
        /// <param name="channel">点菜渠道</param>
        public static List<DishPriceModel> FindDishPriceViewList(long tableId = 0, long? floorId = null, ChannelType channel = ChannelType.Pos)
        {
            var cache = DataCache.Instance;
            // The price mode is resolved once per call and used for every spec of every dish.
            var priceType = GetFloorDishPriceType(tableId, floorId);
            // The channel's numeric value as text, compared against the comma-separated
            // SaleChannels entries.
            var channelValue = ((int)channel).ToString();
            // Grouping before ToDictionary keeps the first entry on duplicate Ids instead of
            // throwing; spec maps are sorted by SortIndex per dish.
            var dishTypes = cache.DishTypes.GroupBy(t => t.DishTypeId).ToDictionary(t => t.Key, t => t.First());
            var specNames = cache.Specs.GroupBy(t => t.SpecId).ToDictionary(t => t.Key, t => t.First().SpecName);
            var specMaps = cache.DishSpecMaps.GroupBy(t => t.DishId).ToDictionary(t => t.Key, t => t.OrderBy(s => s.SortIndex).ToList());

            var result = new List<DishPriceModel>();
            foreach (var dish in cache.Dishes)
            {
                // Dishes not flagged for all channels are kept only if their list contains this
                // value. Example: SaleChannels " 1, 3" with channel value "3" matches after
                // trimming; null SaleChannels matches nothing.
                if (dish.IsAllSaleChannels != 1 && !(dish.SaleChannels ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Contains(channelValue))
                {
                    continue;
                }
                var model = new DishPriceModel
                {
                    Dish = dish.CopyToDishModel(),
                    DishType = dishTypes.TryGetValue(dish.DishTypeId, out var dishType) ? ObjectCopyUtil.CopyFrom<BiDishTypeInfo, DishTypeModel>(dishType) : null,
                };
                // A dish with no spec maps is still listed, just with no specs.
                foreach (var map in specMaps.GetValueOrDefault(dish.DishId) ?? new List<BiDishSpecMapInfo>())
                {
                    var spec = ObjectCopyUtil.CopyFrom<BiDishSpecMapInfo, DishSpecModel>(map);
                    spec.SpecName = specNames.GetValueOrDefault(map.SpecId) ?? string.Empty;
                    // OriginPrice carries the price for the floor's mode, not always the standard
                    // price.
                    spec.OriginPrice = GetSpecPrice(map, priceType);
                    spec.IsDefault = map.IsDefault == 1;
                    model.Specs.Add(spec);
                }
                result.Add(model);
            }
            return result;
        }

        /// <summary>
        /// 餐台（或指定楼层）的菜价模式，没有时为 0（标准价）
        /// </summary>
        private static int GetFloorDishPriceType(long tableId, long? floorId)
        {
            var cache = DataCache.Instance;
            // An explicit positive floorId wins; otherwise the table's floor is used, and an
            // unknown table or floor gives 0.
            var id = floorId ?? 0;
            if (id <= 0 && tableId > 0)
            {
                id = cache.Tables.Find(t => t.DiningTableId == tableId)?.FloorId ?? 0;
            }
            return id > 0 ? cache.Floors.Find(t => t.FloorId == id)?.DishPriceType ?? 0 : 0;
        }

        /// <summary>
        /// 规格按菜价模式的价格：第 1~5 套价格大于 0 时取该价格，否则取标准价
        /// </summary>
        private static decimal GetSpecPrice(BiDishSpecMapInfo map, int priceType)
        {
            // Example: priceType 2 with DishPrice2 0 falls back to DishPrice; priceType 0 or above
            // 5 always gives DishPrice.
            var price = priceType switch
            {
                1 => map.DishPrice1,
                2 => map.DishPrice2,
                3 => map.DishPrice3,
                4 => map.DishPrice4,
                5 => map.DishPrice5,
                _ => 0m
            };
            return price > 0 ? price : map.DishPrice;
        }

        /// <summary>
        /// 点一个菜：按菜品、规格与数量生成订单菜品（售价取规格的售卖价，金额 = 售价 × 数量，保留两位；记下菜品的大类与小类）
        /// </summary>
        /// <param name="dish">点菜用菜品</param>
        /// <param name="spec">规格</param>
        /// <param name="num">数量</param>
        public static OrderItemData OrderOneDish(DishPriceModel dish, DishSpecModel spec, decimal num)
        {
            if (dish?.Dish == null)
            {
                throw new ArgumentNullException(nameof(dish));
            }
            // With no spec given, the default spec is used, else the first; a dish with no specs
            // yields a zero-priced item with SpecId 0.
            spec ??= dish.Specs.FirstOrDefault(t => t.IsDefault) ?? dish.Specs.FirstOrDefault();
            var baseDish = DataCache.Instance.GetBaseDishById(dish.Dish.DishId);
            // The sale price comes from GetSaleInfo and is kept apart from the origin price;
            // amounts are rounded to two places. Example: price 12.5 × num 3 gives 37.50.
            var price = spec == null ? 0m : dish.GetSaleInfo(spec).SalePrice;
            var originPrice = spec?.OriginPrice ?? 0m;
            var unitId = baseDish?.UnitId ?? 0;
            var unitName = unitId > 0 ? DataCache.Instance.Units.Find(t => t.UnitId == unitId)?.UnitName : null;
            // One new id serves as both Guid and GroupUniFlag; request items later point to it
            // through PrincipalChildUniFlag.
            var guid = Guid.NewGuid().ToString("N");
            // 小类为菜品所在类别，大类为其上级类别（没有上级时即为本类别）
            var bigType = dish.DishType?.ParentId > 0 ? DataCache.Instance.DishTypes.Find(t => t.DishTypeId == dish.DishType.ParentId) : null;
            // Item, actual and total amounts all start at price × num, with no discount applied
            // yet; both origin amounts likewise start at originPrice × num.
            var item = new OrderItemData
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                Guid = guid,
                GroupUniFlag = guid,
                ItemId = dish.Dish.DishId,
                ItemSerial = dish.Dish.DishSerial,
                ItemName = dish.Dish.DishName,
                ItemAlias = dish.Dish.DishAlias,
                ItemTypeId = dish.Dish.DishTypeId,
                ItemTypeName = dish.DishType?.DishTypeName,
                SpecId = spec?.SpecId ?? 0,
                SpecName = spec?.SpecName,
                UnitId = unitId,
                UnitName = unitName,
                OrderUnitId = baseDish?.OrderUnitId ?? 0,
                UseDoubleUnit = baseDish?.IsDoubleUnit == 1,
                UnitWeightRate = baseDish?.UnitWeightRate ?? 0,
                DishProperty = (OrderDishProperty)dish.Dish.DishProperty,
                IsTemp = dish.Dish.IsTemporary,
                DepartmentId = baseDish?.DepartmentId ?? 0,
                DepartmentName = DataCache.Instance.Departments.Find(t => t.DepartmentId == baseDish?.DepartmentId)?.DepartmentName,
                IncomeSubjectId = baseDish?.IncomeSubjectId ?? 0,
                TaxRate = baseDish?.TaxRate ?? 0,
                ItemNum = num,
                Quantity = num,
                ItemPrice = price,
                OrItemPrice = price,
                ItemOriginPrice = originPrice,
                ItemOriginAmount = (originPrice * num).ToFixed(2),
                ItemAmount = (price * num).ToFixed(2),
                ItemActualAmount = (price * num).ToFixed(2),
                TotalOriginAmount = (originPrice * num).ToFixed(2),
                TotalActualAmount = (price * num).ToFixed(2),
                ItemType = OrderDishItemType.Dish,
                IsShopCart = true,
            };
            // When the dish type has no parent or the parent is not cached, the big type falls
            // back to the dish's own type.
            item.RefreshItemTypeExtra(new ItemTypeExtraVModel
            {
                BigDishTypeId = bigType?.DishTypeId ?? dish.Dish.DishTypeId,
                BigDishTypeName = bigType?.DishTypeName ?? dish.DishType?.DishTypeName,
                SmallDishTypeId = dish.Dish.DishTypeId,
                SmallDishTypeName = dish.DishType?.DishTypeName,
            });
            return item;
        }

        /// <summary>
        /// 点一个做法/加料：按菜品与做法生成做法（或加料）条目，挂在该菜品下（不加入菜品的做法、加料列表，由调用方加入）。
        /// 有对应加料菜品的为加料，否则为做法；数量随菜品变化的取菜品数量，否则为 1；金额 = 加价 × 数量
        /// </summary>
        /// <param name="dish">菜品</param>
        /// <param name="request">做法</param>
        /// <param name="requestType">做法分类（没有分类时为空的分类）</param>
        /// <param name="channel">点菜渠道（加料菜品须在该渠道可售）</param>
        public static OrderItemData OrderOneRequest(OrderItemData dish, BiRequestInfo request, BiRequestTypeInfo requestType, ChannelType channel = ChannelType.Pos)
        {
            if (dish == null)
            {
                throw new ArgumentNullException(nameof(dish));
            }
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            // A request with a feeding dish Id becomes a feeding item; the channel check applies
            // only then, and only if that dish is found in the cache.
            var isFeeding = request.FeedingDishId > 0;
            if (isFeeding)
            {
                var feedingDish = DataCache.Instance.GetBaseDishById(request.FeedingDishId);
                var channelValue = ((int)channel).ToString();
                if (feedingDish != null && feedingDish.IsAllSaleChannels != 1
                    && !(feedingDish.SaleChannels ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Contains(channelValue))
                {
                    throw new MessageException($"加料[{request.RequestName}]在当前渠道不可售");
                }
            }
            // Example: IsModifyNumWithDish 1, dish ItemNum 2, RequestPrice 3 gives num 2 and
            // amount 6.00; otherwise num is 1 and amount 3.00.
            var num = request.IsModifyNumWithDish == 1 ? dish.ItemNum : 1m;
            var amount = (request.RequestPrice * num).ToFixed(2);
            var guid = Guid.NewGuid().ToString("N");
            // The item links to its dish by both ParentItemId and PrincipalChildUniFlag, so the
            // placement method can match it by either. TicketOutId falls back to the dish's when
            // the request has none.
            return new OrderItemData
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                Guid = guid,
                GroupUniFlag = guid,
                PrincipalChildUniFlag = dish.GroupUniFlag,
                ParentItemId = dish.Id,
                OrderId = dish.OrderId,
                ConsumptionId = dish.ConsumptionId,
                TableId = dish.TableId,
                TableName = dish.TableName,
                ItemType = isFeeding ? OrderDishItemType.Feeding : OrderDishItemType.Request,
                ItemId = isFeeding ? request.FeedingDishId : request.RequestId,
                SpecId = isFeeding ? request.FeedingSpecId : 0,
                ItemName = request.RequestName,
                ItemAlias = request.PrintName,
                ItemTypeId = requestType?.RequestTypeId ?? request.RequestTypeId,
                ItemTypeName = requestType?.RequestTypeName,
                RequestId = request.RequestId,
                RequestPriceType = request.RequestPriceType,
                TicketOutId = request.TicketOutId > 0 ? request.TicketOutId : dish.TicketOutId,
                ItemNum = num,
                Quantity = num,
                ItemPrice = request.RequestPrice,
                OrItemPrice = request.RequestPrice,
                ItemOriginPrice = request.RequestPrice,
                ItemOriginAmount = amount,
                ItemAmount = amount,
                ItemActualAmount = amount,
                TotalOriginAmount = amount,
                TotalActualAmount = amount,
                IsShopCart = dish.IsShopCart,
            };
        }

        /// <summary>
        /// 把做法/加料加到订单中它所属的菜品上（按条目Id或菜品标识找菜品，含套餐子菜）：菜品已有同一做法（同做法Id、同类型）时替换，
        /// 否则加入；返回加了做法的菜品（按加入顺序、不重复），找不到所属菜品的做法跳过
        /// </summary>
        /// <param name="requests">做法/加料条目（OrderOneRequest 生成）</param>
        /// <param name="order">订单</param>
        public static List<OrderItemData> OrderRequestConatienAndItAdd_2025_02_27_BugFix(List<OrderItemData> requests, OrderModel order)
        {
            // Null requests or a null item list return an empty result and leave the order
            // untouched.
            var result = new List<OrderItemData>();
            if (requests == null || order?.OrderItems == null)
            {
                return result;
            }
            var allItems = new List<OrderItemData>();
            // Flattens the whole item tree depth-first, nested ChildItems included, so requests
            // for set-meal child dishes can find their parent.
            void Collect(IEnumerable<OrderItemData> items)
            {
                foreach (var item in items ?? Enumerable.Empty<OrderItemData>())
                {
                    allItems.Add(item);
                    Collect(item.ChildItems);
                }
            }
            Collect(order.OrderItems);

            foreach (var request in requests.Where(t => t != null))
            {
                // The lookup tries the parent Id first, ignoring it when 0, then the group flag;
                // the first match in flattened order wins.
                var parent = allItems.FirstOrDefault(t => t.Id == request.ParentItemId && request.ParentItemId != 0)
                    ?? allItems.FirstOrDefault(t => !string.IsNullOrEmpty(request.PrincipalChildUniFlag) && t.GroupUniFlag == request.PrincipalChildUniFlag);
                // Requests whose dish is not in the order are skipped without error.
                if (parent == null)
                {
                    continue;
                }
                // ParentItemId is rewritten so a request matched only by flag now carries its
                // parent's Id.
                request.ParentItemId = parent.Id;
                var isFeeding = request.ItemType == OrderDishItemType.Feeding;
                // The target list is created on first use; feeding items go to FeedItems and all
                // others to CookItems.
                var list = isFeeding ? (parent.FeedItems ??= new List<OrderItemData>()) : (parent.CookItems ??= new List<OrderItemData>());
                // The same RequestId and type replaces the existing entry in place, keeping its
                // position, so adding a request twice never duplicates it.
                var index = list.FindIndex(t => t.RequestId == request.RequestId && t.ItemType == request.ItemType);
                if (index >= 0)
                {
                    list[index] = request;
                }
                else
                {
                    list.Add(request);
                }
                // Each touched parent is returned once, in the order first touched.
                if (!result.Contains(parent))
                {
                    result.Add(parent);
                }
            }
            return result;
        }

        #endregion
    }
}
