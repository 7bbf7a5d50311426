using System;
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Dish;

/// <summary>
/// 菜品附加属性
/// </summary>
[Flags]
public enum DishAddtionAttributeType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("全部")]
    None = 0,
    /// <summary>
    /// 特色
    /// </summary>
    [Description("特色菜")]
    Specialty = 1,
    /// <summary>
    /// 时价
    /// </summary>
    [Description("时价菜")]
    Random = 2
}
