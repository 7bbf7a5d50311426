using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印机状态
/// </summary>
public enum PrinterStatus
{
    /// <summary>
    /// 未检测
    /// </summary>
    [Description("未检测")]
    None = 0,

    /// <summary>
    /// 正常
    /// </summary>
    [Description("正常")]
    Normal = 1,

    /// <summary>
    /// 异常
    /// </summary>
    [Description("异常")]
    Faild = 2,

    /// <summary>
    /// 超时
    /// </summary>
    [Description("超时")]
    TimedOut = 3,

    /// <summary>
    /// 未知
    /// </summary>
    [Description("未知")]
    Unknown = 4,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("正常")]
    Success = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("正常")]
    Enable = Normal,

    /// <summary>
    /// 同 Normal（空闲）
    /// </summary>
    [Description("正常")]
    Idle = Normal,
}
