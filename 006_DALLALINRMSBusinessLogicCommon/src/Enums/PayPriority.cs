using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 快餐快捷支付按钮的支付方式类别，值同 PaymentPatternType（与 bi_payment_pattern.payment_pattern_type 比较）
/// </summary>
public enum PayPriority
{
    /// <summary>
    /// 在线支付（扫码）
    /// </summary>
    [Description("在线支付")]
    OnlinePayment = PaymentPatternType.ScanCode,

    /// <summary>
    /// 商品券（美团）
    /// </summary>
    [Description("商品券")]
    MerchandiseVoucher = PaymentPatternType.MeiTuan,

    /// <summary>
    /// 团购券（抖音）
    /// </summary>
    [Description("团购券")]
    GroupVoucher = PaymentPatternType.Douyin,

    /// <summary>
    /// 次卡（大众点评）
    /// </summary>
    [Description("次卡")]
    CardBalance = PaymentPatternType.DaZhongDianPin,

    /// <summary>
    /// 储值卡（电子小票）
    /// </summary>
    [Description("储值卡")]
    MemberBalance = PaymentPatternType.DianZiXiaoPiao,

    /// <summary>
    /// 免单
    /// </summary>
    [Description("免单")]
    FreeCheckout = PaymentPatternType.Free,

    /// <summary>
    /// 其他
    /// </summary>
    [Description("其他")]
    Other = PaymentPatternType.Other,
}
