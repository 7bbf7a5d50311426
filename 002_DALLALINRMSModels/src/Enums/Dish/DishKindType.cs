using System;

namespace DALLALIN.RMS.Models.Enums.Dish;

/// <summary>
/// 菜品类型
/// </summary>
[Flags]
public enum DishKindType
{
    /// <summary>
    /// 全部
    /// </summary>
    All=0,
    /// <summary>
    /// 单品
    /// </summary>
    Normal = 1,
    /// <summary>
    /// 套餐
    /// </summary>
    Package = 2,
    /// <summary>
    /// 多规格
    /// </summary>
    Multi = 4
}
