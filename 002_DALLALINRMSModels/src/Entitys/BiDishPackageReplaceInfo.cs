/*
 * Maps rows of bi_dish_package_replace through SqlSugar attributes. Each row is one replacement
 * choice for a package entry. It refers to that entry by DishPackageId and to the package main
 * dish by MainDishId. It names the replacement dish and spec, the quantity it deducts, its add
 * price and a sort index, plus the audit and status columns. There are no computed or ignored
 * members, so every property is read from and written to a column.
 */
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Id is the primary key. DishPackageReplaceId is an ordinary column separate from Id, so
    /// queries by it are not primary-key lookups. ReplaceDishNum and ReplaceDishAddPrice are
    /// decimal, which keeps fractional quantities and money amounts without binary floating-point
    /// rounding.
    /// </summary>
    [SugarTable("bi_dish_package_replace")]
    public class BiDishPackageReplaceInfo : Model
    {
        /// <summary>
        /// Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 组织机构Id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 菜品子菜替换Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_package_replace_id")]
        public long DishPackageReplaceId { get; set; }

        /// <summary>
        /// 菜品套餐Id
        /// </summary>
        [SugarColumn(ColumnName = "dish_package_id")]
        public long DishPackageId { get; set; }

        /// <summary>
        /// 关联套餐主菜Id
        /// </summary>
        [SugarColumn(ColumnName = "main_dish_id")]
        public long MainDishId { get; set; }

        /// <summary>
        /// 替换菜Id
        /// </summary>
        [SugarColumn(ColumnName = "replace_dish_id")]
        public long ReplaceDishId { get; set; }

        /// <summary>
        /// 替换菜品规格Id
        /// </summary>
        [SugarColumn(ColumnName = "replace_dish_spec_id")]
        public long ReplaceDishSpecId { get; set; }

        /// <summary>
        /// 替换菜品扣减数量
        /// </summary>
        [SugarColumn(ColumnName = "replace_dish_num")]
        public decimal ReplaceDishNum { get; set; }

        /// <summary>
        /// 替换菜品加价
        /// </summary>
        [SugarColumn(ColumnName = "replace_dish_add_price")]
        public decimal ReplaceDishAddPrice { get; set; }

        /// <summary>
        /// 排序(0-999)
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }


        #region 审批信息

        /// <summary>
		/// 创建组织机构Id
		/// </summary>
		[SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态，1: Normal, 0: InActive.
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }


        #endregion

    }






}
