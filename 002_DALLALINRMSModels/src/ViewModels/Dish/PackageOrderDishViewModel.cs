/*
 * Describes one package dish offered for ordering: its order item, dish, package and group ids and
 * names, and choice counts.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using System;

namespace DALLALIN.RMS.Models.ViewModels.Dish
{
    #region 多选使用GroupDish
    /// <summary>
    /// The Serializable attribute lets runtime serializers that check for it accept this type.
    /// </summary>
    [Serializable]
    public class PackageOrderDishViewModel
    {
        public OrderItemData OrderDishModel { get; set; }
        /// <summary>
        /// IsSelected reads this flag, so an optional dish is never preselected whatever its
        /// quantity.
        /// </summary>
        public bool IsPackageMust { get; set; }

        /// <summary>
        /// Preselected in its group: a required dish with a quantity above zero.
        /// </summary>
        public bool IsSelected => OrderDishModel != null && OrderDishModel.ItemNum > 0 && IsPackageMust;
        public bool IsGroupDish { get; set; }

        public string SpecName { get; set; }
        public long PackageId { get; set; }
        public string GroupName { get; set; }
        public long GroupId { get; set; }
        public decimal SubDishMaxChoiceNum { get; set; }
        public decimal SubDishFixNum { get; set; }

        public DishModel Dish { get; set; }
    }
    #endregion
}
