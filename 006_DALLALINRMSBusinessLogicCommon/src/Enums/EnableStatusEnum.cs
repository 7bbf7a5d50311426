using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 启用状态（is_enable：1 启用，2 停用）
/// </summary>
public enum EnableStatusEnum
{
    /// <summary>
    /// 启用
    /// </summary>
    [Description("启用")]
    启用 = 1,

    /// <summary>
    /// 停用
    /// </summary>
    [Description("停用")]
    停用 = 2,
}
