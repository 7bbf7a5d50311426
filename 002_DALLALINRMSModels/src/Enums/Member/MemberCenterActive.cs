namespace DALLALIN.RMS.Models.Enums.Member;

/// <summary>
/// 会员中心tab接口
/// </summary>
public enum MemberCenterActive
{
    /// <summary>
    /// Tabs are numbered 1 to 5 in declaration order.
    /// </summary>
    MemberCenter = 1,

    PhysicalCard,

    Recharge,

    EquitiesCard,

    CouponPackage,
    /// <summary>
    /// 同 MemberCenter
    /// </summary>
    Member = MemberCenter,
    /// <summary>
    /// 同 EquitiesCard
    /// </summary>
    MemberEquitiesCardBuyList = EquitiesCard,
    /// <summary>
    /// 同 CouponPackage
    /// </summary>
    MemberCouponPackageBuyList = CouponPackage,
}
