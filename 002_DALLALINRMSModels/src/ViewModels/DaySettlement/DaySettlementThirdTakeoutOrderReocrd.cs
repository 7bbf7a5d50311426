using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement;

/// <summary>
/// Per-platform takeout totals for a day settlement; the type name is spelled Reocrd and must stay
/// so wherever it is referenced. Unlike DaySettlementThirdTakeoutOrderData it carries
/// MerchantOtherPromoAmount instead of OtherPayAmount, so values do not map one to one between the
/// two.
/// </summary>
public class DaySettlementThirdTakeoutOrderReocrd
{
    /// <summary>
    /// 订单来源
    /// </summary>
    public OrderSourceType OrderSource { get; set; }

    /// <summary>
    /// 订单数
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 菜品金额
    /// </summary>
    public decimal DishAmount { get; set; }

    /// <summary>
    /// 平台佣金
    /// </summary>
    public decimal PlatformCommissionAmount { get; set; }

    /// <summary>
    /// 配送费金额
    /// </summary>
    public decimal DeliveryFeeAmount { get; set; }

    /// <summary>
    /// 商家活动优惠
    /// </summary>
    public decimal MerchantActivityPromoAmount { get; set; }

    /// <summary>
    /// 平台活动优惠
    /// </summary>
    public decimal PlatformActivityPromoAmount { get; set; }

    /// <summary>
    /// 总计
    /// </summary>
    public decimal TotalAmount { get; set; }

    /// <summary>
    /// 商家菜品实收
    /// </summary>
    public decimal MerchantIncomeAmount { get; set; }

    /// <summary>
    /// 商家其他优惠（如：商家自己赠送消费券等）
    /// </summary>
    public decimal MerchantOtherPromoAmount { get; set; }

    /// <summary>
    /// 总优惠
    /// </summary>
    public decimal TotalPromoAmount { get; set; }

    /// <summary>
    /// 商家-配送费优惠
    /// </summary>
    public decimal MerchantDeliveryPromoAmount { get; set; }

}
