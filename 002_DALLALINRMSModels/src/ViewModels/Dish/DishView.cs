/*
 * Extends the base dish view with a current spec that subclasses override and a list of
 * request-map entries.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    /// <summary>
    /// 单品信息
    /// </summary>
    public class DishView : BaseDishView
    {
        /// <summary>
        /// 菜品实体构造方法
        /// </summary>
        public DishView()
        {
            // Starts with an empty list so callers can add entries without a null check.
            DishCookieList = new List<BiDishRequestMapInfo>();
        }
        /// <summary>
        /// 当前规格信息
        /// </summary>
        public virtual DishSpecViewModel CurrentSpec { get; set; }
        public List<BiDishRequestMapInfo> DishCookieList { get; set; }

    }
}
