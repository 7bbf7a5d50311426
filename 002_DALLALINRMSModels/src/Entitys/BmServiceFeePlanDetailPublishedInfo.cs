using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;

// ReSharper disable once CheckNamespace
namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Maps one published dish entry of a service fee plan. DataId is 0 when the entry refers to a
    /// dish category and greater than 0 when it is a dish ID. Code should branch on DataId before
    /// using it as a dish key. SpecId narrows a dish to one spec. PlanId links the entry to the
    /// published plan, and PlanDetailId keeps the source detail id.
    /// </summary>
    [SugarTable("bm_service_fee_plan_detail_published")]
    public class BmServiceFeePlanDetailPublishedInfo : Model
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
        /// 等于0指菜品分类，大于0指菜品菜品ID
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
