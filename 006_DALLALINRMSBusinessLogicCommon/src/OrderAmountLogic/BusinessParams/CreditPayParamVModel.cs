namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 挂账支付参数
/// </summary>
public class CreditPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 挂账金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 挂账金额超过待付金额时是否找零（否则不能超过待付金额）
    /// </summary>
    public bool IsGiveChange { get; set; }

    /// <summary>
    /// 挂账客户Id
    /// </summary>
    public long CreditorId { get; set; }

    /// <summary>
    /// 挂账客户名称
    /// </summary>
    public string CreditorName { get; set; }

    /// <summary>
    /// 挂账客户电话
    /// </summary>
    public string CreditorPhone { get; set; }

    /// <summary>
    /// 挂账额度（0 为不限额度）
    /// </summary>
    public decimal CreditLimitAmount { get; set; }

    /// <summary>
    /// 客户待还款金额
    /// </summary>
    public decimal PendingRepaymentAmount { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }
}
