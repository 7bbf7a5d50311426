using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印状态
/// </summary>
public enum PrintStatusEnum
{
    /// <summary>
    /// 默认
    /// </summary>
    [Description("默认")]
    DefaultPrintStatus = 0,

    /// <summary>
    /// 待打印
    /// </summary>
    [Description("待打印")]
    WaitPrint = 1,

    /// <summary>
    /// 打印中
    /// </summary>
    [Description("打印中")]
    Printing = 2,

    /// <summary>
    /// 打印成功
    /// </summary>
    [Description("打印成功")]
    PrintSuccess = 3,

    /// <summary>
    /// 打印失败
    /// </summary>
    [Description("打印失败")]
    PrintFail = 4,

    /// <summary>
    /// 已取消
    /// </summary>
    [Description("已取消")]
    PrintCancel = 5,

    /// <summary>
    /// 异常
    /// </summary>
    [Description("异常")]
    Anomaly = 6,

    /// <summary>
    /// 已打印
    /// </summary>
    [Description("已打印")]
    Printed = 7,

    /// <summary>
    /// 同 WaitPrint
    /// </summary>
    [Description("待打印")]
    Wait = WaitPrint,

    /// <summary>
    /// 同 PrintSuccess
    /// </summary>
    [Description("打印成功")]
    Success = PrintSuccess,

    /// <summary>
    /// 同 PrintFail
    /// </summary>
    [Description("打印失败")]
    Fail = PrintFail,
}
