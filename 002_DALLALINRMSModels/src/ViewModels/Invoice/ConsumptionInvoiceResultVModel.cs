namespace DALLALIN.RMS.Models.ViewModels.Invoice;

/// <summary>
/// 消费单的开票记录（消费单 invoice_result 列的 json 列表项）
/// </summary>
public class ConsumptionInvoiceResultVModel
{
    /// <summary>
    /// 开票记录Id
    /// </summary>
    public long InvoiceRecordId { get; set; }

    /// <summary>
    /// 发票类型
    /// </summary>
    public int InvoiceType { get; set; }

    /// <summary>
    /// 开票状态
    /// </summary>
    public int InvoiceStatus { get; set; }

    /// <summary>
    /// 开票金额
    /// </summary>
    public decimal InvoiceAmount { get; set; }

    /// <summary>
    /// 扫码开票二维码
    /// </summary>
    public string QrCode { get; set; }

    /// <summary>
    /// 开票时间
    /// </summary>
    public DateTime InvoiceTime { get; set; }
}
