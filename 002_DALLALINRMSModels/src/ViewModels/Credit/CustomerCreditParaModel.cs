using System.ComponentModel.DataAnnotations;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// 使用客户挂账参数
/// </summary>
public class CustomerCreditParaModel
{
    /// <summary>
    /// 消费ID
    /// </summary>
    public long ConsumptionId { get; set; }
    
    /// <summary>
    /// 消费编码
    /// </summary>
    public string ConsumptionNumber { get; set; } = null!;
    
    /// <summary>
    /// 挂账流水号
    /// </summary>
    public string TradeNo { get; set; } = null!;
    
    /// <summary>
    /// 营业日期
    /// </summary>
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 交班ID
    /// </summary>
    public long HandoverId { get; set; }

    /// <summary>
    /// 挂账客户ID
    /// </summary>
    public long CreditCustomerId { get; set; }

    /// <summary>
    /// 挂账金额
    /// </summary>
    public decimal CreditAmount { get; set; }
    
    /// <summary>
    /// 终端类型
    /// </summary>
    public TerminalType TerminalType { get; set; }
    
    /// <summary>
    /// 终端ID
    /// </summary>
    public long TerminalId { get; set; }
    
    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }
}

/// <summary>
/// Confirms a pending credit charge, linking the consumption, the credit order and the customer.
/// </summary>
public record CreditConfirmParaModel
{
    /// <summary>
    /// 消费ID
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 挂账订单ID
    /// </summary>
    public long CreditOrderId { get; set; }
    
    /// <summary>
    /// 挂账客户ID
    /// </summary>
    public long CreditCustomerId { get; set; }
}
