using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// 消费撤销挂账款参数
/// </summary>
public class CreditReverseParaModel
{
    /// <summary>
    /// 消费ID
    /// </summary>
    public long ConsumptionId { get; set; }
    
    /// <summary>
    /// 挂账客户ID
    /// </summary>
    public long CreditCustomerId { get; set; }
    
    /// <summary>
    /// 挂账流水号
    /// </summary>
    public string TradeNo { get; set; } = null!;

    /// <summary>
    /// 支付流水号
    /// </summary>
    public string CreditTradeNo { get; set; } = null!;
    
    /// <summary>
    /// 本次撤销的金额
    /// </summary>
    public decimal ReverseAmount { get; set; }
    
    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 交班ID
    /// </summary>
    public long HandoverId { get; set; }
}

/// <summary>
/// 使用客户挂账消费撤销返回参数
/// </summary>
public class CustomerCreditReverseResponseModel
{
    /// <summary>
    /// 挂账订单ID
    /// </summary>
    public long CreditOrderId { get; set; }
}
