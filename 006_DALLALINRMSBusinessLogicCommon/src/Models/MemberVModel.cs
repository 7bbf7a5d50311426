namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 会员（按手机号查找会员，用于实体卡绑定会员）
/// </summary>
public class MemberVModel
{
    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 会员姓名
    /// </summary>
    public string MemberName { get; set; }

    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile { get; set; }
}
