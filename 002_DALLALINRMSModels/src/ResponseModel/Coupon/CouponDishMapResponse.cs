namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

/// <summary>
/// Dish and spec pair. It is also used for dish type lists in CouponTemplateResponse.
/// </summary>
public class CouponDishMapResponse
{
    /// <summary>
    /// 菜品Id
    /// </summary>
    public long DishId { get; set; }
    
    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }
}
