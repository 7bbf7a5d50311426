namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 单品手动折扣/减免参数
/// </summary>
public class ManualItemDiscountParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 单品手动优惠方式（2 减免金额，其余为折扣）
    /// </summary>
    public enum DiscountType
    {
        /// <summary>
        /// 折扣（按折扣率，0 到 10）
        /// </summary>
        Discount = 1,

        /// <summary>
        /// 减免（按金额）
        /// </summary>
        Reduction = 2,

        /// <summary>
        /// 同 Discount
        /// </summary>
        COMMON = Discount,

        /// <summary>
        /// 同 Discount
        /// </summary>
        Sale = Discount,

        /// <summary>
        /// 同 Reduction
        /// </summary>
        AMOUNT = Reduction,
    }

    /// <summary>
    /// 菜品组标识（一次对这些菜品同时优惠）
    /// </summary>
    public List<string> GroupUniFlags { get; set; } = new List<string>();

    /// <summary>
    /// 优惠方式
    /// </summary>
    public DiscountType Type { get; set; }

    /// <summary>
    /// 折扣率或减免金额（按 Type）
    /// </summary>
    public decimal DiscountOrAmount { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string ReasonName { get; set; }
}
