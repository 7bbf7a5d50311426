using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单来源
/// </summary>
public enum OrderSourceType
{
    /// <summary>
    /// 未知/远程（默认）
    /// </summary>
    [Description("未知")]
    Remote = 0,

    /// <summary>
    /// 收银台
    /// </summary>
    [Description("POS")]
    POS = 1,

    /// <summary>
    /// 收银台
    /// </summary>
    [Description("收银台")]
    CashierPos = 2,

    /// <summary>
    /// 移动POS
    /// </summary>
    [Description("移动POS")]
    MobilePos = 3,

    /// <summary>
    /// 扫码点餐
    /// </summary>
    [Description("扫码点餐")]
    ScanOrder = 4,

    /// <summary>
    /// 小程序扫码点餐
    /// </summary>
    [Description("小程序扫码点餐")]
    ScanOrderMiniProgram = 5,

    /// <summary>
    /// H5扫码点餐
    /// </summary>
    [Description("H5扫码点餐")]
    ScanOrderH5 = 6,

    /// <summary>
    /// 微信扫码点餐
    /// </summary>
    [Description("微信扫码点餐")]
    WechatScanMenu = 7,

    /// <summary>
    /// 支付宝扫码点餐
    /// </summary>
    [Description("支付宝扫码点餐")]
    AliPayScanMenu = 8,

    /// <summary>
    /// 云闪付扫码点餐
    /// </summary>
    [Description("云闪付扫码点餐")]
    UnionPayScanMenu = 9,

    /// <summary>
    /// 电子菜谱
    /// </summary>
    [Description("电子菜谱")]
    ElectronicMenu = 10,

    /// <summary>
    /// 自助点餐机
    /// </summary>
    [Description("自助点餐机")]
    SelfServicePos = 11,

    /// <summary>
    /// 预订
    /// </summary>
    [Description("预订")]
    Reservation = 12,

    /// <summary>
    /// 自助预订
    /// </summary>
    [Description("自助预订")]
    SelfReservation = 13,

    /// <summary>
    /// 门店预约
    /// </summary>
    [Description("门店预约")]
    Reserved = 14,

    /// <summary>
    /// 小程序预约
    /// </summary>
    [Description("小程序预约")]
    SmallProgram_Reserved = 15,

    /// <summary>
    /// 小程序预订
    /// </summary>
    [Description("小程序预订")]
    Mini_Reserved = 16,

    /// <summary>
    /// 小程序收银
    /// </summary>
    [Description("小程序收银")]
    Mini_Cashier = 17,

    /// <summary>
    /// 小程序自提
    /// </summary>
    [Description("小程序自提")]
    Mini_Self_Pickup = 18,

    /// <summary>
    /// 小程序桌边点餐
    /// </summary>
    [Description("小程序桌边点餐")]
    Mini_MealOnTable = 19,

    /// <summary>
    /// 小程序外卖
    /// </summary>
    [Description("小程序外卖")]
    Mini_Delivery = 20,

    /// <summary>
    /// POS点菜
    /// </summary>
    [Description("POS点菜")]
    POS_OrderDish = 21,

    /// <summary>
    /// PC点菜
    /// </summary>
    [Description("PC点菜")]
    PC_OrderDish = 22,

    /// <summary>
    /// 排队
    /// </summary>
    [Description("排队")]
    Queuing = 23,

    /// <summary>
    /// 美团
    /// </summary>
    [Description("美团")]
    Meituan = 24,

    /// <summary>
    /// 饿了么
    /// </summary>
    [Description("饿了么")]
    Ele = 25,

    /// <summary>
    /// 京东
    /// </summary>
    [Description("京东")]
    JingDong = 26,

    /// <summary>
    /// 淘宝闪购
    /// </summary>
    [Description("淘宝闪购")]
    TaobaoFlash = 27,

    /// <summary>
    /// 抖音
    /// </summary>
    [Description("抖音")]
    Douyin = 28,

    /// <summary>
    /// 抖音团购
    /// </summary>
    [Description("抖音团购")]
    DouyinGroupBuy = 29,

    /// <summary>
    /// 美团团购
    /// </summary>
    [Description("美团团购")]
    MeituanGroupPurchase = 30,

    /// <summary>
    /// 团餐配送
    /// </summary>
    [Description("团餐配送")]
    Group_Delivery = 31,

    /// <summary>
    /// 自配送
    /// </summary>
    [Description("自配送")]
    SelfDelivery = 32,

    /// <summary>
    /// 其他自配送
    /// </summary>
    [Description("其他自配送")]
    SelfDeliveryOther = 33,

    /// <summary>
    /// 开台
    /// </summary>
    [Description("开台")]
    开台 = 34,

    /// <summary>
    /// MPOS开台
    /// </summary>
    [Description("MPOS开台")]
    MPOS开台 = 35,
}
