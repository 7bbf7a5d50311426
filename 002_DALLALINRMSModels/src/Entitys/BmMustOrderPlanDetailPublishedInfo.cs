/*
 * SqlSugar entity for bm_must_order_plan_detail_published. Each row is one published item of a
 * must-order plan, tied to its plan by PlanId and to a detail record by PlanDetailId.
 */
using DALLALIN.RMS.BusinessLogicCommon;

using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// DataType decides what DataId refers to (1 project, 2 dish, 3 spec, per its comment), so a
    /// reader must branch on DataType before resolving DataId. SpecId is stored in its own column
    /// beside DataId.
    /// </summary>
    [SugarTable("bm_must_order_plan_detail_published")]
    public class BmMustOrderPlanDetailPublishedInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 方案ID
        /// </summary>
        [SugarColumn(ColumnName = "plan_id")]
        public long PlanId { get; set; }
        /// <summary>
        /// 方案明细ID
        /// </summary>
        [SugarColumn(ColumnName = "plan_detail_id")]
        public long PlanDetailId { get; set; }
        /// <summary>
        /// 商户ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 类型：1项目 2菜品 3规格
        /// </summary>
        [SugarColumn(ColumnName = "data_type")]
        public int DataType { get; set; }
        /// <summary>
        /// 类型对应的ID
        /// </summary>
        [SugarColumn(ColumnName = "data_id")]
        public long DataId { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        [SugarColumn(ColumnName = "spec_id")]
        public long SpecId { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }
    }
}
