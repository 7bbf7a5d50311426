using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印机品牌
/// </summary>
public enum PrinterBrandType
{
    /// <summary>
    /// 未知
    /// </summary>
    [Description("未知")]
    Unknown = 0,

    /// <summary>
    /// 通用
    /// </summary>
    [Description("通用")]
    Default = 1,
}
