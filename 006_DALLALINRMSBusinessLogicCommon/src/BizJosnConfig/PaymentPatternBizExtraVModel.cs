namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;

/// <summary>
/// 支付方式业务扩展配置
/// </summary>
public class PaymentPatternBizExtraVModel
{
    /// <summary>
    /// 团购券是否绑定菜品
    /// </summary>
    public bool GroupCouponIsBind { get; set; }
}
