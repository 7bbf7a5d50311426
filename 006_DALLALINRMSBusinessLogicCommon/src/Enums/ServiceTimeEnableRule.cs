using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 计时服务费的开始计时规则
/// </summary>
public enum ServiceTimeEnableRule
{
    /// <summary>
    /// 开台即计时
    /// </summary>
    [Description("开台即计时")]
    Now = 1,

    /// <summary>
    /// 开台一段时间（TimeDelay 秒）后计时
    /// </summary>
    [Description("延时计时")]
    Delay = 2,

    /// <summary>
    /// 手动开始计时
    /// </summary>
    [Description("手动计时")]
    Manual = 3,
}
