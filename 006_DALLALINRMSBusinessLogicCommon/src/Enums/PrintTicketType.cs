using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 小票类型：100-199 收银单据，200-299 报表单据，300-399 会员单据，400-499 后厨单据（400 总单、401 分单），500-599 标签单据；
/// 打印方案按这些区段列出可选的小票，小票样式的类型（ticket_style_type）与小票类型同值
/// </summary>
public enum PrintTicketType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 预结单
    /// </summary>
    [Description("预结单")]
    PreCheckout = 101,

    /// <summary>
    /// 结账单
    /// </summary>
    [Description("结账单")]
    Checkout = 102,

    /// <summary>
    /// 部分结账单
    /// </summary>
    [Description("部分结账单")]
    PartPay = 103,

    /// <summary>
    /// 结账底单
    /// </summary>
    [Description("结账底单")]
    DomeBill = 104,

    /// <summary>
    /// 退菜单
    /// </summary>
    [Description("退菜单")]
    DishBack1 = 402,

    /// <summary>
    /// 预订单
    /// </summary>
    [Description("预订单")]
    BookGoods1 = 105,

    /// <summary>
    /// 预订单(二联)
    /// </summary>
    [Description("预订单(二联)")]
    BookGoods2 = 106,

    /// <summary>
    /// 发票
    /// </summary>
    [Description("发票")]
    Invoice = 107,

    /// <summary>
    /// 厨打单
    /// </summary>
    [Description("厨打单")]
    KitchenPrint = 404,

    /// <summary>
    /// 宴会单
    /// </summary>
    [Description("宴会单")]
    Party = 108,

    /// <summary>
    /// 菜品单
    /// </summary>
    [Description("菜品单")]
    GoodTick = 100,

    /// <summary>
    /// 凭证单
    /// </summary>
    [Description("凭证单")]
    VoucherTick = 109,

    /// <summary>
    /// 改单
    /// </summary>
    [Description("改单")]
    ModifyOrder = 110,

    /// <summary>
    /// 拒单
    /// </summary>
    [Description("拒单")]
    RejectOrder = 111,

    /// <summary>
    /// 考勤单
    /// </summary>
    [Description("考勤单")]
    AttendancePrint = 200,

    /// <summary>
    /// 消费单
    /// </summary>
    [Description("消费单")]
    Consume = 112,

    /// <summary>
    /// 存入备用金
    /// </summary>
    [Description("存入备用金")]
    CashIn = 113,

    /// <summary>
    /// 取出备用金
    /// </summary>
    [Description("取出备用金")]
    CashOut = 114,

    /// <summary>
    /// 交班单
    /// </summary>
    [Description("交班单")]
    ShiftChange = 201,

    /// <summary>
    /// 日结单
    /// </summary>
    [Description("日结单")]
    DailyChange = 202,

    /// <summary>
    /// 登出日报
    /// </summary>
    [Description("登出日报")]
    LogoutDailyReport = 203,

    /// <summary>
    /// 充值单
    /// </summary>
    [Description("充值单")]
    Recharge = 300,

    /// <summary>
    /// 打印中心
    /// </summary>
    [Description("打印中心")]
    PrintCenter = 115,

    /// <summary>
    /// 结算中心
    /// </summary>
    [Description("结算中心")]
    PrintSettleMentCenter = 116,

    /// <summary>
    /// 会员充值小票
    /// </summary>
    [Description("会员充值小票")]
    PrintMemberRechargeTick = 301,

    /// <summary>
    /// 外卖中心
    /// </summary>
    [Description("外卖中心")]
    TakeoutCenter = 117,

    /// <summary>
    /// 日结对账单
    /// </summary>
    [Description("日结对账单")]
    DailyBalanceReport = 204,

    /// <summary>
    /// 周报
    /// </summary>
    [Description("周报")]
    MondayTicketPrint = 205,

    /// <summary>
    /// 点菜统计单
    /// </summary>
    [Description("点菜统计单")]
    DishOrderCalculationPrint = 206,

    /// <summary>
    /// 外卖商户月结单
    /// </summary>
    [Description("外卖商户月结单")]
    TakeoutMerchantMonthlyCheckout = 207,

    /// <summary>
    /// 外卖商户月付单
    /// </summary>
    [Description("外卖商户月付单")]
    TakeoutMerchantMonthPay = 208,

    /// <summary>
    /// 外卖商户周结单
    /// </summary>
    [Description("外卖商户周结单")]
    TakeoutMerchantWeekcheckout = 209,

    /// <summary>
    /// 外卖商户周付单
    /// </summary>
    [Description("外卖商户周付单")]
    TakeoutMerchantWeekPay = 210,

    /// <summary>
    /// 日结汇总单
    /// </summary>
    [Description("日结汇总单")]
    DailyAllInRal = 211,

    /// <summary>
    /// 厨房中心单
    /// </summary>
    [Description("厨房中心单")]
    KotCenterPrint = 403,

    /// <summary>
    /// 代金券单
    /// </summary>
    [Description("代金券单")]
    VoucherBill = 302,

    /// <summary>
    /// 会员卡注销单
    /// </summary>
    [Description("会员卡注销单")]
    VipCardCancel = 303,

    /// <summary>
    /// 会员退卡单
    /// </summary>
    [Description("会员退卡单")]
    VipRefundCard = 304,

    /// <summary>
    /// 会员券调整单
    /// </summary>
    [Description("会员券调整单")]
    VipModifyVoucher = 305,

    /// <summary>
    /// 会员退券单
    /// </summary>
    [Description("会员退券单")]
    VipRefundVoucher = 306,

    /// <summary>
    /// 会员积分调整单
    /// </summary>
    [Description("会员积分调整单")]
    VipModifyIntegral = 307,

    /// <summary>
    /// 会员开卡小票
    /// </summary>
    [Description("会员开卡小票")]
    VipOpenCardPaTick = 308,

    /// <summary>
    /// 会员销卡小票
    /// </summary>
    [Description("会员销卡小票")]
    VipCancelCardTick = 309,

    /// <summary>
    /// 会员退卡小票
    /// </summary>
    [Description("会员退卡小票")]
    VipReFundCardTick = 310,

    /// <summary>
    /// 预订单
    /// </summary>
    [Description("预订单")]
    BookingPrintBill = 118,

    /// <summary>
    /// 挂账还款单
    /// </summary>
    [Description("挂账还款单")]
    CreditRepayment = 119,

    /// <summary>
    /// 押金单
    /// </summary>
    [Description("押金单")]
    Deposit = 120,

    /// <summary>
    /// 订金收款单
    /// </summary>
    [Description("订金收款单")]
    DepositOrderReceipt = 121,

    /// <summary>
    /// 订金收据
    /// </summary>
    [Description("订金收据")]
    DepositReceiptsRetail = 122,

    /// <summary>
    /// 订金退款收据
    /// </summary>
    [Description("订金退款收据")]
    DepositRetailRefundReceipt = 123,

    /// <summary>
    /// 押金小票
    /// </summary>
    [Description("押金小票")]
    DepositTicket = 124,

    /// <summary>
    /// 订金退款单
    /// </summary>
    [Description("订金退款单")]
    Deposit_Order_Refund = 125,

    /// <summary>
    /// 沽清单
    /// </summary>
    [Description("沽清单")]
    DishSaleoutTicket = 212,

    /// <summary>
    /// 快餐单
    /// </summary>
    [Description("快餐单")]
    FastEat = 126,

    /// <summary>
    /// 品类单
    /// </summary>
    [Description("品类单")]
    KindTicket = 127,

    /// <summary>
    /// 临时品类单
    /// </summary>
    [Description("临时品类单")]
    TempKindTicket = 128,

    /// <summary>
    /// 码单
    /// </summary>
    [Description("码单")]
    MaDanPrintTicket = 129,

    /// <summary>
    /// 临时码单
    /// </summary>
    [Description("临时码单")]
    TempMaDanPrintTicket = 130,

    /// <summary>
    /// 打包单
    /// </summary>
    [Description("打包单")]
    PackingFeedPrintTicket = 131,

    /// <summary>
    /// 微餐厅单
    /// </summary>
    [Description("微餐厅单")]
    WCTPrintTime = 132,

    /// <summary>
    /// 套餐一单厨打
    /// </summary>
    [Description("套餐一单厨打")]
    KitchenPrintTicketPackageInOneTicket = 407,

    /// <summary>
    /// 夹单厨打
    /// </summary>
    [Description("夹单厨打")]
    KitchenticketClipOrder = 401,

    /// <summary>
    /// 制作单
    /// </summary>
    [Description("制作单")]
    KitchenticketMake = 400,

    /// <summary>
    /// 标签
    /// </summary>
    [Description("标签")]
    Label = 503,

    /// <summary>
    /// 预点菜单
    /// </summary>
    [Description("预点菜单")]
    PreOrderMenu = 133,

    /// <summary>
    /// 预点菜单(手持)
    /// </summary>
    [Description("预点菜单(手持)")]
    PreorderMenu = 134,

    /// <summary>
    /// 存酒单
    /// </summary>
    [Description("存酒单")]
    WineSave = 135,

    /// <summary>
    /// 加送厨打小票
    /// </summary>
    [Description("加送厨打小票")]
    加送厨打小票 = 405,

    /// <summary>
    /// 回锅厨打小票
    /// </summary>
    [Description("回锅厨打小票")]
    回锅厨打小票 = 406,

    /// <summary>
    /// 打印一卡平台消费记录
    /// </summary>
    [Description("打印一卡平台消费记录")]
    打印一卡平台消费记录 = 136,

    /// <summary>
    /// 押金退款单
    /// </summary>
    [Description("押金退款单")]
    押金退款单 = 137,

    /// <summary>
    /// 挂账客还款小票
    /// </summary>
    [Description("挂账客还款小票")]
    挂账客还款小票 = 138,

    /// <summary>
    /// 效期贴标签小票
    /// </summary>
    [Description("效期贴标签小票")]
    果蜂效期贴标签小票 = 500,

    /// <summary>
    /// 标签批量打印
    /// </summary>
    [Description("标签批量打印")]
    标签批量打印 = 501,

    /// <summary>
    /// 洗浆厂凭证
    /// </summary>
    [Description("洗浆厂凭证")]
    洗浆厂凭证 = 139,

    /// <summary>
    /// 厨打小票
    /// </summary>
    [Description("厨打小票")]
    萝莉斯厨打小票 = 408,

    /// <summary>
    /// 订金单
    /// </summary>
    [Description("订金单")]
    订金单 = 140,

    /// <summary>
    /// 订金打印
    /// </summary>
    [Description("订金打印")]
    订金打印 = 141,

    /// <summary>
    /// 预订单列表
    /// </summary>
    [Description("预订单列表")]
    预订单列表 = 213,
}
