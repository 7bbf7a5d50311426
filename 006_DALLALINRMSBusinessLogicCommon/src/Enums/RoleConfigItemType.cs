using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 角色可点范围配置项的类型（LoginOrderDishConfig.ItemType：1 菜品、2 菜类）
/// </summary>
public enum RoleConfigItemType
{
    /// <summary>
    /// 菜品
    /// </summary>
    [Description("菜品")]
    Dish = 1,

    /// <summary>
    /// 菜类
    /// </summary>
    [Description("菜类")]
    DishType = 2,
}
