using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement;

/// <summary>
/// Same shape as DaySettlementThirdTakeoutOrderReocrd except OtherPayAmount replaces
/// MerchantOtherPromoAmount; keep the two in step when adding fields.
/// </summary>
public class DaySettlementThirdTakeoutOrderData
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
    /// 其他支付金额
    /// </summary>
    public decimal OtherPayAmount { get; set; }

    /// <summary>
    /// 总优惠
    /// </summary>
    public decimal TotalPromoAmount { get; set; }

    /// <summary>
    /// 商家-配送费优惠
    /// </summary>
    public decimal MerchantDeliveryPromoAmount { get; set; }
}
