namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 点菜用菜品：菜品、所属类别及其规格价格
/// </summary>
public class DishPriceModel
{
    /// <summary>
    /// 菜品
    /// </summary>
    public DishModel Dish { get; set; }

    /// <summary>
    /// 菜品类别
    /// </summary>
    public DishTypeModel DishType { get; set; }

    /// <summary>
    /// 规格（价格）列表
    /// </summary>
    public List<DishSpecModel> Specs { get; set; } = new List<DishSpecModel>();
}
