using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Invoice;

/// <summary>
/// 开票状态
/// </summary>
public enum InvoiceStatus
{
    [Description("全部")]
    All = -1,
    /// <summary>
    /// 未开票
    /// </summary>
    [Description("未开票")]
    None = 0,
    /// <summary>
    /// 等待开票
    /// </summary>
    [Description("等待开票")]
    Waiting = 1,
    /// <summary>
    /// 已开票
    /// </summary>
    [Description("已开票")]
    Opened = 2,
    /// <summary>
    /// 已作废
    /// </summary>
    [Description("已作废")]
    Cancel = 3,
    /// <summary>
    /// 开票中
    /// </summary>
    [Description("开票中")]
    Opening = 4,
    /// <summary>
    /// 开票失败
    /// </summary>
    [Description("开票失败")]
    Failed = 5,
    /// <summary>
    /// 同 None
    /// </summary>
    [Description("未开票")]
    NotInvoiced = None,
    /// <summary>
    /// 同 Opened
    /// </summary>
    [Description("已开票")]
    Invoiced = Opened,
    /// <summary>
    /// 同 Cancel
    /// </summary>
    [Description("已作废")]
    FlushedRed = Cancel,
}
