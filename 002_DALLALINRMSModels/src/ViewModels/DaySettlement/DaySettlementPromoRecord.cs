namespace DALLALIN.RMS.Models.ViewModels.DaySettlement;

/// <summary>
/// PromotionCode is a plain int here, not an enum.
/// </summary>
public class DaySettlementPromoRecord
{
    /// <summary>
    /// 优惠编码
    /// </summary>
    public int PromotionCode { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 活动名称
    /// </summary>
    public string? ActivityName { get; set; }
}
