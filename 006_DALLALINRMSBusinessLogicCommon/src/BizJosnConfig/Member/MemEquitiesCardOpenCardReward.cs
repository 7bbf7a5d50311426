using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 权益卡开卡礼
/// </summary>
public class MemEquitiesCardOpenCardReward
{
    /// <summary>
    /// 是否赠送积分
    /// </summary>
    public bool IsGiveScore { get; set; }

    /// <summary>
    /// 赠送积分
    /// </summary>
    public decimal GiveScore { get; set; }

    /// <summary>
    /// 是否赠送优惠券
    /// </summary>
    public bool IsGiveCoupon { get; set; }

    /// <summary>
    /// 赠送的优惠券
    /// </summary>
    public List<GiveCouponConfig> GiveCoupons { get; set; } = new List<GiveCouponConfig>();

    /// <summary>
    /// 优惠券发放方式
    /// </summary>
    public CouponGiveType GiveType { get; set; }

    /// <summary>
    /// 发放周期
    /// </summary>
    public MemCycleType Cycle { get; set; }

    /// <summary>
    /// 每周发放的星期
    /// </summary>
    public List<int> WeekDays { get; set; }

    /// <summary>
    /// 每月发放的日期
    /// </summary>
    public List<int> MonthDays { get; set; }

    /// <summary>
    /// 发放时间
    /// </summary>
    public string GiveTime { get; set; }
}
