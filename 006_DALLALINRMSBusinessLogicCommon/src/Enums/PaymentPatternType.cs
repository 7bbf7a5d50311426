using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 支付方式类型（bi_payment_pattern.payment_pattern_type，支付记录 payment_pattern_type 取同一值）
/// <para>
/// 取值来源：现金 10（交班统计、现金闪付设置）；充值只收 10/40/60/999（现金、刷卡、扫码、其他），
/// 退单时 999、现金、银行卡直接退；团购券扫码识别 100 美团（数字券码）、101 抖音（douyin 链接）、
/// 102 大众点评（"p:" 券码）、103 电子小票（"ELE|" 券码）；200 不参与快捷支付与排序。
/// 储值卡 2、礼券 3、优惠券 4、折扣 5、礼品卡 6、积分 7、第三方支付 8 取自支付记录字段注释
/// （注释中的"1现金"与代码中的 10 不符，现金按代码取 10）。
/// 没有任何取值依据的类型从 1000 起顺序编号。
/// </para>
/// 各处代码对同一类型用了不同名称，别名与主名取同一值。
/// </summary>
public enum PaymentPatternType
{
    /// <summary>
    /// 无（未定义）
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 储值卡（会员储值支付）
    /// </summary>
    [Description("储值卡")]
    MemberStoreValue = 2,

    /// <summary>
    /// 礼券
    /// </summary>
    [Description("礼券")]
    Voucher = 3,

    /// <summary>
    /// 优惠券
    /// </summary>
    [Description("优惠券")]
    Coupons = 4,

    /// <summary>
    /// 折扣（折扣券/抵扣券支付）
    /// </summary>
    [Description("折扣券")]
    DeductionCouponPay = 5,

    /// <summary>
    /// 礼品卡
    /// </summary>
    [Description("礼品卡")]
    GiftCardPay = 6,

    /// <summary>
    /// 积分
    /// </summary>
    [Description("积分")]
    MemberScore = 7,

    /// <summary>
    /// 第三方支付（团购券）
    /// </summary>
    [Description("团购券")]
    GroupCouponPay = 8,

    /// <summary>
    /// 现金
    /// </summary>
    [Description("现金")]
    Cash = 10,

    /// <summary>
    /// 银行卡（刷卡）
    /// </summary>
    [Description("银行卡")]
    BankCard = 40,

    /// <summary>
    /// 扫码支付（联网支付）
    /// </summary>
    [Description("扫码支付")]
    ScanCode = 60,

    /// <summary>
    /// 美团团购券
    /// </summary>
    [Description("美团")]
    MeiTuan = 100,

    /// <summary>
    /// 抖音团购券
    /// </summary>
    [Description("抖音")]
    Douyin = 101,

    /// <summary>
    /// 大众点评团购券
    /// </summary>
    [Description("大众点评")]
    DaZhongDianPin = 102,

    /// <summary>
    /// 电子小票（口碑/饿了么券）
    /// </summary>
    [Description("电子小票")]
    DianZiXiaoPiao = 103,

    /// <summary>
    /// 设备支付（不参与快捷支付、支付方式排序与结账列表）
    /// </summary>
    [Description("设备支付")]
    ByDevice = 200,

    /// <summary>
    /// 其他（自定义支付）
    /// </summary>
    [Description("其他")]
    Other = 999,

    #region 无取值依据，从 1000 起顺序编号

    /// <summary>
    /// 信用支付（挂账）
    /// </summary>
    [Description("挂账")]
    CreditPay = 1000,

    /// <summary>
    /// 会员预存（订金支付）
    /// </summary>
    [Description("会员预存")]
    DepositPay = 1001,

    /// <summary>
    /// 支付宝
    /// </summary>
    [Description("支付宝")]
    Alipay = 1002,

    /// <summary>
    /// 银联
    /// </summary>
    [Description("银联")]
    UnionPay = 1003,

    /// <summary>
    /// 代金券（团购）
    /// </summary>
    [Description("代金券")]
    DeductionFreeCouponPay = 1004,

    /// <summary>
    /// 优惠券（团购菜品券）
    /// </summary>
    [Description("菜品券")]
    PluDealCouponPay = 1005,

    /// <summary>
    /// 卡券核销（虚拟券）
    /// </summary>
    [Description("卡券核销")]
    VirtualCouponPay = 1006,

