using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 是否（是为 1，否为 0）
/// </summary>
public enum YesOrNoStatus
{
    /// <summary>
    /// 否
    /// </summary>
    [Description("否")]
    否 = 0,

    /// <summary>
    /// 是
    /// </summary>
    [Description("是")]
    是 = 1,
}
