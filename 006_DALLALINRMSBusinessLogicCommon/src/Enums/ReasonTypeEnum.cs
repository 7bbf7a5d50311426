using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 原因/备注类型（原因表 reason_type 的值）
/// </summary>
public enum ReasonTypeEnum
{
    /// <summary>
    /// 整单备注
    /// </summary>
    [Description("整单备注")]
    CustomOrder = 1,

    /// <summary>
    /// 单品折扣理由
    /// </summary>
    [Description("单品折扣理由")]
    FoodDiscount = 2,

    /// <summary>
    /// 整单折扣理由
    /// </summary>
    [Description("整单折扣理由")]
    WholeFoodDiscount = 3,

    /// <summary>
    /// 取消预订理由
    /// </summary>
    [Description("取消预订理由")]
    Reservation = 4,

    /// <summary>
    /// 赠菜理由
    /// </summary>
    [Description("赠菜理由")]
    Present = 5,

    /// <summary>
    /// 免单理由
    /// </summary>
    [Description("免单理由")]
    Free = 6,

    /// <summary>
    /// 退菜理由
    /// </summary>
    [Description("退菜理由")]
    Back = 7,

    /// <summary>
    /// 拒单理由
    /// </summary>
    [Description("拒单理由")]
    CancelThirdOrderFood = 8,

    /// <summary>
    /// 反结账理由
    /// </summary>
    [Description("反结账理由")]
    CheckOutReverse = 9,

    /// <summary>
    /// 取消配送理由
    /// </summary>
    [Description("取消配送理由")]
    CancelDistribution = 10,

    /// <summary>
    /// 改价理由
    /// </summary>
    [Description("改价理由")]
    改价 = 11,

    /// <summary>
    /// 退单理由
    /// </summary>
    [Description("退单理由")]
    CancelThirdPartyOrder = 12,

    /// <summary>
    /// 订单作废理由
    /// </summary>
    [Description("订单作废理由")]
    CancelOrder = 15,

    /// <summary>
    /// 桌台备注
    /// </summary>
    [Description("桌台备注")]
    CustomTable = 34,

    /// <summary>
    /// 常用单品通知
    /// </summary>
    [Description("常用单品通知")]
    CustomNoticeOrderFood = 37,

    /// <summary>
    /// 常用整单通知
    /// </summary>
    [Description("常用整单通知")]
    CustomNoticeOrder = 38,

    /// <summary>
    /// 同 FoodDiscount
    /// </summary>
    [Description("单品折扣理由")]
    ItemDiscount = FoodDiscount,

    /// <summary>
    /// 同 WholeFoodDiscount
    /// </summary>
    [Description("整单折扣理由")]
    OrderKeepMaleCut = WholeFoodDiscount,

    /// <summary>
    /// 同 Present
    /// </summary>
    [Description("赠菜理由")]
    赠送菜品原因 = Present,

    /// <summary>
    /// 同 Free
    /// </summary>
    [Description("免单理由")]
    免单原因 = Free,

    /// <summary>
    /// 同 Back
    /// </summary>
    [Description("退菜理由")]
    退菜 = Back,

    /// <summary>
    /// 同 Back
    /// </summary>
    [Description("退菜理由")]
    UnReturn = Back,

    /// <summary>
    /// 同 CancelThirdPartyOrder
    /// </summary>
    [Description("退单理由")]
    ReturnOrder = CancelThirdPartyOrder,
}
