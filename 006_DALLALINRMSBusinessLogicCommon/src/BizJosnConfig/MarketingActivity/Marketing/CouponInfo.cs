using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;

/// <summary>
/// 储值档位赠送的优惠券
/// </summary>
public class CouponInfo
{
    /// <summary>
    /// 档位Id
    /// </summary>
    public long TapPositionId { get; set; }

    /// <summary>
    /// 优惠券模板Id
    /// </summary>
    public long CouponTemplateId { get; set; }

    /// <summary>
    /// 优惠券模板名称
    /// </summary>
    public string CouponTemplateName { get; set; }

    /// <summary>
    /// 优惠券类型
    /// </summary>
    public CouponType CouponType { get; set; }

    /// <summary>
    /// 赠送张数
    /// </summary>
    public int GiveCount { get; set; }
}
