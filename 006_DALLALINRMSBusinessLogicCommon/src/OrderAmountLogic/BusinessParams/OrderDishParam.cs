using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 下单参数（购物车菜品下单：桌台加菜、快餐下单）
/// </summary>
public class OrderDishParam : OrderOperateParamVModel
{
    /// <summary>
    /// 下单前是否检查沽清
    /// </summary>
    public bool CheckSaleout { get; set; }

    /// <summary>
    /// 是否允许跨桌点菜（菜品可下到联台的其他订单）
    /// </summary>
    public bool IsCrossDish { get; set; }

    /// <summary>
    /// 是否打印厨打单
    /// </summary>
    public bool PrintKitBill { get; set; }

    /// <summary>
    /// 是否打印客看单（留台单）
    /// </summary>
    public bool PrintTableBill { get; set; }

    /// <summary>
    /// 是否点菜下单（区别于其他来源的下单）
    /// </summary>
    public bool IsOrderDish { get; set; }

    /// <summary>
    /// 只下单这些菜品组（菜品组标识）；为空时下单整个购物车
    /// </summary>
    public List<string> GroupUniKeys { get; set; }
}
