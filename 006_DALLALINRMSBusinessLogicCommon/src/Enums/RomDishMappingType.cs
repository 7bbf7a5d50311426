using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 出品方案关联菜品方式（出品方案 dish_mapping_type：0 全部菜品 1 菜品 2 菜品分类 3 做法）
/// </summary>
public enum RomDishMappingType
{
    /// <summary>
    /// 全部菜品
    /// </summary>
    [Description("全部菜品")]
    ALL = 0,

    /// <summary>
    /// 菜品
    /// </summary>
    [Description("菜品")]
    Dish = 1,

    /// <summary>
    /// 菜品分类
    /// </summary>
    [Description("菜品分类")]
    DishType = 2,

    /// <summary>
    /// 做法
    /// </summary>
    [Description("做法")]
    DishRequest = 3,
}
