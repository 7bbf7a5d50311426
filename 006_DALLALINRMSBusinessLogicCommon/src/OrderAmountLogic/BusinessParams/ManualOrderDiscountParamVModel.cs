namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 整单手动折扣/减免参数
/// </summary>
public class ManualOrderDiscountParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 整单手动优惠方式
    /// </summary>
    public enum DiscountType
    {
        /// <summary>
        /// 折扣（按折扣率）
        /// </summary>
        Rate = 1,

        /// <summary>
        /// 减免（按金额）
        /// </summary>
        Amount = 2,

        /// <summary>
        /// 同 Rate
        /// </summary>
        IsFixRate = Rate,

        /// <summary>
        /// 同 Rate
        /// </summary>
        DiscountRate = Rate,

        /// <summary>
        /// 同 Rate（折扣优惠）
        /// </summary>
        Promotion = Rate,

        /// <summary>
        /// 同 Amount
        /// </summary>
        IsReduceAmount = Amount,
    }

    /// <summary>
    /// 优惠方式
    /// </summary>
    public DiscountType Type { get; set; }

    /// <summary>
    /// 折扣率或减免金额（按 Type）
    /// </summary>
    public decimal DiscountOrAmount { get; set; }

    /// <summary>
    /// 是否强制（不受菜品是否允许打折限制）
    /// </summary>
    public bool IsForce { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }
}
