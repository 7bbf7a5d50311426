using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 周期类型
/// </summary>
public enum MemCycleType
{
    /// <summary>
    /// 每天
    /// </summary>
    [Description("每天")]
    Day = 1,

    /// <summary>
    /// 每周
    /// </summary>
    [Description("每周")]
    Week = 2,

    /// <summary>
    /// 每月
    /// </summary>
    [Description("每月")]
    Month = 3,
}
