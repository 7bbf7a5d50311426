using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;


/// <summary>
/// Detail view of one reversal of a repayment.
/// </summary>
public class CreditRepaymentReverseDetailViewModel
{
    /// <summary>
    /// ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 交易类型
    /// </summary>
    public CreditTransactionType TransactionType { get; set; }

    /// <summary>
    /// 客户姓名
    /// </summary>
    public string CreditCustomerName { get; set; }

    /// <summary>
    /// 交易金额
    /// </summary>
    public decimal TransactionAmount { get; set; }

    /// <summary>
    /// 剩余应还金额
    /// </summary>
    public decimal RemainAmount { get; set; }

    /// <summary>
    /// 支付方式编码
    /// </summary>
    public string? PaymentPatternName { get; set; }

    /// <summary>
    /// 其他系统交易流水号
    /// </summary>
    public long CancelFlowId { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 操作人姓名
    /// </summary>
    public string CreatedByName { get; set; }
}

/// <summary>
/// Repayment detail with its per-order lines and operation log; RemainAmount is at customer level,
/// not per order.
/// </summary>
public class CreditRepaymentDetailViewModel
{
    /// <summary>
    /// 历史记录的ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 交易流水号
    /// </summary>
    public long TransactionId { get; set; }
    
    /// <summary>
    /// Repayment type taken from RepaymentType; Status tracks the repayment order itself.
    /// </summary>
    public RepaymentType RepaymentType { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public CreditRepaymentOrderStatus Status { get; set; }

    /// <summary>
    /// 单号
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// 挂账客户姓名
    /// </summary>
    public string CreditCustomerName { get; set; }

    /// <summary>
    /// 还款的总金额
    /// </summary>
    public decimal CreditRepaymentAmount { get; set; }
    
    /// <summary>
    /// 优惠的金额
    /// </summary>
    public decimal CouponAmount { get; set; }

    /// <summary>
    /// 实收的金额
    /// </summary>
    public decimal ActualAmount { get; set; }
    
    /// <summary>
    /// 客户当前待还款金额
    /// </summary>
    public decimal CustomerPendingRepaymentAmount { get; set; }

    /// <summary>
    /// 还款后的剩余总欠款都是客户级
    /// </summary>
    public decimal RemainAmount { get; set; }

    /// <summary>
    /// 支付方式编码
    /// </summary>
    public string? PaymentPatternName { get; set; }

    /// <summary>
    /// 还款门店编码
    /// </summary>
    public long CreatedOrg { get; set; }
    
    /// <summary>
    /// Display name for CreatedOrg.
    /// </summary>
    public string OrgName { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }
    
    /// <summary>
    /// 交易类型
    /// </summary>
    public CreditTransactionType TransactionType { get; set; }

    /// <summary>
    /// 交易金额
    /// </summary>
    public decimal TransactionAmount { get; set; }

    /// <summary>
    /// 撤销时对应的原还款流水号
    /// </summary>
    public long CancelFlowId { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }

    /// <summary>
    /// 操作人姓名
    /// </summary>
    public string CreatedByName { get; set; }

    /// <summary>
    /// 详情列表
    /// </summary>
    public List<CreditRepaymentDetailItem> Details { get; set; }

    /// <summary>
    /// 操作记录列表
    /// </summary>
    public List<CreditRepaymentLogItem> Logs { get; set; }
}

/// <summary>
/// One log entry in a repayment's history, stamped with the terminal that made it.
/// </summary>
public class CreditRepaymentLogItem
{
    public TerminalType TerminalType { get; set; }
    
    /// <summary>
    /// 还款订单状态
    /// </summary>
    public CreditRepaymentOrderStatus Status { get; set; }

    /// <summary>
    /// 操作内容
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// 操作人姓名
    /// </summary>
    public string CreatedByName { get; set; }

    /// <summary>
    /// 操作时间
    /// </summary>
    public DateTime CreatedOn { get; set; }
}

/// <summary>
/// One credit order covered by a repayment.
/// </summary>
public class CreditRepaymentDetailItem
{

    /// <summary>
    /// 挂账订单编码
    /// </summary>
    public string CreditOrderNumber { get; set; }

    /// <summary>
    /// 挂账金额
    /// </summary>
    public decimal CreditAmount { get; set; }
    
    /// <summary>
    /// 优惠的金额
    /// </summary>
    public decimal CouponAmount { get; set; }

    /// <summary>
    /// 实还金额
    /// </summary>
    public decimal ActualAmount { get; set; }

    /// <summary>
    /// 还款金额
    /// </summary>
    public decimal RepaymentAmount => ActualAmount + CouponAmount;

    /// <summary>
    /// 订单状态
    /// </summary>
    public CreditOrderStatus CreditStatus { get; set; }

    /// <summary>
    /// 挂账时间
    /// </summary>
    public DateTime CreditTime { get; set; }
    
    /// <summary>
    /// 操作人姓名
    /// </summary>
    public string CreatedByName { get; set; }
}
