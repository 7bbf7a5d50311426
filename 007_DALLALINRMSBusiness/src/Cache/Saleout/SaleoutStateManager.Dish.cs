/*
 * Combines the sale-out checks for each spec into one result for a dish, using the checkSpec
 * function passed in by the caller.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout
{
    public partial class SaleoutStateManager
    {
        /// <summary>
        /// 按规格汇总菜品的售罄状态：没有规格的菜品视为售罄（剩余 0）；有规格没有售罄设置时菜品不限量（Empty）；
        /// 否则全部规格售罄才售罄，剩余数量有任一规格不限量（-1）时为 -1，否则取各规格的最大剩余数量
        /// </summary>
        /// <param name="dish">菜品</param>
        /// <param name="checkSpec">按（菜品Id，规格Id）检查规格的售罄状态</param>
        public static SaleoutCheckResult BuildDishSaleoutResult(DishPriceModel dish, Func<long, long, SaleoutCheckResult> checkSpec)
        {
            if (dish?.Specs == null || dish.Specs.Count == 0)
            {
                return new SaleoutCheckResult
                {
                    IsSaleout = true,
                    LeftNum = 0
                };
            }

            var results = dish.Specs
                .Select(t => checkSpec(dish.Dish.DishId, t.SpecId))
                .Where(t => t?.Saleout != null)
                .ToList();
            // If any spec returns null or has no Saleout, the whole dish counts as unrestricted.
            // For example, three specs with only two configured give Empty.
            if (results.Count == 0 || dish.Specs.Count > results.Count)
            {
                return SaleoutCheckResult.Empty;
            }

            return new SaleoutCheckResult
            {
                IsSaleout = results.All(t => t.IsSaleout),
                LeftNum = results.Any(t => t.LeftNum == -1) ? -1 : results.Max(t => t.LeftNum),
                Saleout = results.FirstOrDefault(t => t.Saleout != null)?.Saleout
            };
        }
    }
}
