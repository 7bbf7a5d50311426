namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 支付退款（超收退款）参数
/// </summary>
public class RefundPayAmountParam : OrderOperateParamVModel
{
    /// <summary>
    /// 支付记录Id
    /// </summary>
    public long PayId { get; set; }

    /// <summary>
    /// 退款金额
    /// </summary>
    public decimal RefundAmount { get; set; }
}
