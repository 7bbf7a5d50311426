namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 会员当前等级（会员系统）
/// </summary>
public class MemberLevel
{
    /// <summary>
    /// 会员Id（会员系统）
    /// </summary>
    public long MbrId { get; set; }

    /// <summary>
    /// 会员当前等级，未定级时为 null
    /// </summary>
    public MemberRank MbrRank { get; set; }
}
