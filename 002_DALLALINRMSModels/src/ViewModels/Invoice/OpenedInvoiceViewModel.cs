namespace DALLALIN.RMS.Models.ViewModels.Invoice;

/// <summary>
/// 已开票的发票
/// </summary>
[Serializable]
public class OpenedInvoiceViewModel
{
    /// <summary>
    /// 微邮通用户ID
    /// </summary>
    public uint VpiaotongId { get; set; }

    /// <summary>
    /// 消费ID
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 发票类型 
    /// </summary>
    public string InvoiceType { get; set; }

    /// <summary>
    /// 发票代码
    /// </summary>
    public string InvoiceCode { get; set; }

    /// <summary>
    /// 发票号
    /// </summary>
    public string InvoiceNo { get; set; }

    /// <summary>
    /// 发票金额
    /// </summary>
    public decimal InvoiceAmount { get; set; }

    ///<summary>
    /// 发票抬头
    /// </summary>
    public string InvoiceTitle { get; set; }

    /// <summary>
    /// 开票日期
    /// </summary>
    public DateTime InvoiceDate { get; set; }

    /// <summary>
    /// 发票状态
    /// </summary>
    public int InvoiceStatus { get; set; }

    /// <summary>
    /// 发票状态描述
    /// </summary>
    public string InvoiceStatusDesc { get; set; }
}
