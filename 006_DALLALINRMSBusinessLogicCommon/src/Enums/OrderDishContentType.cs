using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 员工可点范围的类型（LoginOrderDishConfig.ItemType，值同 DataType）
/// </summary>
public enum OrderDishContentType
{
    /// <summary>
    /// 菜品
    /// </summary>
    [Description("菜品")]
    菜品 = DataType.Dish,

    /// <summary>
    /// 菜类
    /// </summary>
    [Description("菜类")]
    菜类 = DataType.Category,
}
