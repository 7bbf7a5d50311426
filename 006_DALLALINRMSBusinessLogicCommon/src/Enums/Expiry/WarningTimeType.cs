using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;

/// <summary>
/// 预警时间方式
/// </summary>
public enum WarningTimeType
{
    /// <summary>
    /// 分钟
    /// </summary>
    [Description("分钟")]
    Minute = 1,

    /// <summary>
    /// 小时
    /// </summary>
    [Description("小时")]
    Hour = 2,

    /// <summary>
    /// 天
    /// </summary>
    [Description("天")]
    Day = 3,
}
