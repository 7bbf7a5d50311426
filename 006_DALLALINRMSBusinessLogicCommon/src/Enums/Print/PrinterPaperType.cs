using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印纸规格：小票纸 100~199，标签纸 200~299
/// </summary>
public enum PrinterPaperType
{
    /// <summary>
    /// 80mm
    /// </summary>
    [Description("80mm")]
    Paper80 = 100,

    /// <summary>
    /// 76mm
    /// </summary>
    [Description("76mm")]
    Paper76 = 101,

    /// <summary>
    /// 40×30mm 标签
    /// </summary>
    [Description("40×30mm")]
    Label40X30 = 200,
}
