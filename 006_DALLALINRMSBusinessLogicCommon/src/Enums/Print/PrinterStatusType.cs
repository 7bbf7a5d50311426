using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印机连接状态（bi_printer.printer_status，值同 PrinterStatus）
/// </summary>
public enum PrinterStatusType
{
    /// <summary>
    /// 未检测
    /// </summary>
    [Description("未检测")]
    None = PrinterStatus.None,

    /// <summary>
    /// 已连接
    /// </summary>
    [Description("已连接")]
    Connected = PrinterStatus.Normal,

    /// <summary>
    /// 连接失败
    /// </summary>
    [Description("连接失败")]
    Disconnected = PrinterStatus.Faild,
}
