namespace DALLALIN.RMS.Models.Enums.Member;

/// <summary>
/// 礼品卡状态类型
/// </summary>
public enum SaleStatusType
{
    /// <summary>
    /// Values 1 to 3 are explicit. The default 0 names no status.
    /// </summary>
    UnSold = 1,
    Sold =2,
    UnMade =3,
}
