namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品规格
/// </summary>
public class DishSpecViewModel
{
    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 价格
    /// </summary>
    public decimal DishPrice { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 菜品规格关联Id（bi_dish_spec_map.id）
    /// </summary>
    public long Id { get; set; }
}
