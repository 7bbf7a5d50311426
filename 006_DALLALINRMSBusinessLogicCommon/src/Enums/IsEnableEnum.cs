using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 是否启用（is_enable：0 停用 1 启用）
/// </summary>
public enum IsEnableEnum
{
    /// <summary>
    /// 停用
    /// </summary>
    [Description("停用")]
    Disable = 0,
}
