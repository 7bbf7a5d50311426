/*
 * Adds the customer's current pending repayment amount and the total debt remaining after
 * repayment to the base payment response.
 */
namespace DALLALIN.RMS.Models.ViewModels.Credit;

public class CreditRepaymentResponseModel : BasePaymentResponseModel
{
    /// <summary>
    /// 客户当前待还款金额
    /// </summary>
    public decimal CustomerPendingRepaymentAmount { get; set; }
    
    /// <summary>
    /// 还款后的剩余总欠款
    /// </summary>
    public decimal RemainAmount { get; set; }
}
