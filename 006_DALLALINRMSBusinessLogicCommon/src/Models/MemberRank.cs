namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 会员等级（会员系统）
/// </summary>
public class MemberRank
{
    /// <summary>
    /// 会员等级Id
    /// </summary>
    public long MbrRankId { get; set; }

    /// <summary>
    /// 会员等级名称
    /// </summary>
    public string MbrRankName { get; set; }
}
