using DALLALIN.RMS.Enums.Coupon;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 赠送优惠券配置（一种券及赠送张数）
/// </summary>
public class GiveCouponConfig
{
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

    /// <summary>
    /// 赠送张数的文本绑定：非数字文本记为0
    /// </summary>
    [JsonIgnore]
    public string GiveCountStr
    {
        get => GiveCount.ToString();
        set => GiveCount = int.TryParse(value, out var count) ? count : 0;
    }

    /// <summary>
    /// 赠送张数（同 GiveCount）
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int Count => GiveCount;
}
