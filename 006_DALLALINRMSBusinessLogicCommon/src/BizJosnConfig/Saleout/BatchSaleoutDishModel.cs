/*
 * Flattens dish price models into one row per dish and spec pair, the shape used for batch
 * sell-out lists.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;

/// <summary>
/// 批量沽清的一个菜品
/// </summary>
public class BatchSaleoutDishModel
{
    /// <summary>
    /// 菜品Id
    /// </summary>
    public long DishId { get; set; }

    /// <summary>
    /// 菜品名称
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 由点菜用菜品得到批量沽清的菜品规格（每个菜品的每个规格一条）
    /// </summary>
    public static List<BatchSaleoutDishModel> FromDishPriceModels(List<DishPriceModel> dishes)
    {
        // A null list returns an empty list rather than null, so callers can enumerate the result
        // directly.
        if (dishes == null)
        {
            return new List<BatchSaleoutDishModel>();
        }
        // Entries that are null or have a null Dish are skipped. A null Specs list counts as
        // empty, so that dish adds no rows. A dish with three specs adds three rows that share its
        // DishId and DishName.
        return dishes.Where(t => t?.Dish != null)
            .SelectMany(t => (t.Specs ?? new List<DishSpecModel>()).Select(s => new BatchSaleoutDishModel
            {
                DishId = t.Dish.DishId,
                DishName = t.Dish.DishName,
                SpecId = s.SpecId,
                SpecName = s.SpecName
            }))
            .ToList();
    }
}
