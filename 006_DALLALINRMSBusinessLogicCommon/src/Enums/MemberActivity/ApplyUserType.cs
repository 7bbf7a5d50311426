using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;

/// <summary>
/// 营销活动参与人群
/// </summary>
public enum ApplyUserType
{
    /// <summary>
    /// 不限制
    /// </summary>
    [Description("不限制")]
    UnLimit = 1,

    /// <summary>
    /// 非会员
    /// </summary>
    [Description("非会员")]
    UnMember = 2,

    /// <summary>
    /// 指定会员（按会员等级）
    /// </summary>
    [Description("指定会员")]
    PublicMember = 3,

    /// <summary>
    /// 所有会员
    /// </summary>
    [Description("所有会员")]
    Member = 4,
}
