using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 服务费计时状态（按时间计费的服务费）
/// </summary>
public enum ServiceFeeTimeStatus
{
    /// <summary>
    /// 未开始
    /// </summary>
    [Description("未开始")]
    Normal = 0,

    /// <summary>
    /// 进行中
    /// </summary>
    [Description("进行中")]
    Started = 1,

    /// <summary>
    /// 已暂停
    /// </summary>
    [Description("已暂停")]
    Stoped = 2,

    /// <summary>
    /// 临时计算
    /// </summary>
    [Description("临时计算")]
    TempCalculated = 3,

    /// <summary>
    /// 同 Started
    /// </summary>
    [Description("进行中")]
    Start = Started,

    /// <summary>
    /// 同 Started
    /// </summary>
    [Description("进行中")]
    进行中 = Started,

    /// <summary>
    /// 同 Stoped
    /// </summary>
    [Description("已暂停")]
    Stop = Stoped,

    /// <summary>
    /// 同 Stoped
    /// </summary>
    [Description("已暂停")]
    暂停按时间计费 = Stoped,
}
