using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 沽清对象类型（沽清记录 item_type 的值，与 DishSaleOutBusiness.ItemTypeDish/ItemTypeFeeding、SaleoutService.ItemTypeRequest 相同）
/// </summary>
public enum DishSaleOutItemType
{
    /// <summary>
    /// 菜品
    /// </summary>
    [Description("菜品")]
    Dish = 1,

    /// <summary>
    /// 加料（餐位费菜品）
    /// </summary>
    [Description("加料")]
    Feeding = 2,

    /// <summary>
    /// 做法
    /// </summary>
    [Description("做法")]
    Request = 3,

    /// <summary>
    /// 配料
    /// </summary>
    [Description("配料")]
    Topping = 4,
}
