namespace DALLALIN.RMS.Models.ViewModels.Booking;

using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// Dish pre-ordered on a booking; package contents go in Children.
/// </summary>
public record BookingOrderDishItem
{
    /// <summary>
    /// 类型
    /// </summary>
    public BookingOrderDishType Type { get; set; }

    /// <summary>
    /// 菜品ID
    /// </summary>
    public long DishId { get; set; }

    /// <summary>
    /// 菜品名称
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 菜品分类ID
    /// </summary>
    public long DishTypeId { get; set; }

    /// <summary>
    /// 菜品分类名称
    /// </summary>
    public string DishTypeName { get; set; }

    /// <summary>
    /// 菜品做法要求
    /// </summary>
    public string DishRequestDesc { get; set; }

    /// <summary>
    /// 套餐ID 
    /// </summary>
    public long DishPackageId { get; set; }

    /// <summary>
    /// 套餐名称
    /// </summary>
    public string DishPackageName { get; set; }

    /// <summary>
    /// 单价
    /// </summary>
    public decimal Price { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Count { get; set; }

    /// <summary>
    /// 总价
    /// </summary>
    public decimal Amount { get => Price * Count; }

    /// <summary>
    /// Starts empty so package rows can be walked without null checks.
    /// </summary>
    public List<BookingOrderDishItem> Children { get; set; } = new();
}
