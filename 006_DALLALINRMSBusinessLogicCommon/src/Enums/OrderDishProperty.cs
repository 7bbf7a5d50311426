using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的菜品属性（菜品 dish_property，与菜品属性同值：1 单品 21 套餐 24 宴席套餐）
/// </summary>
public enum OrderDishProperty
{
    /// <summary>
    /// 单品
    /// </summary>
    [Description("单品")]
    Normal = 1,

    /// <summary>
    /// 时段菜品
    /// </summary>
    [Description("时段菜品")]
    ThisHour = 2,

    /// <summary>
    /// 套餐
    /// </summary>
    [Description("套餐")]
    PackageDish = 21,

    /// <summary>
    /// 宴席套餐
    /// </summary>
    [Description("宴席套餐")]
    Combo = 24,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    NormalDish = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    PackageChildDish = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    ComboItem = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    OptionalSubDish = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    Show = Normal,
}
