/*
 * Carries a coupon template as raw JSON config strings plus dish and dish-type lists, and derives
 * display text from them: usage threshold, discount wording, dish applicability and coupon count.
 * Each derived text getter parses the JSON again on every read with Newtonsoft, choosing the rule
 * class by CouponType. Nothing is cached, so CouponType and the config strings must be set before
 * the derived values are read. A null or empty config gives an empty string or a default object
 * rather than a parse.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.Enums.Coupon;
using DALLALIN.RMS.Models.ParamModel.Coupon;

namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

public class CouponTemplateResponse
{
    /// <summary>
    /// 优惠券模板Id
    /// </summary>
    public long CouponTemplateId { get; set; }

    /// <summary>
    /// 优惠券模板名称
    /// </summary>
    public string CouponTemplateName { get; set; }
    
    /// <summary>
    /// 优惠券模板编号
    /// </summary>
    public string CouponTemplateSerial { get; set; }

    /// <summary>
    /// 优惠券模板类型[3001001-代金券 3001002-折扣券 3001003-菜品券 3001004-第几件折扣券]
    /// </summary>
    public CouponType CouponType { get; set; }
    
    /// <summary>
    /// 优惠券模板类型展示字符
    /// </summary>
    public string CouponTypeStr => CouponType.GetDescription();
    
    
    /// <summary>
    /// 使用有效期配置
    /// </summary>
    public string TimeConfig { get; set; }

    /// <summary>
    /// Returns a new default object when TimeConfig is null or empty, otherwise a fresh parse on
    /// each read, so edits to the returned object are never written back to TimeConfig.
    /// </summary>
    public CouponTimeConfigVModel TimeConfigModel =>
        string.IsNullOrEmpty(TimeConfig) ? new CouponTimeConfigVModel() : JsonConvert.DeserializeObject<CouponTimeConfigVModel>(TimeConfig);

    /// <summary>
    /// 使用门槛描述
    /// </summary>
    public string CouponThreshold
    {
        get
        {
            // Without a preferential config there is nothing to describe, so every coupon type
            // yields an empty string here.
            if (string.IsNullOrEmpty(PreferentialConfig)) return string.Empty;
            // The JSON shape differs per coupon type, so the type picks the rule class to parse; a
            // type with no case yields an empty string.
            switch (CouponType)
            {
                case CouponType.Voucher:
                    CouponVoucherPreferentialRuleConfig voucherRule = JsonConvert.DeserializeObject<CouponVoucherPreferentialRuleConfig>(PreferentialConfig);
                    // Example: SatisfyAmount 100 with PreferentialType SatisfyAmount gives 满100可用,
                    // with EverySatisfyAmount gives 每满100可用, and with any other preferential type
                    // gives 无门槛.
                    if (voucherRule.PreferentialType == CouponPreferentialType.SatisfyAmount)
                    {
                        return $"满{voucherRule.SatisfyAmount}可用";
                    }
                    else if (voucherRule.PreferentialType == CouponPreferentialType.EverySatisfyAmount)
                    {
                        return $"每满{voucherRule.SatisfyAmount}可用";
                    }
                    else
                        return "无门槛";
                case CouponType.Discount:
                    CouponDiscountPreferentialRuleConfig discountRule = JsonConvert.DeserializeObject<CouponDiscountPreferentialRuleConfig>(PreferentialConfig);
                    // Discount coupons only check SatisfyAmount, so an EverySatisfyAmount setting
                    // falls through to 无门槛.
                    if (discountRule.PreferentialType == CouponPreferentialType.SatisfyAmount)
                    {
                        return $"满{discountRule.SatisfyAmount}可用";
                    }
                    else
                        return "无门槛";
                // Good coupons follow the same three-way split as Voucher, read from their own
                // rule class.
                case CouponType.Good:
                    CouponGoodPreferentialRuleConfig goodRule = JsonConvert.DeserializeObject<CouponGoodPreferentialRuleConfig>(PreferentialConfig);
                    if (goodRule.PreferentialType == CouponPreferentialType.SatisfyAmount)
                    {
                        return $"满{goodRule.SatisfyAmount}可用";
                    }
                    else if (goodRule.PreferentialType == CouponPreferentialType.EverySatisfyAmount)
                    {
                        return $"每满{goodRule.SatisfyAmount}可用";
                    }
                    else
                        return "无门槛";
                case CouponType.WhichNumDiscount:
                    CouponWhichNumDiscountPreferentialRuleConfig whichNumRule =
                        JsonConvert.DeserializeObject<CouponWhichNumDiscountPreferentialRuleConfig>(PreferentialConfig);
                    // PreferentialType is not consulted here; SatisfyNum 2 gives 指定菜品满2份可用.
                    return $"指定菜品满{whichNumRule.SatisfyNum}份可用";
                default:
                    return string.Empty;
            }
        }
    }
    
    /// <summary>
    /// 具体优惠描述
    /// </summary>
    public string PreferentialStr
    {
        get
        {
            if (string.IsNullOrEmpty(PreferentialConfig)) return string.Empty;

            // Only Voucher and Discount produce text; Good, WhichNumDiscount and any other type
            // return an empty string.
            switch (CouponType)
            {
                case CouponType.Voucher:
                    CouponVoucherPreferentialRuleConfig voucherRule = JsonConvert.DeserializeObject<CouponVoucherPreferentialRuleConfig>(PreferentialConfig);
                    // The stored amount is printed as is, e.g. PreferentialAmount 20 gives 20.
                    return $"{voucherRule.PreferentialAmount}";
                case CouponType.Discount:
                    CouponDiscountPreferentialRuleConfig discountRule = JsonConvert.DeserializeObject<CouponDiscountPreferentialRuleConfig>(PreferentialConfig);
                    // The discount value is printed with the 折 suffix, e.g. 8.5 gives 8.5折.
                    return $"{discountRule.PreferentialDiscount}折";
                default:
                    return string.Empty;
            }
        }
    }
    
    /// <summary>
    /// 适用菜品描述
    /// </summary>
    public string DishStr {
        get
        {
            var str = string.Empty;
            // With no scope config the result is empty even when the dish lists are filled.
            if (string.IsNullOrEmpty(ScopeConfig)) return str;

            // Stays false for types without a case and when the parse yields null, which sends
            // them to the listed-dishes branch below.
            var isAllDish = false;
            // Each type parses its own scope class, but only IsAllDish is read from it.
            switch (CouponType)
            {
                case CouponType.Voucher:
                    isAllDish = JsonConvert.DeserializeObject<CouponVoucherScopeRuleConfig>(ScopeConfig)?.IsAllDish ?? false;
                    break;
                case CouponType.Discount:
                    isAllDish = JsonConvert.DeserializeObject<CouponDiscountScopeRuleConfig>(ScopeConfig)?.IsAllDish ?? false;
                    break;
                case CouponType.Good:
                    isAllDish = JsonConvert.DeserializeObject<CouponGoodScopeRuleConfig>(ScopeConfig)?.IsAllDish ?? false;
                    break;
                case CouponType.WhichNumDiscount:
                    isAllDish = JsonConvert.DeserializeObject<CouponWhichNumDiscountScopeRuleConfig>(ScopeConfig)?.IsAllDish ?? false;
                    break;
            }

            if (isAllDish)
            {
                str = "全部菜品可用";
                // In all-dish mode, any excluded dish replaces 全部菜品可用 with 部分菜品不可用.
                if (ExcludeDishList?.Count > 0)
                {
                    str = "部分菜品不可用";
                }

                if (ExcludeDishTypeList?.Count > 0)
                {
                    // str is already set in this branch, so the slash is always added: both
                    // exclusions give 部分菜品不可用/部分菜品类型不可用, and type exclusions alone give
                    // 全部菜品可用/部分菜品类型不可用.
                    if (!string.IsNullOrEmpty(str))
                        str += "/";
                    str += "部分菜品类型不可用";
                }
            }
            else
            {
                // Here str starts empty, so with neither list filled the result stays empty;
                // dishes alone give 部分菜品可用.
                if (DishList?.Count > 0)
                {
                    str = "部分菜品可用";
                }

                if (DishTypeList?.Count > 0)
                {
                    // The slash is added only when dishes were listed, so types alone give
                    // 部分菜品类型可用 and both give 部分菜品可用/部分菜品类型可用.
                    if (!string.IsNullOrEmpty(str))
                        str += "/";
                    str += "部分菜品类型可用";
                }
            }

            return str;
        }
    }

    /// <summary>
    /// 优惠券张数
    /// </summary>
    public int TotalNum
    {
        // Only Good coupons report a count: 1 when no verify count is configured, otherwise
        // VerifyNum. Every other type reports 0. A missing or empty config counts as no verify
        // count configured.
        get
        {
            //具体菜品券才能确定购买总张数，
            if (CouponType == CouponType.Good)
            {
                CouponGoodPreferentialRuleConfig config = string.IsNullOrEmpty(PreferentialConfig) ? null :
                    JsonConvert.DeserializeObject<CouponGoodPreferentialRuleConfig>(PreferentialConfig);
                if (config == null || !config.IsVerifyNum)
                    return 1;
                // Example: IsVerifyNum true with VerifyNum 5 gives 5, while IsVerifyNum false
                // gives 1 whatever VerifyNum holds.
                return config.VerifyNum;
            }

            return 0;
        }
    }

    /// <summary>
    /// 优惠券使用范围配置
    /// </summary>
    public string ScopeConfig { get; set; }

    /// <summary>
    /// 优惠券优惠规则配置
    /// </summary>
    public string PreferentialConfig { get; set; }

    /// <summary>
    /// 优惠券使用规则配置
    /// </summary>
    public string AdvancedConfig { get; set; }

    /// <summary>
    /// 其他配置信息
    /// </summary>
    public string OtherConfig { get; set; }
    
    /// <summary>
    /// 是否选择券
    /// </summary>
    public bool IsChecked { get; set; } = false;
    
    /// <summary>
    /// 本次赠送张数
    /// </summary>
    public int GiveCount { get; set; }
    
    /// <summary>
    /// 适用菜品
    /// </summary>
    public List<CouponDishMapResponse> DishList { get; set; }
    
    /// <summary>
    /// 不适用菜品
    /// </summary>
    public List<CouponDishMapResponse> ExcludeDishList { get; set; }

    /// <summary>
    /// 适用菜品类型
    /// </summary>
    public List<CouponDishMapResponse> DishTypeList { get; set; }
    
    /// <summary>
    /// 不适用菜品类型
    /// </summary>
    public List<CouponDishMapResponse> ExcludeDishTypeList { get; set; }
}
