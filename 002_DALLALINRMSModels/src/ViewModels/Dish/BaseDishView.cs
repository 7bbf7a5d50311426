/*
 * Wraps a dish's base view model; subclasses add to it, and ApplyThis copies the Dish reference
 * from another view.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 菜品信息
    /// </summary>
    public class BaseDishView
    {
        public BaseDishView()
        {
        }
        /// <summary>
        /// 菜品基础信息
        /// </summary>
        public DishViewModel Dish { get; set; }

        public virtual void ApplyThis(BaseDishView view)
        {
            if (this == view) return;

            // A null source view clears Dish rather than throwing.
            Dish = (view == null) ? null : view.Dish;
        }
    }
}
