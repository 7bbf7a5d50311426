/*
 * Builds the ordering-side dish model from a dish view. The dish record comes from the shared
 * DataCache when base data exists there, and from the view otherwise. Its type and each spec are
 * then resolved against the same cache, while every price is taken from the view. Nothing is
 * written back to the cache.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 菜品视图转点菜用菜品
    /// </summary>
    public static class DishViewModelExtensions
    {
        /// <summary>
        /// 菜品视图转点菜用菜品：菜品（基础资料有时取基础资料）、所属类别、各规格按视图价格（标准价）
        /// </summary>
        /// <param name="view">菜品视图</param>
        public static DishPriceModel ToDishPriceModel(this DishViewModel view)
        {
            // A null view, or a view without Dish, returns null rather than an empty model, so
            // callers must check for null.
            if (view?.Dish == null)
            {
                return null;
            }
            var cache = DataCache.Instance;
            var dish = cache.GetBaseDishById(view.Dish.DishId)?.CopyToDishModel() ?? view.Dish;
            var dishType = cache.DishTypes.Find(t => t.DishTypeId == dish.DishTypeId);
            var model = new DishPriceModel
            {
                Dish = dish,
                DishType = dishType != null ? ObjectCopyUtil.CopyFrom<BiDishTypeInfo, DishTypeModel>(dishType) : null,
            };
            var maps = cache.DishSpecMaps.Where(t => t.DishId == dish.DishId).ToList();
            foreach (var viewSpec in view.Specs ?? new List<DishSpecViewModel>())
            {
                // A spec is matched by map Id first, then by SpecId. When neither matches, a bare
                // spec holding only SpecId is built and its IsDefault stays false.
                var map = maps.Find(t => t.Id == viewSpec.Id) ?? maps.Find(t => t.SpecId == viewSpec.SpecId);
                var spec = map != null ? ObjectCopyUtil.CopyFrom<BiDishSpecMapInfo, DishSpecModel>(map) : new DishSpecModel { SpecId = viewSpec.SpecId };
                // The view's spec name wins. A blank name falls back to the cached spec name, then
                // to an empty string.
                spec.SpecName = !string.IsNullOrEmpty(viewSpec.SpecName) ? viewSpec.SpecName : cache.Specs.Find(t => t.SpecId == viewSpec.SpecId)?.SpecName ?? string.Empty;
                spec.OriginPrice = viewSpec.DishPrice;
                spec.IsDefault = map?.IsDefault == 1;
                model.Specs.Add(spec);
            }
            // If no spec is flagged as default, the first one becomes the default. For example,
            // maps with IsDefault 0 and 0 make Specs[0] the default.
            if (model.Specs.Count > 0 && !model.Specs.Any(t => t.IsDefault))
            {
                model.Specs[0].IsDefault = true;
            }
            return model;
        }
    }
}
