using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// Repayment request; RepaymentAmount is expected to be DiscountAmount plus ActualAmount, but
/// nothing here enforces it.
/// </summary>
public class CreditRepaymentPayParamModel : BasePaymentParamModel
{
    /// <summary>
    /// 挂账客户ID
    /// </summary>
    public long CreditCustomerId { get; set; }

    /// <summary>
    /// 挂账客户姓名
    /// </summary>
    public string CreditCustomerName { get; set; }
    
    /// <summary>
    /// 挂账客户的手机号
    /// </summary>
    public string CreditCustomerPhone { get; set; }

    /// <summary>
    /// 还款的总金额
    /// </summary>
    public decimal RepaymentAmount { get; set; }
    
    /// <summary>
    /// 优惠的金额
    /// </summary>
    public decimal DiscountAmount { get; set; }

    /// <summary>
    /// 实收的金额
    /// </summary>
    public decimal ActualAmount { get; set; }
    
    /// <summary>
    /// 还款类型
    /// </summary>
    public RepaymentType RepaymentType { get; set; }

    /// <summary>
    /// 挂账订单Id列表
    /// </summary>
    public List<long>? CreditOrderIds { get; set; }
}
