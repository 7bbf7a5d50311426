using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印机类型
/// </summary>
public enum PrinterType
{
    /// <summary>
    /// 小票打印机
    /// </summary>
    [Description("小票打印机")]
    Ticket = 1,

    /// <summary>
    /// 标签打印机
    /// </summary>
    [Description("标签打印机")]
    Label = 3,

    /// <summary>
    /// 同 Label（编辑打印机时取标签纸、反向打印与偏移；标签打印各处按 3 取打印机）
    /// </summary>
    [Description("标签打印机")]
    LableA4Printer = Label,

    /// <summary>
    /// 针式打印机
    /// </summary>
    [Description("针式打印机")]
    NeedlePrinter = 4,

    /// <summary>
    /// 工单打印机
    /// </summary>
    [Description("工单打印机")]
    Gongdan = 5,

    /// <summary>
    /// 网络打印机
    /// </summary>
    [Description("网络打印机")]
    Lan = 6,

    /// <summary>
    /// 同 Ticket
    /// </summary>
    [Description("小票打印机")]
    Receipt = Ticket,

    /// <summary>
    /// 同 Ticket
    /// </summary>
    [Description("小票打印机")]
    ThermalPrinter = Ticket,

    /// <summary>
    /// 同 Label
    /// </summary>
    [Description("标签打印机")]
    Tag = Label,

    /// <summary>
    /// 同 Label
    /// </summary>
    [Description("标签打印机")]
    TagPrinter = Label,

    /// <summary>
    /// 同 Label
    /// </summary>
    [Description("标签打印机")]
    LabelPrinter = Label,
}
