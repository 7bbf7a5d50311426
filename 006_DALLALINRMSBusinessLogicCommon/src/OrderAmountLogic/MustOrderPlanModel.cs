namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 必点方案
/// </summary>
public class MustOrderPlanModel
{
    /// <summary>
    /// 必点规则
    /// </summary>
    public int MustOrderRule { get; set; }

    /// <summary>
    /// 必点方式
    /// </summary>
    public int MustOrderType { get; set; }

    /// <summary>
    /// 必点数量
    /// </summary>
    public int MustOrderTypeCount { get; set; }
}
