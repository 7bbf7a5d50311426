using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 是否（Y 为 1，N 为 0）
/// </summary>
public enum YNType
{
    /// <summary>
    /// 否
    /// </summary>
    [Description("否")]
    N = 0,

    /// <summary>
    /// 是
    /// </summary>
    [Description("是")]
    Y = 1,
}
