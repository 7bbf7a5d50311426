namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品及其规格
/// </summary>
public class DishViewModel
{
    /// <summary>
    /// 菜品
    /// </summary>
    public DishModel Dish { get; set; }

    /// <summary>
    /// 规格
    /// </summary>
    public List<DishSpecViewModel> Specs { get; set; } = new List<DishSpecViewModel>();
}
