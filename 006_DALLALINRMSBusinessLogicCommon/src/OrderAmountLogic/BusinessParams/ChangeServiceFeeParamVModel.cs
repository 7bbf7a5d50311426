namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 修改服务费（押金）金额参数
/// </summary>
public class ChangeServiceFeeParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }

    /// <summary>
    /// 原因
    /// </summary>
    public string Reason { get; set; }
}
