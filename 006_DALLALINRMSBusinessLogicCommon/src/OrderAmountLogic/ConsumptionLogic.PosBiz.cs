using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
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

    private int HasCanUsedActivity(PromotionCode promoCode)
    {
        var activities = (TotalPromoActivites ?? new List<PromoBaseVModel>()).Where(t => t.PromoCode == promoCode).ToList();
        if (activities.Count == 0)
        {
            return 0;
        }
        return activities.Any(t => CheckCanUseActivityPromo(this, t, out _)) ? 2 : 1;
    }

    /// <summary>
    /// 活动是否可参与；不可参与时 reason 为原因
    /// </summary>
    public bool CheckCanUseActivityPromo(long activityId, out string reason)
    {
        var promo = (TotalPromoActivites ?? new List<PromoBaseVModel>()).FirstOrDefault(t => t.Id == activityId);
        return CheckCanUseActivityPromo(this, promo, out reason);
    }

    /// <summary>
    /// 活动在该消费单上是否可参与：活动时间、门店、人群、权益卡、与已用优惠的叠加、参与商品；
    /// 不可参与时 reason 为原因，可参与时为空
    /// </summary>
    public static bool CheckCanUseActivityPromo(ConsumptionLogic logic, PromoBaseVModel promo, out string reason)
    {
        reason = string.Empty;
        if (logic == null || promo == null)
        {
            reason = "活动不存在";
            return false;
        }
        var card = logic.CardInfo;
        if (promo.EquitiesCardId > 0)
        {
            var equitiesCard = card?.EquitiesCards?.FirstOrDefault(t => t.EquitiesCardId == promo.EquitiesCardId);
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
        if (promo is not PromoBaseActivityDataVModel activity)
        {
            return true;
        }
        if (!activity.IsInTime(RMSDateTime.Now))
        {
            reason = "不在活动时间内";
            return false;
        }
        var scope = activity.ScopeConfig;
        if (scope != null)
        {
            if (logic.Consumption != null && !scope.IsShopInScope(logic.Consumption.OrgId))
            {
                reason = "当前门店不可用";
                return false;
            }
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
            if (reward.CouponShareType == ShareExcludeType.NotShare && logic.HasUsedCouponPromo() > 0)
            {
                reason = "不可与优惠券同享";
                return false;
            }
            if (reward.MemberActivityShareType == ShareExcludeType.NotShare && (logic.HasUseMemberPriceActivity() || logic.HasUseMemberDayActivity()))
            {
                reason = "不可与会员价/会员日同享";
                return false;
            }
        }
        if (!logic.GetActivityItems(activity).Any())
        {
            reason = "没有参与活动的商品";
            return false;
        }
        return true;
    }

    /// <summary>
    /// 参与活动的菜品（未退、未删除的已下单菜品）：全部商品时排除映射中的菜品/类别，否则取映射中的菜品/类别
    /// </summary>
    public List<OrderItemData> GetActivityItems(PromoBaseActivityDataVModel activity)
    {
        var items = (OrderItems ?? new List<OrderItemData>()).Where(t => !t.IsShopCart && t.IsReturn == 0).ToList();
        var maps = activity?.DishConfigs ?? new List<DALLALIN.RMS.Models.Entitys.MemPromotionActivityDishMapInfo>();
        bool IsMapped(OrderItemData item) => maps.Any(m =>
            (m.DataType == (int)DataType.Dish && m.DataId == item.ItemId && (m.SpecId <= 0 || m.SpecId == item.SpecId))
            || (m.DataType == (int)DataType.Category && m.DataId == item.ItemTypeId));
        var isAllDish = (activity?.ScopeConfig?.IsAllDish ?? false) || (activity?.RewardConfig?.IsAllDish ?? false);
        return isAllDish ? items.Where(t => !IsMapped(t)).ToList() : items.Where(IsMapped).ToList();
    }

    /// <summary>
    /// 展示菜品的优惠明细（按展示行 Id）：该行菜品参与的优惠，同一优惠合并数量与金额
    /// </summary>
    public Dictionary<string, List<OrderItemPromoInfoVModel>> GetShowItemPromoMaps(List<ShowOrderItemVModel> dishes)
    {
        var result = new Dictionary<string, List<OrderItemPromoInfoVModel>>();
        var promos = (ConsumptionPromos ?? new List<ConsumptionPromoData>()).Where(t => !string.IsNullOrWhiteSpace(t.ItemGroupUniFlag)).ToList();
        if (promos.Count == 0 || dishes == null)
        {
            return result;
        }
        foreach (var dish in dishes)
        {
            var flags = (dish.OriginItems ?? new List<OrderItemData>()).Select(t => t.GroupUniFlag).Where(t => !string.IsNullOrWhiteSpace(t)).ToHashSet();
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
            if (infos.Count > 0 && dish.Id != null)
            {
                result[dish.Id] = infos;
            }
        }
        return result;
    }
}
