/*
 * A dish inside a package: it holds the package entry and any replacement dishes, and derives its
 * current spec from the entry's sub-dish spec id.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 套餐单品信息
    /// </summary>
    public class PackageDishView : DishView
    {
        public PackageDishView()
        {
            ReplacePackageDishList = new List<ReplacePackageDishView>();
        }

        public BiDishPackageInfo PackageDish { get; set; }

        public override DishSpecViewModel CurrentSpec
        {
            get
            {
                if (PackageDish == null || Dish == null)
                {
                    return null;
                }
                // Searches the dish's specs for the one whose SpecId equals SubDishSpecId; no
                // match yields null, as does a missing entry or dish.
                return Dish.Specs.Find(a => a.SpecId == PackageDish.SubDishSpecId);
            }
        }

        /// <summary>
        /// 套餐换菜信息
        /// </summary>
        public List<ReplacePackageDishView> ReplacePackageDishList { get; set; }
    }
}
