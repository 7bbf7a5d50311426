using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 优惠方式（消费优惠的 PromoCode 按此比较：赠送、单品折扣、单品减价，值同 PromotionCode）
/// </summary>
public enum PromoModeEnum
{
    /// <summary>
    /// 单品减价
    /// </summary>
    [Description("减价")]
    ReducedPrice = (int)PromotionCode.ItemDiscReducePrice,

    /// <summary>
    /// 单品折扣
    /// </summary>
    [Description("折扣")]
    Discounted = (int)PromotionCode.ItemManualDiscount,

    /// <summary>
    /// 赠送
    /// </summary>
    [Description("赠送")]
    PresentPromo = (int)PromotionCode.PresentAmount,
}
