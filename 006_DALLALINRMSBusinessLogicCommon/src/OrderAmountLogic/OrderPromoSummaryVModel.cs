namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 订单优惠汇总的一行
/// </summary>
public class OrderPromoSummaryVModel
{
    /// <summary>
    /// 标签（优惠类别，如 折扣、赠送、优惠券）
    /// </summary>
    public string TagName { get; set; }

    /// <summary>
    /// 显示名称（菜品名或活动名）
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal TotalPromoAmount { get; set; }
}