    /// <summary>
    /// 自有平台团购券
    /// </summary>
    [Description("自有平台券")]
    CouponSelf = 1007,

    /// <summary>
    /// 兑换券
    /// </summary>
    [Description("兑换券")]
    Exchange = 1008,

    /// <summary>
    /// 商家券
    /// </summary>
    [Description("商家券")]
    MerchantCoupons = 1009,

    /// <summary>
    /// 旅游团餐合作方
    /// </summary>
    [Description("旅游团餐")]
    TravelDealsPartner = 1010,

    /// <summary>
    /// 非现金合作方
    /// </summary>
    [Description("非现金合作方")]
    NoCashPartner = 1011,

    /// <summary>
    /// 一卡通平台（开票时排除其菜品金额）
    /// </summary>
    [Description("一卡通")]
    YiCarte = 1012,

    /// <summary>
    /// 权益卡
    /// </summary>
    [Description("权益卡")]
    EquityCard = 1013,

    /// <summary>
    /// 签单（记账）
    /// </summary>
    [Description("签单")]
    Qzm = 1014,

    /// <summary>
    /// WIFI 支付
    /// </summary>
    [Description("WIFI支付")]
    Wifi = 1015,

    /// <summary>
    /// 储值挂账（不在结账列表中显示）
    /// </summary>
    [Description("储值挂账")]
    StoredCredit = 1016,

    /// <summary>
    /// 免费
    /// </summary>
    [Description("免费")]
    Free = 1017,

    /// <summary>
    /// 汇付扫码（终端上已完成收款）
    /// </summary>
    [Description("汇付扫码")]
    JhfScanCodePay = 1018,

    /// <summary>
    /// 零钞
    /// </summary>
    [Description("零钞")]
    零钞 = 1019,

    /// <summary>
    /// 找零
    /// </summary>
    [Description("找零")]
    找零 = 1020,

    /// <summary>
    /// 发票打印
    /// </summary>
    [Description("发票打印")]
    发票打印 = 1021,

    /// <summary>
    /// 抹零优惠
    /// </summary>
    [Description("抹零优惠")]
    抹零优惠 = 1022,

    /// <summary>
    /// 会员储值（结账界面不开通：会员卡余额由储值卡 2 支付，打开会员卡支付窗口）
    /// </summary>
    [Description("会员储值")]
    Stored = 1023,

    #endregion

    #region 别名（与主名同值）

    /// <summary>现金</summary>
    CASH = Cash,
    /// <summary>现金</summary>
    CashPay = Cash,
    /// <summary>现金</summary>
    Money = Cash,
    /// <summary>现金（收银收款）</summary>
    CashRegisterReceive = Cash,
    /// <summary>现金</summary>
    YuanJin_Pay = Cash,
    /// <summary>现金</summary>
    现金 = Cash,
    /// <summary>现金</summary>
    现金支付 = Cash,

    /// <summary>银行卡</summary>
    BankCart = BankCard,
    /// <summary>银行卡</summary>
    BankPay = BankCard,
    /// <summary>银行卡（POS 刷卡）</summary>
    POS = BankCard,
    /// <summary>银行卡（信用卡）</summary>
    CreditCard = BankCard,
    /// <summary>银行卡（刷卡收款）</summary>
    Credit = BankCard,
    /// <summary>银行卡（外部终端收款，系统内无需支付）</summary>
    NoPay = BankCard,
    /// <summary>银行卡（拉卡拉终端）</summary>
    Lakala = BankCard,
    /// <summary>银行卡（收码宝终端）</summary>
    Jhf_ShouMaBao = BankCard,
    /// <summary>银行卡</summary>
    银行卡支付 = BankCard,
    /// <summary>银行卡</summary>
    刷卡支付 = BankCard,

