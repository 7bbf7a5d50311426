namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 撤销支付参数
/// </summary>
public class RevokePayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付记录Id
    /// </summary>
    public long PayId { get; set; }
}
