using DALLALIN.RMS.Models.Enums.Invoice;

namespace DALLALIN.RMS.Models.ViewModels.Invoice;

/// <summary>
/// 发票红冲请求
/// </summary>
public class InvoiceFlushRedRequestVModel
{
    /// <summary>
    /// 开票订单类型
    /// </summary>
    public InvoiceOrderType OrderType { get; set; }

    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 开票类型(0=蓝票，1=红票)
    /// </summary>
    public InvoiceType InvoiceType { get; set; }

    /// <summary>
    /// 发票记录id列表
    /// </summary>
    public List<long> InvoiceRecordIds { get; set; }
}
