using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 小票类型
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
    PreCheckout = 1,

    /// <summary>
    /// 结账单
    /// </summary>
    [Description("结账单")]
    Checkout = 2,

    /// <summary>
    /// 部分结账单
    /// </summary>
    [Description("部分结账单")]
    PartPay = 3,

    /// <summary>
    /// 结账底单
    /// </summary>
    [Description("结账底单")]
    DomeBill = 4,

    /// <summary>
    /// 退菜单
    /// </summary>
    [Description("退菜单")]
    DishBack1 = 5,

    /// <summary>
    /// 预订单
    /// </summary>
    [Description("预订单")]
    BookGoods1 = 6,

    /// <summary>
    /// 预订单(二联)
    /// </summary>
    [Description("预订单(二联)")]
    BookGoods2 = 7,

    /// <summary>
    /// 发票
    /// </summary>
    [Description("发票")]
    Invoice = 8,

    /// <summary>
    /// 厨打单
    /// </summary>
    [Description("厨打单")]
    KitchenPrint = 9,

    /// <summary>
    /// 宴会单
    /// </summary>
    [Description("宴会单")]
    Party = 10,

    /// <summary>
    /// 菜品单
    /// </summary>
    [Description("菜品单")]
    GoodTick = 11,

    /// <summary>
    /// 凭证单
    /// </summary>
    [Description("凭证单")]
    VoucherTick = 12,

    /// <summary>
    /// 改单
    /// </summary>
    [Description("改单")]
    ModifyOrder = 13,

    /// <summary>
    /// 拒单
    /// </summary>
    [Description("拒单")]
    RejectOrder = 14,

    /// <summary>
    /// 考勤单
    /// </summary>
    [Description("考勤单")]
    AttendancePrint = 15,

    /// <summary>
    /// 消费单
    /// </summary>
    [Description("消费单")]
    Consume = 16,

    /// <summary>
    /// 存入备用金
    /// </summary>
    [Description("存入备用金")]
    CashIn = 17,

    /// <summary>
    /// 取出备用金
    /// </summary>
    [Description("取出备用金")]
    CashOut = 18,

    /// <summary>
    /// 交班单
    /// </summary>
    [Description("交班单")]
    ShiftChange = 19,

    /// <summary>
    /// 日结单
    /// </summary>
    [Description("日结单")]
    DailyChange = 20,

    /// <summary>
    /// 登出日报
    /// </summary>
    [Description("登出日报")]
    LogoutDailyReport = 21,

    /// <summary>
    /// 充值单
    /// </summary>
    [Description("充值单")]
    Recharge = 22,

    /// <summary>
    /// 打印中心
    /// </summary>
    [Description("打印中心")]
    PrintCenter = 23,

    /// <summary>
    /// 结算中心
    /// </summary>
    [Description("结算中心")]
    PrintSettleMentCenter = 24,

    /// <summary>
    /// 会员充值小票
    /// </summary>
    [Description("会员充值小票")]
    PrintMemberRechargeTick = 25,

    /// <summary>
    /// 外卖中心
    /// </summary>
    [Description("外卖中心")]
    TakeoutCenter = 26,

    /// <summary>
    /// 日结对账单
    /// </summary>
    [Description("日结对账单")]
    DailyBalanceReport = 27,

    /// <summary>
    /// 周报
    /// </summary>
    [Description("周报")]
    MondayTicketPrint = 28,

    /// <summary>
    /// 点菜统计单
    /// </summary>
    [Description("点菜统计单")]
    DishOrderCalculationPrint = 29,

    /// <summary>
    /// 外卖商户月结单
    /// </summary>
    [Description("外卖商户月结单")]
    TakeoutMerchantMonthlyCheckout = 30,

    /// <summary>
    /// 外卖商户月付单
    /// </summary>
    [Description("外卖商户月付单")]
    TakeoutMerchantMonthPay = 31,

    /// <summary>
    /// 外卖商户周结单
    /// </summary>
    [Description("外卖商户周结单")]
    TakeoutMerchantWeekcheckout = 32,

    /// <summary>
    /// 外卖商户周付单
    /// </summary>
    [Description("外卖商户周付单")]
    TakeoutMerchantWeekPay = 33,

    /// <summary>
    /// 日结汇总单
    /// </summary>
    [Description("日结汇总单")]
    DailyAllInRal = 34,

    /// <summary>
    /// 厨房中心单
    /// </summary>
    [Description("厨房中心单")]
    KotCenterPrint = 35,

    /// <summary>
    /// 代金券单
    /// </summary>
    [Description("代金券单")]
    VoucherBill = 36,

    /// <summary>
    /// 会员卡注销单
    /// </summary>
    [Description("会员卡注销单")]
    VipCardCancel = 37,

    /// <summary>
    /// 会员退卡单
    /// </summary>
    [Description("会员退卡单")]
    VipRefundCard = 38,

    /// <summary>
    /// 会员券调整单
    /// </summary>
    [Description("会员券调整单")]
    VipModifyVoucher = 39,

    /// <summary>
    /// 会员退券单
    /// </summary>
    [Description("会员退券单")]
    VipRefundVoucher = 40,

    /// <summary>
    /// 会员积分调整单
    /// </summary>
    [Description("会员积分调整单")]
    VipModifyIntegral = 41,

    /// <summary>
    /// 会员开卡小票
    /// </summary>
    [Description("会员开卡小票")]
    VipOpenCardPaTick = 42,

    /// <summary>
    /// 会员销卡小票
    /// </summary>
    [Description("会员销卡小票")]
    VipCancelCardTick = 43,

    /// <summary>
    /// 会员退卡小票
    /// </summary>
    [Description("会员退卡小票")]
    VipReFundCardTick = 44,

    /// <summary>
    /// 预订单
    /// </summary>
    [Description("预订单")]
    BookingPrintBill = 45,

    /// <summary>
    /// 挂账还款单
    /// </summary>
    [Description("挂账还款单")]
    CreditRepayment = 46,

    /// <summary>
    /// 押金单
    /// </summary>
    [Description("押金单")]
    Deposit = 47,

    /// <summary>
    /// 订金收款单
    /// </summary>
    [Description("订金收款单")]
    DepositOrderReceipt = 48,

    /// <summary>
    /// 订金收据
    /// </summary>
    [Description("订金收据")]
    DepositReceiptsRetail = 49,

    /// <summary>
    /// 订金退款收据
    /// </summary>
    [Description("订金退款收据")]
    DepositRetailRefundReceipt = 50,

    /// <summary>
    /// 押金小票
    /// </summary>
    [Description("押金小票")]
    DepositTicket = 51,

    /// <summary>
    /// 订金退款单
    /// </summary>
    [Description("订金退款单")]
    Deposit_Order_Refund = 52,

    /// <summary>
    /// 沽清单
    /// </summary>
    [Description("沽清单")]
    DishSaleoutTicket = 53,

    /// <summary>
    /// 快餐单
    /// </summary>
    [Description("快餐单")]
    FastEat = 54,

    /// <summary>
    /// 品类单
    /// </summary>
    [Description("品类单")]
    KindTicket = 55,

    /// <summary>
    /// 临时品类单
    /// </summary>
    [Description("临时品类单")]
    TempKindTicket = 56,

    /// <summary>
    /// 码单
    /// </summary>
    [Description("码单")]
    MaDanPrintTicket = 57,

    /// <summary>
    /// 临时码单
    /// </summary>
    [Description("临时码单")]
    TempMaDanPrintTicket = 58,

    /// <summary>
    /// 打包单
    /// </summary>
    [Description("打包单")]
    PackingFeedPrintTicket = 59,

    /// <summary>
    /// 微餐厅单
    /// </summary>
    [Description("微餐厅单")]
    WCTPrintTime = 60,

    /// <summary>
    /// 套餐一单厨打
    /// </summary>
    [Description("套餐一单厨打")]
    KitchenPrintTicketPackageInOneTicket = 61,

    /// <summary>
    /// 夹单厨打
    /// </summary>
    [Description("夹单厨打")]
    KitchenticketClipOrder = 62,

    /// <summary>
    /// 制作单
    /// </summary>
    [Description("制作单")]
    KitchenticketMake = 63,

    /// <summary>
    /// 标签
    /// </summary>
    [Description("标签")]
    Label = 64,

    /// <summary>
    /// 预点菜单
    /// </summary>
    [Description("预点菜单")]
    PreOrderMenu = 65,

    /// <summary>
    /// 预点菜单(手持)
    /// </summary>
    [Description("预点菜单(手持)")]
    PreorderMenu = 66,

    /// <summary>
    /// 存酒单
    /// </summary>
    [Description("存酒单")]
    WineSave = 67,

    /// <summary>
    /// 加送厨打小票
    /// </summary>
    [Description("加送厨打小票")]
    加送厨打小票 = 68,

    /// <summary>
    /// 回锅厨打小票
    /// </summary>
    [Description("回锅厨打小票")]
    回锅厨打小票 = 69,

    /// <summary>
    /// 打印一卡平台消费记录
    /// </summary>
    [Description("打印一卡平台消费记录")]
    打印一卡平台消费记录 = 70,

    /// <summary>
    /// 押金退款单
    /// </summary>
    [Description("押金退款单")]
    押金退款单 = 71,

    /// <summary>
    /// 挂账客还款小票
    /// </summary>
    [Description("挂账客还款小票")]
    挂账客还款小票 = 72,

    /// <summary>
    /// 效期贴标签小票
    /// </summary>
    [Description("效期贴标签小票")]
    果蜂效期贴标签小票 = 73,

    /// <summary>
    /// 标签批量打印
    /// </summary>
    [Description("标签批量打印")]
    标签批量打印 = 74,

    /// <summary>
    /// 洗浆厂凭证
    /// </summary>
    [Description("洗浆厂凭证")]
    洗浆厂凭证 = 75,

    /// <summary>
    /// 厨打小票
    /// </summary>
    [Description("厨打小票")]
    萝莉斯厨打小票 = 76,

    /// <summary>
    /// 订金单
    /// </summary>
    [Description("订金单")]
    订金单 = 77,

    /// <summary>
    /// 订金打印
    /// </summary>
    [Description("订金打印")]
    订金打印 = 78,

    /// <summary>
    /// 预订单列表
    /// </summary>
    [Description("预订单列表")]
    预订单列表 = 79,
}
