namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 启用状态（实体 is_enable 列：1 启用）。
/// </summary>
public enum EnableStatus
{
    /// <summary>启用</summary>
    Enable = 1,
}
