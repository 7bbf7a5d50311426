/*
 * Layout settings for the dish-ordering category panel: a display mode, row counts for big and
 * small categories, and flags that toggle which extra category groups are shown.
 */
namespace DALLALIN.RMS.Models.ViewModels.Configs;

public class OrderDishShowCategorySettingVModel
{
    public int ShowType { get; set; }

    /// <summary>
    /// 大分类排 宽
    /// </summary>
    public int BigCategoryRows { get; set; }

    /// <summary>
    /// 小分类行 宽
    /// </summary>
    public int SmallCategoryRows { get; set; }

    public bool IsShowPackageType { get; set; }

    public bool IsShowOrderLabelType { get; set; }

    public bool IsShowPromoType { get; set; }

    public bool IsShowOftenOrderDishes { get; set; }

    public bool IsShowAllType { get; set; }
}
