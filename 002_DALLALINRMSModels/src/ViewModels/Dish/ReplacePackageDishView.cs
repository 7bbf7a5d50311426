/*
 * A replacement dish for a package entry; its current spec is the dish spec whose SpecId equals
 * ReplaceDishSpecId, or null when the entry, dish or match is missing.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    public class ReplacePackageDishView : DishView
    {
        public BiDishPackageReplaceInfo ReplacePackageDish { get; set; }

        public override DishSpecViewModel CurrentSpec
        {
            get
            {
                if (ReplacePackageDish == null || Dish == null)
                {
                    return null;
                }
                return Dish.Specs.Find(a => a.SpecId == ReplacePackageDish.ReplaceDishSpecId);
            }
        }

    }
}
