/*
 * Applies one sale-out setting to many dish specs, or cancels the active dish-level sale-outs for
 * a set of dishes. The work is handed to the single-item SaveSaleout and the shared
 * CancelSaleoutsAsync in the main SaleoutService file.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.Saleout
{
    public partial class SaleoutService
    {
        #region 批量设置、取消沽清

        /// <summary>
        /// 批量沽清：按同一沽清设置保存每个菜品规格（同一菜品规格已有启用的沽清时修改）
        /// </summary>
        /// <param name="dishes">要沽清的菜品规格</param>
        /// <param name="model">沽清设置（菜品、规格取自 dishes）</param>
        /// <param name="timespans">按餐段沽清的各餐段数量，可为空</param>
        /// <param name="isStopSellToday">是否今日停售（今日剩余数量置 0）</param>
        public async Task SaveSaleouts(List<BatchSaleoutDishModel> dishes, SaleOutVModel model, List<SaleOutCycleModeTimespanVModel> timespans, bool isStopSellToday)
        {
            if (model == null)
            {
                throw new MessageException("沽清数据为空");
            }
            if (dishes.IsNullOrEmpty())
            {
                return;
            }
            // A JSON round trip gives each dish its own copy of the model. SaveSaleout writes Id
            // and ModifiedOn back to its argument, and those values would otherwise leak into the
            // next dish.
            var template = JsonConvert.SerializeObject(model);
            foreach (var dish in dishes)
            {
                var item = JsonConvert.DeserializeObject<SaleOutVModel>(template);
                // With Id 0, SaveSaleout looks for an enabled sale-out with the same type, dish,
                // spec and request. It updates that row if found and inserts a new one otherwise.
                item.Id = 0;
                item.DishId = dish.DishId;
                item.DishName = dish.DishName;
                item.SpecId = dish.SpecId;
                item.SpecName = dish.SpecName;
                // The cooking-request fields are cleared, so every item is saved at dish and spec
                // level.
                item.RequestId = 0;
                item.RequestName = string.Empty;
                item.RequestTypeId = 0;
                item.RequestTypeName = string.Empty;
                // Each dish is saved in its own transaction. If one fails, the exception stops the
                // loop, and the dishes already saved stay saved.
                await SaveSaleout(item, timespans, isStopSellToday);
            }
        }

        /// <summary>
        /// 批量取消沽清：停用这些菜品各规格启用中的沽清
        /// </summary>
        /// <param name="dishes">菜品（按其规格取消）</param>
        public async Task CancelSaleouts(List<DishPriceModel> dishes)
        {
            if (dishes.IsNullOrEmpty())
            {
                return;
            }
            // Keys are (DishId, SpecId) pairs. Entries without a Dish are skipped, and a dish with
            // null or empty Specs adds no keys.
            var keys = dishes.Where(t => t?.Dish != null)
                .SelectMany(t => (t.Specs ?? new List<DishSpecModel>()).Select(s => (t.Dish.DishId, s.SpecId)))
                .ToHashSet();
            if (keys.Count == 0)
            {
                return;
            }
            var dishIds = keys.Select(t => t.DishId).Distinct().ToList();
            // Rows are fetched by dish only and then filtered in memory by the exact pair. For
            // example, keys (1,10) and (2,20) load a row (1,20) but drop it.
            var list = await GetDb().Queryable<PosDishSaleOutInfo>()
                .Where(t => dishIds.Contains(t.DishId) && t.StatusCode == StatusEnabled && t.RequestId == 0)
                .ToListAsync();
            await CancelSaleoutsAsync(list.Where(t => keys.Contains((t.DishId, t.SpecId))).ToList());
        }

        #endregion
    }
}
