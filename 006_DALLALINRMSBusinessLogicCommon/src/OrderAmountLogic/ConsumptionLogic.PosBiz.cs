/*
 * Answers checkout questions about the store's promotions for this consumption and edits dish
 * extras. TotalPromoActivites, set from outside, is the single source: the list methods filter it,
 * and every can-use check runs through CheckActivityPromo. That method tests the equity card, the
 * time window, the store, the audience, sharing with applied coupons or member price/day, and
 * finally whether any ordered dish qualifies. The extra-editing methods find dishes by
 * GroupUniFlag, change them through OrderModel, refresh each dish and then recalculate the
 * consumption once.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.Common;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：可参与的营销活动（列表、可用判断）与菜品的优惠明细
/// </summary>
public partial class ConsumptionLogic
{
    /// <summary>
    /// 门店当前有效的全部营销活动（含权益卡活动、会员价、会员日），由业务层在加载消费单时设置
    /// </summary>
    [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
    public List<PromoBaseVModel> TotalPromoActivites { get; set; } = new List<PromoBaseVModel>();

    /// <summary>
    /// 结账页可选的营销活动（不含权益卡活动、会员价与会员日）
    /// </summary>
    public List<PromoBaseVModel> GetPromoActivities()
    {
        // Keeps activities with no equity card (EquitiesCardId <= 0) that are neither member price
        // nor member day; a null list gives an empty result.
        return (TotalPromoActivites ?? new List<PromoBaseVModel>())
            .Where(t => t.EquitiesCardId <= 0 && t.PromoCode != PromotionCode.MemberPrice && t.PromoCode != PromotionCode.MemberDay)
            .ToList();
    }

    /// <summary>
    /// 权益卡的营销活动
    /// </summary>
    public List<PromoBaseVModel> GetEquitiesCardPromoActivities()
    {
        return (TotalPromoActivites ?? new List<PromoBaseVModel>()).Where(t => t.EquitiesCardId > 0).ToList();
    }

    /// <summary>
    /// 是否有可参与（且未参与）的营销活动
    /// </summary>
    public bool HasCanUsePromoActivity()
    {
        // An activity counts only if it is not already applied to this consumption and passes the
        // full check; the reason text is thrown away.
        return GetPromoActivities().Any(t => !IsPromoActivityUsed(t.Id) && CheckCanUseActivityPromo(this, t, out _));
    }

    /// <summary>
    /// 会员价活动：0 未设置活动，1 不可参与，2 可参与
    /// </summary>
    public int HasCanUsedMemberPriceActivity() => HasCanUsedActivity(PromotionCode.MemberPrice);

    /// <summary>
    /// 会员日活动：0 未设置活动，1 不可参与，2 可参与
    /// </summary>
    public int HasCanUsedMemberDayActivity() => HasCanUsedActivity(PromotionCode.MemberDay);

    /// <summary>
    /// Shared by the member price and member day queries: 0 when no activity with the code exists,
    /// 1 when some exist but none passes, 2 when at least one passes.
    /// </summary>
    private int HasCanUsedActivity(PromotionCode promoCode)
    {
        var activities = (TotalPromoActivites ?? new List<PromoBaseVModel>()).Where(t => t.PromoCode == promoCode).ToList();
        if (activities.Count == 0)
        {
            return 0;
        }
        // One passing activity is enough for 2, e.g. two member-day activities where only one is
        // inside its time window.
        return activities.Any(t => CheckCanUseActivityPromo(this, t, out _)) ? 2 : 1;
    }

    /// <summary>
    /// 活动是否可参与；不可参与时 reason 为原因
    /// </summary>
    public bool CheckCanUseActivityPromo(long activityId, out string reason)
    {
        // An unknown id gives a null promo, which the check turns into false with the
        // activity-not-found reason.
        var promo = (TotalPromoActivites ?? new List<PromoBaseVModel>()).FirstOrDefault(t => t.Id == activityId);
        return CheckCanUseActivityPromo(this, promo, out reason);
    }

    /// <summary>
    /// 活动在该消费单上是否可参与：活动时间、门店、人群、权益卡、与已用优惠的叠加、参与商品；
    /// 不可参与时 reason 为原因，可参与时为空
    /// </summary>
    public static bool CheckCanUseActivityPromo(ConsumptionLogic logic, PromoBaseVModel promo, out string reason)
    {
        // A null card makes equity-card activities fall back to the matching card the member holds
        // on CardInfo.
        return CheckActivityPromo(logic, promo, null, out reason);
    }

    /// <summary>
    /// 权益卡活动用指定的权益卡是否可参与；不可参与时 reason 为原因
    /// </summary>
    public bool CheckCanUsePlusActivityPromo(long activityId, MemberEquitiesCardVModel equitiesCard, ref string reason)
    {
        var promo = (TotalPromoActivites ?? new List<PromoBaseVModel>()).FirstOrDefault(t => t.Id == activityId);
        return CheckCanUsePlusActivityPromo(this, equitiesCard, promo, ref reason);
    }

    /// <summary>
    /// 权益卡活动在该消费单上用指定的权益卡是否可参与（权益卡须为活动所属的卡且已生效未过期，其它条件同 CheckCanUseActivityPromo）；
    /// 不可参与时 reason 为原因
    /// </summary>
    public static bool CheckCanUsePlusActivityPromo(ConsumptionLogic logic, MemberEquitiesCardVModel equitiesCard, PromoBaseVModel promo, ref string reason)
    {
        // A missing card fails before any activity lookup, so the choose-a-card reason wins even
        // for an unknown activity id.
        if (equitiesCard == null)
        {
            reason = "请选择权益卡";
            return false;
        }
        var result = CheckActivityPromo(logic, promo, equitiesCard, out var checkReason);
        // reason is overwritten on every path, and on success CheckActivityPromo leaves it empty.
        reason = checkReason;
        return result;
    }

    /// <summary>
    /// 活动可参与判断；equitiesCard 为 null 时权益卡活动的卡取会员持有的同一权益卡
    /// </summary>
    private static bool CheckActivityPromo(ConsumptionLogic logic, PromoBaseVModel promo, MemberEquitiesCardVModel equitiesCard, out string reason)
    {
        // Checks run in a fixed order and the first failure decides the reason: equity card, time,
        // store, audience, sharing rules, then qualifying dishes.
        reason = string.Empty;
        if (logic == null || promo == null)
        {
            reason = "活动不存在";
            return false;
        }
        var card = logic.CardInfo;
        if (promo.EquitiesCardId > 0)
        {
            // A card passed in by the caller must be the activity's own card; the member's cards
            // are searched only when none was passed.
            if (equitiesCard != null && equitiesCard.EquitiesCardId != promo.EquitiesCardId)
            {
                reason = "活动不属于该权益卡";
                return false;
            }
            equitiesCard ??= card?.EquitiesCards?.FirstOrDefault(t => t.EquitiesCardId == promo.EquitiesCardId);
            if (equitiesCard == null)
            {
                reason = "会员未持有该权益卡";
                return false;
            }
            if (equitiesCard.IsExpire || !equitiesCard.IsEffect)
            {
                reason = "权益卡未生效或已过期";
                return false;
            }
        }
        // Promos that are not PromoBaseActivityDataVModel have no time, scope or reward settings
        // here, so passing the card test is enough for them.
        if (promo is not PromoBaseActivityDataVModel activity)
        {
            return true;
        }
        // Uses RMSDateTime.Now, so the same consumption can pass now and fail later.
        if (!activity.IsInTime(RMSDateTime.Now))
        {
            reason = "不在活动时间内";
            return false;
        }
        var scope = activity.ScopeConfig;
        if (scope != null)
        {
            // The store test is skipped when Consumption is null.
            if (logic.Consumption != null && !scope.IsShopInScope(logic.Consumption.OrgId))
            {
                reason = "当前门店不可用";
                return false;
            }
            // Case order matters: the PublicMember case with a null card is matched first, so card
            // is never null when CardLevelIds is read. A null CardLevelIds rejects every
            // PublicMember, and other ApplyUserType values have no audience limit.
            switch (scope.ApplyUserType)
            {
                case ApplyUserType.UnMember when card != null:
                    reason = "仅限非会员参与";
                    return false;
                case ApplyUserType.Member when card == null:
                case ApplyUserType.PublicMember when card == null:
                    reason = "仅限会员参与";
                    return false;
                case ApplyUserType.PublicMember when !(scope.CardLevelIds?.Contains(card.LevelId) ?? false):
                    reason = "当前会员等级不可参与";
                    return false;
            }
        }
        var reward = activity.RewardConfig;
        if (reward != null)
        {
            // HasUsedCouponPromo returns a count of distinct coupons, so any applied coupon or
            // member coupon blocks an activity that does not share with coupons.
            if (reward.CouponShareType == ShareExcludeType.NotShare && logic.HasUsedCouponPromo() > 0)
            {
                reason = "不可与优惠券同享";
                return false;
            }
            // Either member price or member day being applied is enough to block an activity that
            // does not share with member activities.
            if (reward.MemberActivityShareType == ShareExcludeType.NotShare && (logic.HasUseMemberPriceActivity() || logic.HasUseMemberDayActivity()))
            {
                reason = "不可与会员价/会员日同享";
                return false;
            }
        }
        // Even with every setting passed, an activity that matches no ordered, unreturned dish is
        // rejected.
        if (!logic.GetActivityItems(activity).Any())
        {
            reason = "没有参与活动的商品";
            return false;
        }
        return true;
    }

    /// <summary>
    /// 按活动Id取可参与的营销活动，没有时为 null
    /// </summary>
    public PromoBaseVModel GetActivityById(long activityId)
    {
        // Searches the full list, including equity-card, member price and member day entries, with
        // no usability check.
        return (TotalPromoActivites ?? new List<PromoBaseVModel>()).FirstOrDefault(t => t.Id == activityId);
    }

    /// <summary>
    /// 使用活动会与哪些已用优惠冲突（活动设置为不同享的优惠券、会员价/会员日），返回这些优惠的名称；没有冲突时为空列表
    /// </summary>
    public List<string> CheckPromoActivityPromoConflict(long activityId)
    {
        var conflicts = new List<string>();
        // Unknown ids, non-activity promos and activities without reward settings give an empty
        // list.
        if (GetActivityById(activityId) is not PromoBaseActivityDataVModel activity || activity.RewardConfig == null)
        {
            return conflicts;
        }
        var usedPromos = ConsumptionPromos ?? new List<ConsumptionPromoData>();
        if (activity.RewardConfig.CouponShareType == ShareExcludeType.NotShare)
        {
            // Ordinary and member coupons both count; each is named by its ActivityName, or by
            // GetPromoName of its code when that is blank.
            conflicts.AddRange(usedPromos.Where(t => t.PromoType == OrderPromoType.Coupon || t.PromoType == OrderPromoType.MemberCoupon)
                .Select(t => string.IsNullOrWhiteSpace(t.ActivityName) ? GetPromoName(t.PromoCode) : t.ActivityName));
        }
        if (activity.RewardConfig.MemberActivityShareType == ShareExcludeType.NotShare)
        {
            conflicts.AddRange(usedPromos.Where(t => t.PromoCode == PromotionCode.MemberPrice || t.PromoCode == PromotionCode.MemberDay)
                .Select(t => string.IsNullOrWhiteSpace(t.ActivityName) ? GetPromoName(t.PromoCode) : t.ActivityName));
        }
        // Distinct removes repeated names, e.g. two applied coupons with the same activity name
        // show once.
        return conflicts.Distinct().ToList();
    }

    /// <summary>
    /// 用指定权益卡使用权益卡活动时的冲突优惠名称；权益卡不是活动所属的卡时以卡名作为冲突返回
    /// </summary>
    public List<string> CheckPromoActivityPromoConflict(long activityId, MemberEquitiesCardVModel equitiesCard)
    {
        var activity = GetActivityById(activityId);
        // Only an equity-card activity paired with a different card is reported this way; if the
        // activity or card is missing, or the ids match, the normal conflict list is returned.
        if (activity != null && equitiesCard != null && activity.EquitiesCardId > 0 && activity.EquitiesCardId != equitiesCard.EquitiesCardId)
        {
            return new List<string> { equitiesCard.EquitiesName };
        }
        return CheckPromoActivityPromoConflict(activityId);
    }

    /// <summary>
    /// 参与活动的菜品（未退、未删除的已下单菜品）：全部商品时排除映射中的菜品/类别，否则取映射中的菜品/类别
    /// </summary>
    public List<OrderItemData> GetActivityItems(PromoBaseActivityDataVModel activity)
    {
        // Cart lines and returned items are left out. A null activity leaves no mappings and
        // isAllDish false, so the result is empty.
        var items = (OrderItems ?? new List<OrderItemData>()).Where(t => !t.IsShopCart && t.IsReturn == 0).ToList();
        var maps = activity?.DishConfigs ?? new List<DALLALIN.RMS.Models.Entitys.MemPromotionActivityDishMapInfo>();
        // A dish mapping matches by ItemId, and also by SpecId when its SpecId is positive; a
        // category mapping matches by ItemTypeId.
        bool IsMapped(OrderItemData item) => maps.Any(m =>
            (m.DataType == (int)DataType.Dish && m.DataId == item.ItemId && (m.SpecId <= 0 || m.SpecId == item.SpecId))
            || (m.DataType == (int)DataType.Category && m.DataId == item.ItemTypeId));
        // If either the scope or the reward settings say all dishes, the mappings become an
        // exclusion list; otherwise they are the inclusion list. Example: all dishes with one
        // category mapped gives every ordered dish outside that category.
        var isAllDish = (activity?.ScopeConfig?.IsAllDish ?? false) || (activity?.RewardConfig?.IsAllDish ?? false);
        return isAllDish ? items.Where(t => !IsMapped(t)).ToList() : items.Where(IsMapped).ToList();
    }

    /// <summary>
    /// 展示菜品的优惠明细（按展示行 Id）：该行菜品参与的优惠，同一优惠合并数量与金额
    /// </summary>
    public Dictionary<string, List<OrderItemPromoInfoVModel>> GetShowItemPromoMaps(List<ShowOrderItemVModel> dishes)
    {
        var result = new Dictionary<string, List<OrderItemPromoInfoVModel>>();
        // Only promos tied to an item group, with a non-blank ItemGroupUniFlag, can attach to a
        // display row.
        var promos = (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Where(t => !string.IsNullOrWhiteSpace(t.ItemGroupUniFlag)).ToList();
        if (promos.Count == 0 || dishes == null)
        {
            return result;
        }
        foreach (var dish in dishes)
        {
            // A display row can merge several order items, so promos on any of their GroupUniFlag
            // values are collected.
            var flags = (dish.OriginItems ?? new List<OrderItemData>()).Select(t => t.GroupUniFlag).Where(t => !string.IsNullOrWhiteSpace(t)).ToHashSet();
            // Rows with the same PromoCode, ActivityId and CouponId merge, summing Quantity and
            // TotalPromoAmount. The tag comes from the first row's ActivityName or GetPromoName,
            // and zero-total groups are dropped.
            var infos = promos.Where(t => flags.Contains(t.ItemGroupUniFlag))
                .GroupBy(t => new { t.PromoCode, t.ActivityId, t.CouponId })
                .Select(g => new OrderItemPromoInfoVModel
                {
                    PromoCode = g.Key.PromoCode,
                    ActivityId = g.Key.ActivityId,
                    TagDescription = string.IsNullOrWhiteSpace(g.First().ActivityName) ? GetPromoName(g.Key.PromoCode) : g.First().ActivityName,
                    ItemNum = g.Sum(t => t.Quantity),
                    PromoAmount = g.Sum(t => t.TotalPromoAmount)
                })
                .Where(t => t.PromoAmount != 0)
                .ToList();
            // Rows with no promos left or a null Id get no key, so a missing key means no
            // promotions.
            if (infos.Count > 0 && dish.Id != null)
            {
                result[dish.Id] = infos;
            }
        }
        return result;
    }

    /// <summary>
    /// 按菜品标识（GroupUniFlag）找订单中的菜品（含套餐子菜）
    /// </summary>
    private List<OrderItemData> FindItemsByGroupUniFlag(string groupUniFlag)
    {
        if (string.IsNullOrEmpty(groupUniFlag))
        {
            return new List<OrderItemData>();
        }
        // Covers every order item with its sub-items and skips removed ones; several dishes can
        // share one flag, so more than one may come back.
        return (OrderItems ?? new List<OrderItemData>())
            .SelectMany(t => OrderModel.GetItemAllSubItems(t, true, false))
            .Where(t => t.GroupUniFlag == groupUniFlag && !t.IsRemoved)
            .ToList();
    }

    /// <summary>
    /// 给菜品（按 GroupUniFlag）加做法/加料（规则见 OrderModel.AddOrderItemCookingOrFeeding），重算菜品与消费单金额；返回加了做法的菜品
    /// </summary>
    public List<OrderItemData> AddOrderItemCookingOrFeeding(string groupUniFlag, List<OrderItemData> requestItems, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        var dishes = FindItemsByGroupUniFlag(groupUniFlag);
        foreach (var dish in dishes)
        {
            var items = new List<OrderItemData>();
            // Cooking and feeding extras are joined so OrderModel sees all of the dish's existing
            // extras, then split again by ItemType below.
            items.AddRange(dish.CookItems ?? new List<OrderItemData>());
            items.AddRange(dish.FeedItems ?? new List<OrderItemData>());
            foreach (var request in requestItems ?? new List<OrderItemData>())
            {
                // 多个菜品共用同一标识时，每个菜品加自己的一份
                var copy = dishes.Count > 1 ? JsonConvert.DeserializeObject<OrderItemData>(JsonConvert.SerializeObject(request)) : request;
                OrderModel.AddOrderItemCookingOrFeeding(items, dish, copy, mustRequestExtraVm);
            }
            // Anything not of type Feeding goes back to CookItems.
            dish.CookItems = items.Where(t => t.ItemType != OrderDishItemType.Feeding).ToList();
            dish.FeedItems = items.Where(t => t.ItemType == OrderDishItemType.Feeding).ToList();
            // Each dish is refreshed first; the consumption total is recalculated once, and only
            // when some dish was found.
            dish.RefreshAmount();
        }
        if (dishes.Count > 0)
        {
            CalcConsumptionAmount();
        }
        return dishes;
    }

    /// <summary>
    /// 给菜品（按 GroupUniFlag）加一个做法/加料
    /// </summary>
    public List<OrderItemData> AddOrderItemCookingOrFeeding(string groupUniFlag, OrderItemData requestItem, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        return AddOrderItemCookingOrFeeding(groupUniFlag, new List<OrderItemData> { requestItem }, mustRequestExtraVm);
    }

    /// <summary>
    /// 改菜品（按 GroupUniFlag）某个加料（按加料的 GroupUniFlag）的数量：changeType 1 加 1 份，2 减 1 份；
    /// 重算菜品与消费单金额；返回改了加料的菜品
    /// </summary>
    public List<OrderItemData> ChangeOrderItemFeedingNum(string groupUniFlag, string feedingGroupUniFlag, int changeType, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        var dishes = FindItemsByGroupUniFlag(groupUniFlag);
        var changed = new List<OrderItemData>();
        foreach (var dish in dishes)
        {
            // A dish without feedings gets an empty list here, even if nothing is then changed.
            dish.FeedItems ??= new List<OrderItemData>();
            var feeding = dish.FeedItems.FirstOrDefault(t => t.GroupUniFlag == feedingGroupUniFlag);
            if (feeding == null)
            {
                // Dishes lacking the requested feeding are skipped and left out of the returned
                // list.
                continue;
            }
            OrderModel.ChangeOrderItemFeedingNum(dish.FeedItems, dish, feeding, changeType, mustRequestExtraVm);
            dish.RefreshAmount();
            changed.Add(dish);
        }
        if (changed.Count > 0)
        {
            // Recalculated once, only when at least one dish changed.
            CalcConsumptionAmount();
        }
        return changed;
    }

    /// <summary>
    /// 主订单的桌台Id
    /// </summary>
    [JsonIgnore]
    public long MainTableId => MainOrder?.Order?.TableId ?? 0;

    /// <summary>
    /// 联台下单的桌台范围（订单Id）：购物车菜品所在的订单；购物车为空时为全部订单
    /// </summary>
    [JsonIgnore]
    public List<long> GroupOrderedIds
    {
        get
        {
            // Entries with a null Order are ignored. Example: orders A, B and C with unremoved
            // cart items only in B give [B]; with no cart items anywhere they give [A, B, C].
            var orders = (Orders ?? new List<OrderModel>()).Where(t => t.Order != null).ToList();
            var cartOrders = orders.Where(t => (t.OrderItems ?? new List<OrderItemData>()).Any(i => i.IsShopCart && !i.IsRemoved)).ToList();
            return (cartOrders.Count > 0 ? cartOrders : orders).Select(t => t.Order.Id).ToList();
        }
    }

    /// <summary>
    /// 联台下单范围内的桌台名称（以、分隔）
    /// </summary>
    [JsonIgnore]
    public string GroupShopCartSaveDishTables
    {
        get
        {
            var ids = GroupOrderedIds;
            // Names follow the order of Orders, using DisplayTableName and falling back to
            // TableName when it is blank.
            return string.Join("、", (Orders ?? new List<OrderModel>())
                .Where(t => t.Order != null && ids.Contains(t.Order.Id))
                .Select(t => string.IsNullOrWhiteSpace(t.Order.DisplayTableName) ? t.Order.TableName : t.Order.DisplayTableName));
        }
    }

    /// <summary>
    /// 购物车中是否有未下单的菜品
    /// </summary>
    [JsonIgnore]
    public bool HasShopCartItem => GetShopCartItems().Count > 0;

    /// <summary>
    /// 按沽清设置，菜品（按它现在的数量，加上购物车中同一菜品规格的其它条目）是否超出可售数量，或所选做法已售罄；
    /// 没有沽清设置或不限量时不算售罄
    /// </summary>
    public bool IsDishSaleOut(OrderItemData dish, List<SaleOutVModel> saleouts)
    {
        if (dish == null || saleouts == null || saleouts.Count == 0)
        {
            return false;
        }
        var now = RMSDateTime.Now;
        // A setting for the exact spec wins; otherwise a SpecId 0 setting covering every spec is
        // used. RequestId 0 marks dish settings and a positive RequestId marks cooking settings.
        var saleout = saleouts.FirstOrDefault(t => t.RequestId == 0 && t.DishId == dish.ItemId && t.SpecId == dish.SpecId)
            ?? saleouts.FirstOrDefault(t => t.RequestId == 0 && t.DishId == dish.ItemId && t.SpecId == 0);
        if (saleout != null)
        {
            var (isSaleout, leftNum) = saleout.IsSaleout(now);
            // A leftNum of -1 means no limit, and the whole dish-level test is then skipped.
            if (leftNum != -1)
            {
                // Other cart entries of the same dish, nested sub-items included, are added up;
                // the dish itself is excluded by Guid so it is not counted twice, and a SpecId 0
                // setting counts every spec.
                var otherNum = GetShopCartItems()
                    .SelectMany(t => OrderModel.GetItemAllSubItems(t, true, false))
                    .Where(t => t.ItemId == dish.ItemId && (saleout.SpecId == 0 || t.SpecId == dish.SpecId) && t.Guid != dish.Guid && t.IsReturn == 0)
                    .Sum(t => t.ItemNum);
                // Example: leftNum 5, dish.ItemNum 2 and 4 more in the cart gives 5 < 6, so the
                // dish is sold out.
                if (isSaleout || leftNum < dish.ItemNum + otherNum)
                {
                    return true;
                }
            }
        }
        foreach (var cook in dish.CookItems ?? new List<OrderItemData>())
        {
            // Only the cooking setting's sold-out flag is checked, not a remaining count.
            var cookSaleout = saleouts.FirstOrDefault(t => t.RequestId > 0 && t.RequestId == cook.RequestId);
            if (cookSaleout != null && cookSaleout.IsSaleout(now).isSaleout)
            {
                return true;
            }
        }
        return false;
    }
}
