namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 逻辑类型
/// </summary>
public enum LogicType
{
    /// <summary>
    /// 无
    /// </summary>
    None = -1,
    /// <summary>
    /// 否
    /// </summary>
    No = 0,
    /// <summary>
    /// 是
    /// </summary>
    Yes = 1
}
