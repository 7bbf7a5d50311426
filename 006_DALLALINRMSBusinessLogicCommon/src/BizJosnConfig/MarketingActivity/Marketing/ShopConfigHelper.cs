/*
 * Flattens stored-value activities into a list of top-up tiers, one entry per tier per activity.
 * For each activity listed in giftRules, it picks the reward config (special rule first) and
 * copies each tier. It then applies the per-tier amount and score override from giftSettings and
 * appends extra coupons from storedRuleCoupons. Every lookup dictionary may be null or may lack an
 * activity; missing data means no override and no extra coupons.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using Newtonsoft.Json.Linq;
using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing.StoredValueRewardConfig;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;

/// <summary>
/// 门店活动配置的转换
/// </summary>
public static class ShopConfigHelper
{
    /// <summary>
    /// 储值活动转为充值档位：只取 giftRules 中有的活动（调用方放入当前可用的活动）；
    /// 活动有特殊规则（specialRules，奖励配置的 JSON）时按特殊规则的档位，否则按活动奖励配置的档位；
    /// giftSettings 按档位覆盖赠送金额与积分，storedRuleCoupons 按档位追加赠送的优惠券
    /// </summary>
    /// <param name="storedValueActivities">储值活动</param>
    /// <param name="specialRules">活动Id -> 特殊规则（奖励配置 JSON）</param>
    /// <param name="giftRules">活动Id -> 可用的活动</param>
    /// <param name="giftSettings">活动Id -> 档位赠送设置</param>
    /// <param name="storedRuleCoupons">活动Id -> 档位赠送的优惠券</param>
    public static List<StoredValueRuleFixedTapPosition> ToStoredValueRewardTapPosition(
        List<StoredValueActivityResponse> storedValueActivities,
        Dictionary<long, JObject> specialRules,
        Dictionary<long, List<StoredValueActivityResponse>> giftRules,
        Dictionary<long, List<GiftSettingInfo>> giftSettings,
        Dictionary<long, List<CouponInfo>> storedRuleCoupons)
    {
        var result = new List<StoredValueRuleFixedTapPosition>();
        if (storedValueActivities == null)
        {
            return result;
        }
        foreach (var activity in storedValueActivities)
        {
            // A null giftRules skips every activity, so the result is empty.
            if (activity == null || giftRules == null || !giftRules.ContainsKey(activity.ActivityId))
            {
                continue;
            }
            // A special rule that converts to null falls back to the activity's own reward config.
            // A null config yields no tiers below.
            var config = specialRules != null && specialRules.TryGetValue(activity.ActivityId, out var special) && special != null
                ? special.ToObject<StoredValueRewardConfig>() ?? activity.RewardConfigModel
                : activity.RewardConfigModel;
            var settings = giftSettings?.GetValueOrDefault(activity.ActivityId) ?? new List<GiftSettingInfo>();
            var coupons = storedRuleCoupons?.GetValueOrDefault(activity.ActivityId) ?? new List<CouponInfo>();
            foreach (var tap in config?.FixedTapPositions ?? new List<StoredValueRuleFixedTapPosition>())
            {
                var position = new StoredValueRuleFixedTapPosition
                {
                    ActivityId = activity.ActivityId,
                    TapPositionId = tap.TapPositionId,
                    TapPositionType = tap.TapPositionType != default ? tap.TapPositionType : config.TapPositionType,
                    StoredAmount = tap.StoredAmount,
                    GiveAmount = tap.GiveAmount,
                    GiveScore = tap.GiveScore,
                    GiveCoupons = (tap.GiveCoupons ?? new List<GiveCouponConfig>()).ToList(),
                };
                var setting = settings.Find(t => t.TapPositionId == tap.TapPositionId);
                if (setting != null)
                {
                    // An existing setting for this tier id replaces both values, even with zero.
                    position.GiveAmount = setting.GiveAmount;
                    position.GiveScore = setting.GiveScore;
                }
                // Extra coupons are matched by tier id and added after the configured ones. For
                // example, one configured coupon plus two matching rows gives three entries.
                position.GiveCoupons.AddRange(coupons.Where(t => t.TapPositionId == tap.TapPositionId).Select(t => new GiveCouponConfig
                {
                    CouponTemplateId = t.CouponTemplateId,
                    CouponTemplateName = t.CouponTemplateName,
                    CouponType = t.CouponType,
                    GiveCount = t.GiveCount,
                }));
                result.Add(position);
            }
        }
        return result;
    }
}
