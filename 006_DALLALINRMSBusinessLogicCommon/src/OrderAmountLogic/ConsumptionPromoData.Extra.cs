/*
 * Gives a promo entry a category and extra data. The category is an explicit value, or is derived
 * from the promo code when not set. ExtraInfo json is read lazily into a cached view model, and
 * RefreshExtra keeps both forms in step. Small view model classes for the extra data follow.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class ConsumptionPromoData
{
    /// <summary>
    /// 优惠类别；未设置时由优惠编码得出
    /// </summary>
    public OrderPromoType PromoType
    {
        // An unset or None value falls back to mapping PromoCode. Setting None restores that
        // fallback.
        get => _promoType != OrderPromoType.None ? _promoType : GetPromoType(PromoCode);
        set => _promoType = value;
    }

    private OrderPromoType _promoType;

    /// <summary>
    /// 优惠扩展信息（json，pos_consumption_promo.extra_info）
    /// </summary>
    public string ExtraInfo { get; set; }

    /// <summary>
    /// 优惠扩展信息
    /// </summary>
    [JsonIgnore]
    public ConsumptionPromoExtraVModel ExtraVm
    {
        get
        {
            if (_extraVm == null && !string.IsNullOrWhiteSpace(ExtraInfo))
            {
                // There is no try/catch here, so malformed ExtraInfo makes the getter throw.
                _extraVm = JsonConvert.DeserializeObject<ConsumptionPromoExtraVModel>(ExtraInfo);
            }
            // Blank text or the json null yields an empty model. It is cached but not written back
            // to ExtraInfo.
            return _extraVm ??= new ConsumptionPromoExtraVModel();
        }
    }

    private ConsumptionPromoExtraVModel _extraVm;

    /// <summary>
    /// 更新扩展信息
    /// </summary>
    public void RefreshExtra(ConsumptionPromoExtraVModel extraVm)
    {
        _extraVm = extraVm;
        // Cache and text are set together; null clears both.
        ExtraInfo = extraVm == null ? null : JsonConvert.SerializeObject(extraVm);
    }

    /// <summary>
    /// 优惠编码对应的优惠类别
    /// </summary>
    public static OrderPromoType GetPromoType(PromotionCode promoCode)
    {
        // The two coupon codes map to their own categories, the listed activity codes to
        // PromoActivity, and every other code to Manual.
        switch (promoCode)
        {
            case PromotionCode.Coupon:
                return OrderPromoType.Coupon;
            case PromotionCode.MemberCoupon:
                return OrderPromoType.MemberCoupon;
            case PromotionCode.CategoryDiscount:
            case PromotionCode.DishDiscount:
            case PromotionCode.WholeOrderDiscount:
            case PromotionCode.SpecialPrice:
            case PromotionCode.MemberDay:
            case PromotionCode.MemberPrice:
            case PromotionCode.满减优惠:
                return OrderPromoType.PromoActivity;
            default:
                return OrderPromoType.Manual;
        }
    }
}

/// <summary>
/// 优惠扩展信息
/// </summary>
public class ConsumptionPromoExtraVModel
{
    /// <summary>
    /// 券组Id（同一组券合并显示）
    /// </summary>
    public long CouponGroupId { get; set; }

    /// <summary>
    /// 优惠使用信息
    /// </summary>
    public PromoInfoVModel PromoInfoVm { get; set; }
}

/// <summary>
/// 优惠使用信息
/// </summary>
public class PromoInfoVModel
{
    /// <summary>
    /// 未能使用的原因
    /// </summary>
    public string NotUseReason { get; set; }
}
