/*
 * Builds the display texts for a coupon: the usage threshold and the discount content. The string
 * overloads deserialize the rule JSON into the config class chosen by CouponType and pass it to
 * the typed overloads. The typed overloads return empty text for a null config. Voucher, discount
 * and dish coupon thresholds share GetAmountThreshold, which differs between them only in whether
 * the every-amount rule is allowed.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.Enums.Coupon;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 优惠券展示文案：使用门槛与优惠内容
/// </summary>
public static class CouponHelper
{
    #region 使用门槛

    /// <summary>
    /// 按优惠券类型解析优惠规则配置（json），返回使用门槛描述；配置为空或类型不支持时返回空字符串
    /// </summary>
    public static string GetCouponThreshold(string preferentialRuleConfig, CouponType couponType)
    {
        // Empty or null JSON returns before deserializing. A JSON literal null deserializes to a
        // null config, which the typed overloads turn into empty text. Malformed JSON throws from
        // JsonConvert and is not caught here.
        if (string.IsNullOrEmpty(preferentialRuleConfig)) return string.Empty;
        return couponType switch
        {
            CouponType.Voucher => GetCouponThreshold(JsonConvert.DeserializeObject<CouponVoucherPreferentialRuleConfig>(preferentialRuleConfig)),
            CouponType.Discount => GetCouponThreshold(JsonConvert.DeserializeObject<CouponDiscountPreferentialRuleConfig>(preferentialRuleConfig)),
            CouponType.Good => GetCouponThreshold(JsonConvert.DeserializeObject<CouponGoodPreferentialRuleConfig>(preferentialRuleConfig)),
            CouponType.WhichNumDiscount => GetCouponThreshold(JsonConvert.DeserializeObject<CouponWhichNumDiscountPreferentialRuleConfig>(preferentialRuleConfig)),
            _ => string.Empty,
        };
    }

    /// <summary>
    /// 代金券门槛：满额、每满额，其余为无门槛
    /// </summary>
    public static string GetCouponThreshold(CouponVoucherPreferentialRuleConfig rule)
    {
        if (rule == null) return string.Empty;
        return GetAmountThreshold(rule.PreferentialType, rule.SatisfyAmount, true);
    }

    /// <summary>
    /// 折扣券门槛：只有满额，其余为无门槛
    /// </summary>
    public static string GetCouponThreshold(CouponDiscountPreferentialRuleConfig rule)
    {
        if (rule == null) return string.Empty;
        // Passing false means a discount rule of type EverySatisfyAmount is shown as 无门槛.
        return GetAmountThreshold(rule.PreferentialType, rule.SatisfyAmount, false);
    }

    /// <summary>
    /// 菜品券门槛：满额、每满额，其余为无门槛
    /// </summary>
    public static string GetCouponThreshold(CouponGoodPreferentialRuleConfig rule)
    {
        if (rule == null) return string.Empty;
        return GetAmountThreshold(rule.PreferentialType, rule.SatisfyAmount, true);
    }

    /// <summary>
    /// 第几件折扣券门槛：指定菜品满N份
    /// </summary>
    public static string GetCouponThreshold(CouponWhichNumDiscountPreferentialRuleConfig rule)
    {
        if (rule == null) return string.Empty;
        // SatisfyNum is printed as it is; for example, 2 gives 指定菜品满2份可用.
        return $"指定菜品满{rule.SatisfyNum}份可用";
    }

    /// <summary>
    /// Example: type SatisfyAmount with amount 100 gives 满100可用. A decimal keeps its stored scale,
    /// so 100.00 prints as 满100.00可用.
    /// </summary>
    private static string GetAmountThreshold(CouponPreferentialType preferentialType, decimal satisfyAmount, bool allowEverySatisfy)
    {
        if (preferentialType == CouponPreferentialType.SatisfyAmount)
        {
            return $"满{satisfyAmount}可用";
        }
        if (allowEverySatisfy && preferentialType == CouponPreferentialType.EverySatisfyAmount)
        {
            return $"每满{satisfyAmount}可用";
        }
        // Any other preferential type, or EverySatisfyAmount when it is not allowed, counts as no
        // threshold.
        return "无门槛";
    }

    #endregion

    #region 优惠内容

    /// <summary>
    /// 按优惠券类型解析优惠规则配置（json），返回优惠内容；只有代金券（面额）与折扣券（N折）有内容，其余返回空字符串
    /// </summary>
    public static string GetPreferentialStr(string preferentialRuleConfig, CouponType couponType)
    {
        if (string.IsNullOrEmpty(preferentialRuleConfig)) return string.Empty;
        // Dish and which-item coupons are not dispatched here, so they get empty text without the
        // JSON being parsed.
        return couponType switch
        {
            CouponType.Voucher => GetPreferentialStr(JsonConvert.DeserializeObject<CouponVoucherPreferentialRuleConfig>(preferentialRuleConfig)),
            CouponType.Discount => GetPreferentialStr(JsonConvert.DeserializeObject<CouponDiscountPreferentialRuleConfig>(preferentialRuleConfig)),
            _ => string.Empty,
        };
    }

    /// <summary>
    /// 代金券优惠内容：面额
    /// </summary>
    public static string GetPreferentialStr(CouponVoucherPreferentialRuleConfig rule) => rule == null ? string.Empty : $"{rule.PreferentialAmount}";

    /// <summary>
    /// 折扣券优惠内容：N折
    /// </summary>
    public static string GetPreferentialStr(CouponDiscountPreferentialRuleConfig rule) => rule == null ? string.Empty : $"{rule.PreferentialDiscount}折";

    /// <summary>
    /// 菜品券没有金额类优惠内容
    /// </summary>
    public static string GetPreferentialStr(CouponGoodPreferentialRuleConfig rule) => string.Empty;

    /// <summary>
    /// 第几件折扣券没有金额类优惠内容
    /// </summary>
    public static string GetPreferentialStr(CouponWhichNumDiscountPreferentialRuleConfig rule) => string.Empty;

    #endregion
}
