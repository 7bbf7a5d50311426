/*
 * Promotion activity model built from an activity record and its dish mappings. Create picks the
 * subclass and PromoCode from the activity type, copies the identity fields, and parses the time,
 * scope and reward JSON. Where that JSON is empty or deserializes to null, the defaults set on the
 * properties are kept. GetPromotionTypeName and IsInTime then read the stored activity and time
 * settings, which Create always fills in.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Promotion;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 营销活动（由 mem_promotion_activity 与其商品映射构建），按活动类型分为各子类
/// </summary>
public class PromoBaseActivityDataVModel : PromoBaseVModel
{
    /// <summary>
    /// 活动类型名称（按 mem_promotion_activity.activity_type）
    /// </summary>
    private static readonly Dictionary<int, string> ActivityTypeNames = new Dictionary<int, string>
    {
        [1] = "赠送",
        [2] = "兑换",
        [3] = "折扣",
        [4] = "单菜特价",
        [5] = "单菜第N件特价",
        [6] = "整单满减",
        [7] = "整单满折",
        [8] = "整单满赠",
        [9] = "单菜满赠",
        [10] = "整单满单",
        [11] = "单菜满单",
        [12] = "整单满幸运抽奖",
        [13] = "单菜满幸运抽奖",
        [14] = "赠菜抽奖",
        [15] = "整单买赠",
        [16] = "单菜买赠",
        [17] = "单菜指定促销价",
        [18] = "卡项权益赠送",
        [19] = "卡项权益兑换",
        [20] = "卡项权益折扣",
    };

    /// <summary>
    /// 活动
    /// </summary>
    public MemPromotionActivityInfo Activity { get; set; }

    /// <summary>
    /// 可用时间（周期、时段）
    /// </summary>
    public CouponTimeConfigVModel TimeConfig { get; set; } = new CouponTimeConfigVModel { IsAllDay = true };

    /// <summary>
    /// 活动的商品映射（全部商品时为排除的商品）
    /// </summary>
    public List<MemPromotionActivityDishMapInfo> DishConfigs { get; set; } = new List<MemPromotionActivityDishMapInfo>();

    /// <summary>
    /// 适用范围
    /// </summary>
    public PromoActivityScopeConfig ScopeConfig { get; set; } = new PromoActivityScopeConfig();

    /// <summary>
    /// 叠加设置
    /// </summary>
    public PromoActivityRewardConfig RewardConfig { get; set; } = new PromoActivityRewardConfig();

    /// <summary>
    /// 活动类型名称
    /// </summary>
    public override string GetPromotionTypeName()
    {
        // A null Activity, or an activity type that is not in the table, falls back to
        // ConsumptionLogic.GetPromoName with this model's PromoCode.
        return Activity != null && ActivityTypeNames.TryGetValue(Activity.ActivityType, out var name)
            ? name
            : ConsumptionLogic.GetPromoName(PromoCode);
    }

    /// <summary>
    /// 活动在指定时间是否可用：活动日期、可用周期与时段
    /// </summary>
    public bool IsInTime(DateTime time)
    {
        // Dates are compared by day only, so BeginDate and EndDate both count as whole days.
        // Without an Activity, the result is always false.
        if (Activity == null || time.Date < Activity.BeginDate.Date || time.Date > Activity.EndDate.Date)
        {
            return false;
        }
        var timeConfig = TimeConfig;
        if (timeConfig == null)
        {
            return true;
        }
        switch (timeConfig.Cycle)
        {
            case Enums.Member.MemCycleType.Week:
                // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so WeekDays must use
                // that numbering. A null WeekDays list allows every day.
                if (!(timeConfig.WeekDays?.Contains((int)time.DayOfWeek) ?? true))
                {
                    return false;
                }
                break;
            case Enums.Member.MemCycleType.Month:
                // MonthDays holds day-of-month numbers, and a null list allows every day. Cycle
                // values other than week and month apply no day filter.
                if (!(timeConfig.MonthDays?.Contains(time.Day) ?? true))
                {
                    return false;
                }
                break;
        }
        // IsAllDay, or having no periods, skips the time-of-day check.
        if (timeConfig.IsAllDay || timeConfig.TimePeriods == null || timeConfig.TimePeriods.Count == 0)
        {
            return true;
        }
        // Example: 14:30 gives minute 870, and a period from 14:00 to 15:00 covers 840 to 900
        // inclusive, so it matches. Seconds are dropped, so 15:00:59 still matches an end of
        // 15:00.
        var minute = time.Hour * 60 + time.Minute;
        return timeConfig.TimePeriods.Any(p => minute >= p.BeginHour * 60 + p.BeginMinute && minute <= p.EndHour * 60 + p.EndMinute);
    }

    /// <summary>
    /// 由活动与商品映射构建：按活动类型选子类，解析时间、范围与叠加配置
    /// </summary>
    public static PromoBaseActivityDataVModel Create(MemPromotionActivityInfo activity, List<MemPromotionActivityDishMapInfo> dishMaps)
    {
        // activity must not be null. Only mappings whose ActivityId matches it are kept.
        var maps = (dishMaps ?? new List<MemPromotionActivityDishMapInfo>()).Where(t => t.ActivityId == activity.ActivityId).ToList();
        // Types 3 and 20 become a category discount only when there is at least one mapping and
        // every mapping is a category. Every type not named here, and a type 3 or 20 without that
        // condition, becomes a single-dish discount.
        PromoBaseActivityDataVModel vm = activity.ActivityType switch
        {
            6 => new PromoActivityFullReduceVModel { PromoCode = PromotionCode.满减优惠 },
            7 => new PromoActivityOrderDiscountVModel { PromoCode = PromotionCode.WholeOrderDiscount },
            4 or 5 or 17 => new PromoActivitySpecialVModel { PromoCode = PromotionCode.SpecialPrice },
            3 or 20 when maps.Count > 0 && maps.All(t => t.DataType == (int)DataType.Category)
                => new PromoActivityCategoryDiscountVModel { PromoCode = PromotionCode.CategoryDiscount },
            _ => new PromoActivityItemDiscountVModel { PromoCode = PromotionCode.DishDiscount },
        };
        vm.Id = activity.ActivityId;
        vm.Name = activity.ActivityName;
        vm.EquitiesCardId = activity.EquitiesCardId;
        vm.Activity = activity;
        vm.DishConfigs = maps;
        // Each Parse gets the property's initial value as its fallback, so empty JSON keeps, for
        // example, TimeConfig as all-day.
        vm.TimeConfig = Parse(activity.TimeConfig, vm.TimeConfig);
        vm.ScopeConfig = Parse(activity.ScopeConfig, vm.ScopeConfig);
        vm.RewardConfig = Parse(activity.RewardConfig, vm.RewardConfig);
        return vm;
    }

    private static T Parse<T>(string json, T defaultValue) where T : class
    {
        // Blank JSON returns the fallback. Malformed JSON throws from DeserializeObject rather
        // than falling back.
        if (string.IsNullOrWhiteSpace(json))
        {
            return defaultValue;
        }
        return JsonConvert.DeserializeObject<T>(json) ?? defaultValue;
    }
}
