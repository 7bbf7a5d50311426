using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 菜品列表点击的来源
/// </summary>
public enum DishClickSourceType
{
    /// <summary>
    /// 点菜
    /// </summary>
    [Description("点菜")]
    Dish = 0,

    /// <summary>
    /// 赠菜
    /// </summary>
    [Description("赠菜")]
    GiftDish = 1,
}
