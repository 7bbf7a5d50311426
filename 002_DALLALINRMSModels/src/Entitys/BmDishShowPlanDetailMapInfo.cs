/*
 * SqlSugar entity for bm_dish_show_plan_detail_map. Each row assigns one dish (DishId) to one menu
 * (DishShowTypeId) within a display plan (PlanId) for a merchant, and SortIndex gives the dish's
 * position.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Rows relate to BmDishShowPlanDetailInfo through PlanId and DishShowTypeId. Neither class
    /// declares that link, so queries must state the join themselves.
    /// </summary>
    [SugarTable("bm_dish_show_plan_detail_map")]
    public class BmDishShowPlanDetailMapInfo:Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 方案ID
        /// </summary>
        [SugarColumn(ColumnName ="plan_id")]
        public long PlanId { get; set; }

        /// <summary>
        /// 商户
        /// </summary>
        [SugarColumn(ColumnName ="org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 菜单ID
        /// </summary>
        [SugarColumn(ColumnName ="dish_show_type_id")]
        public long DishShowTypeId { get; set; }

        /// <summary>
        /// 菜品ID
        /// </summary>
        [SugarColumn(ColumnName ="dish_id")]
        public long DishId { get; set; }

        /// <summary>
        /// 排序编号
        /// </summary>
        [SugarColumn(ColumnName ="sort_index")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName ="created_source")]
        public int CreatedSource { get; set; }
    }
}
