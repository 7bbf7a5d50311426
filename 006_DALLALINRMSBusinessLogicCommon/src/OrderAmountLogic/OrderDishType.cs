using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 点菜类型（预点菜方式、菜品条目类型）
/// </summary>
public enum OrderDishType
{
    /// <summary>
    /// 单点
    /// </summary>
    [Description("单点")]
    PreOrder = 1,

    /// <summary>
    /// 套餐模板
    /// </summary>
    [Description("套餐模板")]
    套餐模板菜 = 2,

    /// <summary>
    /// 套餐菜
    /// </summary>
    [Description("套餐菜")]
    套餐菜 = 3,
}
