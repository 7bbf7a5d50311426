using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单类型
/// <para>1-堂食 2-外卖 3-自提 4-预约送达。</para>
/// </summary>
public enum OrderType
{
    /// <summary>
    /// 未知
    /// </summary>
    [Description("未知")]
    Unknow = 0,

    /// <summary>
    /// 堂食
    /// </summary>
    [Description("堂食")]
    堂食 = 1,

    /// <summary>
    /// 外卖
    /// </summary>
    [Description("外卖")]
    Delivery = 2,

    /// <summary>
    /// 自提
    /// </summary>
    [Description("自提")]
    Pickup = 3,

    /// <summary>
    /// 预约送达
    /// </summary>
    [Description("预约送达")]
    Asend = 4,

    /// <summary>
    /// 外带
    /// </summary>
    [Description("外带")]
    TakeAway = 7,

    /// <summary>
    /// 团餐
    /// </summary>
    [Description("团餐")]
    BulkTabling = 8,

    /// <summary>
    /// ERP订单
    /// </summary>
    [Description("ERP订单")]
    InERP = 9,

    /// <summary>
    /// 会议餐
    /// </summary>
    [Description("会议餐")]
    Meet = 10,

    /// <summary>
    /// 草稿
    /// </summary>
    [Description("草稿")]
    Draft = 11,

    /// <summary>
    /// 待处理
    /// </summary>
    [Description("待处理")]
    Padding = 12,

    /// <summary>
    /// 已结账
    /// </summary>
    [Description("已结账")]
    Settle = 13,

    /// <summary>
    /// 预付
    /// </summary>
    [Description("预付")]
    Prepaid = 14,

    /// <summary>
    /// 出售单
    /// </summary>
    [Description("出售单")]
    出售单 = 15,

    /// <summary>
    /// 员工餐
    /// </summary>
    [Description("员工餐")]
    员工餐 = 16,

    /// <summary>
    /// 宾客
    /// </summary>
    [Description("宾客")]
    宾客 = 17,

    /// <summary>
    /// 小程序
    /// </summary>
    [Description("小程序")]
    小程序 = 18,

    /// <summary>
    /// 店内外卖
    /// </summary>
    [Description("店内外卖")]
    店内外卖 = 19,

    /// <summary>
    /// 店内点餐
    /// </summary>
    [Description("店内点餐")]
    店内点餐 = 20,

    /// <summary>
    /// 扫码点单
    /// </summary>
    [Description("扫码点单")]
    扫码点单 = 21,

    /// <summary>
    /// 营销订单
    /// </summary>
    [Description("营销订单")]
    营销订单 = 22,

    /// <summary>
    /// 设备下单
    /// </summary>
    [Description("设备下单")]
    设备下单 = 23,

    /// <summary>
    /// 预点菜
    /// </summary>
    [Description("预点菜")]
    预点菜 = 24,

    /// <summary>
    /// 快餐订单
    /// </summary>
    [Description("快餐订单")]
    SnackOrder = 25,

    /// <summary>
    /// 同 堂食
    /// </summary>
    [Description("堂食")]
    Dining = 堂食,

    /// <summary>
    /// 同 堂食
    /// </summary>
    [Description("堂食")]
    DineIn = 堂食,

    /// <summary>
    /// 同 堂食
    /// </summary>
    [Description("堂食")]
    普通订单 = 堂食,

    /// <summary>
    /// 同 Delivery
    /// </summary>
    [Description("外卖")]
    Takeout = Delivery,

    /// <summary>
    /// 同 Pickup
    /// </summary>
    [Description("自提")]
    Packup = Pickup,

    /// <summary>
    /// 同 TakeAway
    /// </summary>
    [Description("外带")]
    TAKE_OUT = TakeAway,
}
