namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 菜品改价记录
/// </summary>
public class ChangePriceExtraVModel
{
    /// <summary>
    /// 改价前的原价（多次改价时保持第一次的原价）
    /// </summary>
    public decimal OriginalPrice { get; set; }

    /// <summary>
    /// 改后的价格
    /// </summary>
    public decimal LastPrice { get; set; }

    /// <summary>
    /// 改价原因
    /// </summary>
    public string Reason { get; set; }

    /// <summary>
    /// 改价原因Id（手动输入原因为 0）
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 改价人Id
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 改价人
    /// </summary>
    public string OperatorName { get; set; }

    /// <summary>
    /// 改价时间
    /// </summary>
    public DateTime LastChangeTime { get; set; }
}
