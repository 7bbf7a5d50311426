namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 实际充值支付渠道
/// </summary>
public enum RecharePayPlatformType
{
    Alipay = 1,            //支付宝
    Wxpay = 2,             //微信支付
    LklPay = 3,             //拉卡拉支付
    /// <summary>
    /// Values jump from 3 to 12. Keep them explicit and never renumber.
    /// </summary>
    UnionPay = 12,          //银锋聚合支付
}
