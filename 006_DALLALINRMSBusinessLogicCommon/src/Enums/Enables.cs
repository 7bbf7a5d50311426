using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 是否启用（is_enable：1 启用）
/// </summary>
public enum Enables
{
    /// <summary>
    /// 启用
    /// </summary>
    [Description("启用")]
    Yes = 1,
}
