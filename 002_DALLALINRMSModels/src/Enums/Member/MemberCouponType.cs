using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Member;
/// <summary>
/// 会员时价菜优惠类型
/// </summary>
public enum MemberCouponType
{
    /// <summary>
    /// 无优惠
    /// </summary>
    [Description("无")]
    None = 0,
    /// <summary>
    /// 折扣
    /// </summary>
    [Description("会员折扣")]
    Discount = 1,
    /// <summary>
    /// 时价
    /// </summary>
    [Description("会员价")]
    VipPrice = 2
}
