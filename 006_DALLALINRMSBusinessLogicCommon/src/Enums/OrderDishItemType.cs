using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行类型（菜品 item_type；无处用到数值，与沽清对象类型同序编号）
/// </summary>
public enum OrderDishItemType
{
    /// <summary>
    /// 菜品
    /// </summary>
    [Description("菜品")]
    Dish = 1,

    /// <summary>
    /// 加料
    /// </summary>
    [Description("加料")]
    Feeding = 2,

    /// <summary>
    /// 做法
    /// </summary>
    [Description("做法")]
    Request = 3,

    /// <summary>
    /// 餐盒
    /// </summary>
    [Description("餐盒")]
    Lunchbox = 4,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    菜品 = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    Item = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    Sam = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    Normal = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    DishOrFree = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    Default = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    MenuItem = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    NoCook = Dish,

    /// <summary>
    /// 同 Dish
    /// </summary>
    [Description("菜品")]
    Package = Dish,

    /// <summary>
    /// 同 Feeding
    /// </summary>
    [Description("加料")]
    Feed = Feeding,

    /// <summary>
    /// 同 Feeding
    /// </summary>
    [Description("加料")]
    OrderDishFeedingType = Feeding,

    /// <summary>
    /// 同 Request
    /// </summary>
    [Description("做法")]
    Practice = Request,

    /// <summary>
    /// 同 Request
    /// </summary>
    [Description("做法")]
    Cook = Request,

    /// <summary>
    /// 同 Request
    /// </summary>
    [Description("做法")]
    OrderDishDoType = Request,

    /// <summary>
    /// 同 Lunchbox
    /// </summary>
    [Description("餐盒")]
    LunchBox = Lunchbox,
}
