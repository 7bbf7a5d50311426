using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Invoice;

/// <summary>
/// Paper is 1 and electronic is 2. The default 0 names no invoice type.
/// </summary>
public enum InvoiceType
{
    /// <summary>
    /// 纸质
    /// </summary>
    [Description("纸质发票")]
    PaperInvoice = 1,
    /// <summary>
    /// 电子
    /// </summary>
    [Description("电子发票")]
    ElectronicInvoice = 2,
    /// <summary>
    /// 同 PaperInvoice
    /// </summary>
    [Description("纸质发票")]
    Invoice = PaperInvoice,
    /// <summary>
    /// 同 ElectronicInvoice
    /// </summary>
    [Description("电子发票")]
    Electron = ElectronicInvoice,
}
