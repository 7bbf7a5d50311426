using System;

namespace DALLALIN.RMS.Models.Enums.Dish;

/// <summary>
/// 菜品搜索关键字类型
/// </summary>
[Flags]
public enum DishKeyType
{
    /// <summary>
    /// 无
    /// </summary>
    None = 0,
    /// <summary>
    /// 编码
    /// </summary>
    Serial = 1,
    /// <summary>
    /// 名称
    /// </summary>
    Name = 2,
    /// <summary>
    /// 快捷码
    /// </summary>
    Code = 4
}
