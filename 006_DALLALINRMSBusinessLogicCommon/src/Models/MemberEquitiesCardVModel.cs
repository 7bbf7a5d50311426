namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 会员持有的权益卡
/// </summary>
public class MemberEquitiesCardVModel
{
    /// <summary>
    /// 会员权益卡Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 权益卡Id（活动的 EquitiesCardId 与之对应）
    /// </summary>
    public long EquitiesCardId { get; set; }

    /// <summary>
    /// 权益卡名称
    /// </summary>
    public string EquitiesName { get; set; }

    /// <summary>
    /// 生效日期
    /// </summary>
    public DateTime BeginDate { get; set; }

    /// <summary>
    /// 到期日期
    /// </summary>
    public DateTime EndDate { get; set; }

    /// <summary>
    /// 是否已过期
    /// </summary>
    public bool IsExpire { get; set; }

    /// <summary>
    /// 是否已生效
    /// </summary>
    public bool IsEffect { get; set; }
}
