using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 优惠券模板菜品关联的数据类型（mem_coupon_template_dish_map.data_type）
/// </summary>
public enum DishDataType
{
    /// <summary>
    /// 适用菜品
    /// </summary>
    [Description("适用菜品")]
    SingleDish = 1,

    /// <summary>
    /// 适用菜品分类
    /// </summary>
    [Description("适用菜品分类")]
    SingleDishType = 2,

    /// <summary>
    /// 排除菜品
    /// </summary>
    [Description("排除菜品")]
    ExcludeDish = 3,

    /// <summary>
    /// 排除菜品分类
    /// </summary>
    [Description("排除菜品分类")]
    ExcludeDishType = 4,
}
