using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印纸规格
/// </summary>
public enum PrinterPaperType
{
    /// <summary>
    /// 80mm
    /// </summary>
    [Description("80mm")]
    Paper80 = 1,

    /// <summary>
    /// 76mm
    /// </summary>
    [Description("76mm")]
    Paper76 = 2,
}
