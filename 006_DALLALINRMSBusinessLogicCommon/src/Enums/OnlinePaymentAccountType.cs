using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 在线支付账户类型（支付子方式）
/// </summary>
public enum OnlinePaymentAccountType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 微信
    /// </summary>
    [Description("微信")]
    WeChat = 1,

    /// <summary>
    /// 支付宝
    /// </summary>
    [Description("支付宝")]
    Alipay = 2,

    /// <summary>
    /// 团购
    /// </summary>
    [Description("团购")]
    BuyTuan = 3,

    /// <summary>
    /// 微信付款码
    /// </summary>
    [Description("微信付款码")]
    BarCodeWeChatPay = 4,

    /// <summary>
    /// 支付宝付款码
    /// </summary>
    [Description("支付宝付款码")]
    BarCodeAliPay = 5,

    /// <summary>
    /// 云闪付付款码
    /// </summary>
    [Description("云闪付付款码")]
    BarCodeYunPay = 6,

    /// <summary>
    /// 会员码
    /// </summary>
    [Description("会员码")]
    BackMemberCard = 7,

    /// <summary>
    /// 快餐
    /// </summary>
    [Description("快餐")]
    FastOrder = 8,

    /// <summary>
    /// 聚合支付
    /// </summary>
    [Description("聚合支付")]
    SumParty = 9,

    /// <summary>
    /// 会员卡储值付款
    /// </summary>
    [Description("会员卡储值付款")]
    VIPCARDPatternBalancePay = 10,

    /// <summary>
    /// 营业挂账
    /// </summary>
    [Description("营业挂账")]
    BUSINESSCREDITPayPatternBalancePay = 11,

    /// <summary>
    /// 营业订金
    /// </summary>
    [Description("营业订金")]
    BUSINESSDEPOSITPayPatternBalancePay = 12,

    /// <summary>
    /// 礼品卡付款
    /// </summary>
    [Description("礼品卡付款")]
    BUSINESSGIFTCARDPayPatternPayType = 13,

    /// <summary>
    /// 其他
    /// </summary>
    [Description("其他")]
    Other = 99,

    /// <summary>
    /// 未知
    /// </summary>
    [Description("未知")]
    Unknown = -1,

    /// <summary>
    /// 同 None
    /// </summary>
    [Description("无")]
    none = None,

    /// <summary>
    /// 同 WeChat
    /// </summary>
    [Description("微信")]
    WXPay = WeChat,

    /// <summary>
    /// 同 WeChat
    /// </summary>
    [Description("微信")]
    WechatPayment = WeChat,

    /// <summary>
    /// 同 VIPCARDPatternBalancePay
    /// </summary>
    [Description("会员卡储值付款")]
    储值支付 = VIPCARDPatternBalancePay,

    /// <summary>
    /// 同 BUSINESSCREDITPayPatternBalancePay
    /// </summary>
    [Description("营业挂账")]
    挂账消费 = BUSINESSCREDITPayPatternBalancePay,

    /// <summary>
    /// 同 BUSINESSDEPOSITPayPatternBalancePay
    /// </summary>
    [Description("营业订金")]
    订金支付 = BUSINESSDEPOSITPayPatternBalancePay,

    /// <summary>
    /// 同 BUSINESSGIFTCARDPayPatternPayType
    /// </summary>
    [Description("礼品卡付款")]
    礼品卡支付 = BUSINESSGIFTCARDPayPatternPayType,
}
