using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

/// <summary>
/// 会员优惠券（抽象基类，具体类型见各券种子类）
/// <para>JSON 中以 VType 标明实际类型，由 <see cref="BaseCouponVModelJsonConverter"/> 读写。</para>
/// </summary>
public abstract class BaseCouponVModel
{
    /// <summary>
    /// 实际的优惠券类型名（子类名）
    /// </summary>
    public string VType => GetType().Name;

    /// <summary>
    /// 记录Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 优惠券Id
    /// </summary>
    public long CouponId { get; set; }

    /// <summary>
    /// 优惠券模板发放记录Id
    /// </summary>
    public long TemplateRecordId { get; set; }

    /// <summary>
    /// 分组Id（同组的券合并显示）
    /// </summary>
    public long GroupId { get; set; }

    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 优惠券类型
    /// </summary>
    public CouponType CouponType { get; set; }

    /// <summary>
    /// 有效期截止时间
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// 总次数（次票券大于1）
    /// </summary>
    public int TotalNum { get; set; }

    /// <summary>
    /// 已使用次数
    /// </summary>
    public int UseNum { get; set; }

    /// <summary>
    /// 剩余可用次数
    /// </summary>
    public int UnusedNum => TotalNum - UseNum;

    /// <summary>
    /// 券名称
    /// </summary>
    public string CouponName { get; set; }

    /// <summary>
    /// 券码
    /// </summary>
    public string CouponNo { get; set; }
}
