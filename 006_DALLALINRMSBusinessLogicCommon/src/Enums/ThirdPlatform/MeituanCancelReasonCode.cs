/*
 * Lists the delivery platform's cancel-reason codes, each with a Chinese description for display.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 美团外卖取消订单原因代码（平台约定的代码；2000 及以上为商家拒单/取消时可选的原因，未传时按 2007 其他原因）
/// </summary>
public enum MeituanCancelReasonCode
{
    /// <summary>
    /// The numeric value is the code itself. Renaming a member changes nothing outside this type,
    /// but changing a number changes the code that is used. The codes run without gaps from 2001 to
    /// 2016.
    /// </summary>
    [Description("商家超时接单")]
    MerchantAcceptTimeout = 2001,

    [Description("非顾客原因修改订单")]
    NonCustomerModifyOrder = 2002,

    [Description("非顾客原因取消订单")]
    NonCustomerCancelOrder = 2003,

    [Description("配送延迟")]
    DeliveryDelay = 2004,

    [Description("售后投诉")]
    AfterSaleComplaint = 2005,

    [Description("用户要求取消")]
    CustomerRequestCancel = 2006,

    [Description("其他原因")]
    Other = 2007,

    [Description("店铺太忙")]
    ShopTooBusy = 2008,

    [Description("商品已售完")]
    SoldOut = 2009,

    [Description("地址无法配送")]
    AddressUndeliverable = 2010,

    [Description("店铺已打烊")]
    ShopClosed = 2011,

    [Description("联系不上用户")]
    CustomerUnreachable = 2012,

    [Description("重复订单")]
    DuplicateOrder = 2013,

    [Description("配送员取餐慢")]
    RiderPickupSlow = 2014,

    [Description("配送员送餐慢")]
    RiderDeliverySlow = 2015,

    [Description("配送员丢餐、少餐、餐洒")]
    RiderLostMeal = 2016,
}
