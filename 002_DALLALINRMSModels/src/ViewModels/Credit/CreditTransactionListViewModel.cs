using DALLALIN.RMS.BusinessLogicCommon.Enums;

using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// Row in a customer's credit transaction history.
/// </summary>
public class CreditTransactionListViewModel
{
    /// <summary>
    /// CouponAmount applies to repayments; IsCancel marks rows that a later reversal has undone.
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 流水记录ID
    /// </summary>
    public long TransactionId { get; set; }

    /// <summary>
    /// 交易类型
    /// </summary>
    public CreditTransactionType TransactionType { get; set; }

    /// <summary>
    /// 客户ID
    /// </summary>
    public long CreditCustomerId { get; set; }

    /// <summary>
    /// 姓名
    /// </summary>
    public string CreditCustomerName { get; set; }

    /// <summary>
    /// 手机号
    /// </summary>
    public string CreditCustomerPhone { get; set; }

    /// <summary>
    /// 交易单号
    /// </summary>
    public string TransactionNumber { get; set; }

    /// <summary>
    /// 交易金额
    /// </summary>
    public decimal TransactionAmount { get; set; }
    
    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal CouponAmount { get; set; }

    /// <summary>
    /// 客户待还款金额
    /// </summary>
    public decimal CustomerPendingRepaymentAmount { get; set; }

    /// <summary>
    /// 备注信息
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 支付方式名称
    /// </summary>
    public string PaymentPatternName { get; set; }

    /// <summary>
    /// 支付方式类型（PaymentPatternType）
    /// </summary>
    public int PaymentPatternType { get; set; }

    /// <summary>
    /// 交易创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 是否取消
    /// </summary>
    public bool IsCancel { get; set; }
    
    /// <summary>
    /// Number of the consumption that gave rise to the charge.
    /// </summary>
    public string ConsumptionNumber { get; set; }
}
