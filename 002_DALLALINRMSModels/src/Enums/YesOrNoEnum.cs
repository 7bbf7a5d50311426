namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 是/否（存为 int 的标志列：0 否，1 是）
/// </summary>
public enum YesOrNoEnum
{
    /// <summary>否</summary>
    No = 0,

    /// <summary>是</summary>
    Yes = 1,
}
