/*
 * SqlSugar entity for bm_dish_show_plan_detail. Each row places one menu (DishShowTypeId, with its
 * name kept in DishShowTypeName) inside a display plan (PlanId) for a merchant. SortIndex sets the
 * order, and ParentId holds the id of a parent entry.
 */
using DALLALIN.RMS.BusinessLogicCommon;

using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// The menu name is stored as text next to its id instead of being joined in. Only
    /// CreatedSource records where a row came from; there are no timestamp or status columns.
    /// </summary>
    [SugarTable("bm_dish_show_plan_detail")]
    public class BmDishShowPlanDetailInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 商户
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 方案ID
        /// </summary>
        [SugarColumn(ColumnName = "plan_id")]
        public long PlanId { get; set; }
        /// <summary>
        /// 菜单ID
        /// </summary>
        [SugarColumn(ColumnName = "dish_show_type_id")]
        public long DishShowTypeId { get; set; }
        /// <summary>
        /// 菜单名称
        /// </summary>
        [SugarColumn(ColumnName = "dish_show_type_name")]
        public string DishShowTypeName { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }
        /// <summary>
        /// 父级ID
        /// </summary>
        [SugarColumn(ColumnName = "parent_id")]
        public long ParentId { get; set; }
        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName = "created_source")]
        public int CreatedSource { get; set; }
    }
}