    /// <summary>扫码支付</summary>
    SaoMa = ScanCode,
    /// <summary>扫码支付</summary>
    QRcode = ScanCode,
    /// <summary>扫码支付</summary>
    JhfScan = ScanCode,
    /// <summary>扫码支付</summary>
    OnlinePay = ScanCode,
    /// <summary>扫码支付</summary>
    OnlinePaymentCount = ScanCode,
    /// <summary>扫码支付</summary>
    MobilePayment = ScanCode,
    /// <summary>扫码支付</summary>
    Pay = ScanCode,
    /// <summary>扫码支付</summary>
    ValnetecPay = ScanCode,
    /// <summary>扫码支付</summary>
    Virtual_Doudian = ScanCode,
    /// <summary>扫码支付（微信等联网支付）</summary>
    Wechat = ScanCode,
    /// <summary>扫码支付（微信等联网支付）</summary>
    WeChatPay = ScanCode,
    /// <summary>扫码支付</summary>
    扫码 = ScanCode,
    /// <summary>扫码支付</summary>
    扫码支付 = ScanCode,
    /// <summary>扫码支付</summary>
    二维码支付 = ScanCode,
    /// <summary>扫码支付（微信）</summary>
    微信 = ScanCode,

    /// <summary>其他</summary>
    OtherPay = Other,
    /// <summary>其他</summary>
    General = Other,
    /// <summary>自定义支付</summary>
    Custom = Other,
    /// <summary>自定义支付</summary>
    CustomPay = Other,
    /// <summary>自定义支付</summary>
    自定义支付 = Other,

    /// <summary>储值卡</summary>
    MemberBalance = MemberStoreValue,
    /// <summary>储值卡</summary>
    MembershipBalance = MemberStoreValue,
    /// <summary>储值卡</summary>
    储值支付 = MemberStoreValue,
    /// <summary>储值卡</summary>
    会员卡支付 = MemberStoreValue,

    /// <summary>积分</summary>
    Score = MemberScore,
    /// <summary>积分抵现</summary>
    PointCash = MemberScore,
    /// <summary>积分</summary>
    Pay_Point = MemberScore,
    /// <summary>积分</summary>
    积分支付 = MemberScore,

    /// <summary>礼品卡</summary>
    礼品卡 = GiftCardPay,

    /// <summary>会员预存</summary>
    会员预存 = DepositPay,

    /// <summary>折扣券</summary>
    折扣券支付 = DeductionCouponPay,

    /// <summary>优惠券</summary>
    MemberCoupon = Coupons,
    /// <summary>优惠券</summary>
    优惠券 = Coupons,

    /// <summary>挂账</summary>
    信用支付 = CreditPay,
    /// <summary>挂账</summary>
    OnCredit = CreditPay,
    /// <summary>挂账</summary>
    OnAccount = CreditPay,
    /// <summary>挂账</summary>
    OpenAccount = CreditPay,
    /// <summary>挂账</summary>
    PassCredit = CreditPay,
    /// <summary>挂账（签账单）</summary>
    Bill = CreditPay,
    /// <summary>挂账</summary>
    Reckoning = CreditPay,

    /// <summary>未定义</summary>
    Undefined = None,

    /// <summary>支付宝</summary>
    AliPay = Alipay,
    /// <summary>支付宝</summary>
    支付宝 = Alipay,

    /// <summary>团购券</summary>
    Coupon = GroupCouponPay,
    /// <summary>团购券</summary>
    BuyTuan = GroupCouponPay,
    /// <summary>团购券</summary>
    团购券 = GroupCouponPay,
    /// <summary>代金券（团购）</summary>
    代金券_团购券 = DeductionFreeCouponPay,
    /// <summary>优惠券（团购菜品券）</summary>
    优惠券_团购券 = PluDealCouponPay,
    /// <summary>卡券核销（团购）</summary>
    卡券核销_团购券 = VirtualCouponPay,

    /// <summary>美团</summary>
    MeituanGroupon = MeiTuan,
    /// <summary>美团</summary>
    MeituanCoupon = MeiTuan,
    /// <summary>美团</summary>
    CouponMeituan = MeiTuan,
    /// <summary>抖音</summary>
    DouyinGroupon = Douyin,
    /// <summary>抖音</summary>
    DouyinCoupon = Douyin,
    /// <summary>抖音</summary>
    CouponDouyin = Douyin,
    /// <summary>大众点评</summary>
    DianpingGroupon = DaZhongDianPin,
    /// <summary>口碑（电子小票）</summary>
    KoubeiGroupon = DianZiXiaoPiao,
    /// <summary>口碑（电子小票）</summary>
    KoubeiCoupon = DianZiXiaoPiao,

    /// <summary>一卡通平台</summary>
    HdPay = YiCarte,

    #endregion
}
