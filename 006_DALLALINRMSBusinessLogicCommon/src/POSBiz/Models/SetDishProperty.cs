using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 菜品属性分界：属性不小于 SetDish 的为套餐类菜品（套餐、宴席套餐、临时套餐、团购券菜品）
/// </summary>
public static class SetDishProperty
{
    /// <summary>
    /// 套餐
    /// </summary>
    public const DishPropertyType SetDish = DishPropertyType.CustomizePackage;
}
