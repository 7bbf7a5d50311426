using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单异常类型
/// </summary>
public enum OrderExceptionType
{
    /// <summary>
    /// 跳过结账
    /// </summary>
    [Description("跳过结账")]
    SkipSettlement = 1,

    /// <summary>
    /// 整单退款
    /// </summary>
    [Description("整单退款")]
    FullRefund = 2,

    /// <summary>
    /// 部分退款
    /// </summary>
    [Description("部分退款")]
    PartRefund = 3,

    /// <summary>
    /// 折扣
    /// </summary>
    [Description("折扣")]
    Discount = 4,

    /// <summary>
    /// 功能组件
    /// </summary>
    [Description("功能组件")]
    FunctionalComponent = 5,

    /// <summary>
    /// 优惠销售
    /// </summary>
    [Description("优惠销售")]
    PreferentialSales = 6,

    /// <summary>
    /// 菜品赠送
    /// </summary>
    [Description("菜品赠送")]
    菜品赠送 = 7,

    /// <summary>
    /// 菜品废弃
    /// </summary>
    [Description("菜品废弃")]
    菜品废弃 = 8,

    /// <summary>
    /// 改价
    /// </summary>
    [Description("改价")]
    改价 = 9,

    /// <summary>
    /// 时价菜品调整
    /// </summary>
    [Description("时价菜品调整")]
    时价菜品调整 = 10,

    /// <summary>
    /// 同 Discount
    /// </summary>
    [Description("折扣")]
    折扣 = Discount,
}
