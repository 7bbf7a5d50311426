namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 收取押金（预付款）参数
/// </summary>
public class PrepareAmountParam
{
    /// <summary>
    /// 押金金额
    /// </summary>
    public decimal PrepareAmount { get; set; }
}
