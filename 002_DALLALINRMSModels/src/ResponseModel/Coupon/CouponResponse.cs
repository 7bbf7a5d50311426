using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

/// <summary>
/// Member coupons together with the per-template usage rules, linked by TemplateRecordId.
/// </summary>
public class CouponResponse
{
    /// <summary>
    /// 券列表
    /// </summary>
    public List<CouponResponseDetail> Coupons { get; set; }

    /// <summary>
    /// 券规则列表
    /// </summary>
    public List<TemplateRuleDetail> CouponRules { get; set; }
}

public class CouponResponseDetail
{
    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 券码
    /// </summary>
    public string CouponNo { get; set; }

    /// <summary>
    /// 优惠券模版Id
    /// </summary>
    public long CouponId { get; set; }

    /// <summary>
    /// 优惠券模版名称
    /// </summary>
    public string CouponName { get; set; }

    /// <summary>
    /// 总张数
    /// </summary>
    public int TotalNum { get; set; }

    /// <summary>
    /// 已使用数量
    /// </summary>
    public int UsedNum { get; set; }

    /// <summary>
    /// 未使用数量
    /// </summary>
    public int UnusedNum { get; set; }

    /// <summary>
    /// 优惠券类型
    /// </summary>
    public CouponType CouponType { get; set; }

    /// <summary>
    /// 优惠券模板记录Id
    /// </summary>
    public long TemplateRecordId { get; set; }

    /// <summary>
    /// 到期时间
    /// </summary>
    public DateTime EndTime { get; set; }
}

public class TemplateRuleDetail
{
    /// <summary>
    /// 每日最大使用数
    /// </summary>
    public int DayUseCount { get; set; }

    /// <summary>
    /// 券模版名称
    /// </summary>
    public string TemplateName { get; set; }

    /// <summary>
    /// 优惠券模版记录Id
    /// </summary>
    public long TemplateRecordId { get; set; }
}
