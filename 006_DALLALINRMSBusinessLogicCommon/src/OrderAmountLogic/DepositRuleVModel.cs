namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 押金规则（押金费用的 FeeRule）
/// </summary>
public class DepositRuleVModel
{
    /// <summary>
    /// 押金方式（1按人数，其他为固定金额）
    /// </summary>
    public int DepositType { get; set; }

    /// <summary>
    /// 押金金额（按人数时为每人金额）
    /// </summary>
    public decimal DepositAmount { get; set; }
}
