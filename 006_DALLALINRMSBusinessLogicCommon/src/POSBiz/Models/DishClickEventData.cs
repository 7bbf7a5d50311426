using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 点击菜品事件数据
/// </summary>
public class DishClickEventData
{
    /// <summary>
    /// 点击的菜品
    /// </summary>
    public DishPriceModel Dish { get; set; }

    /// <summary>
    /// 点菜数量
    /// </summary>
    public decimal Num { get; set; }

    /// <summary>
    /// 点击来源：点菜或赠菜（默认点菜）
    /// </summary>
    public DishClickSourceType SourceType { get; set; } = DishClickSourceType.Dish;
}
