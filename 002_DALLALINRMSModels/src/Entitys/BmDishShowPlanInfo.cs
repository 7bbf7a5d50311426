using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Maps a dish display plan header. Id is the primary key, and PlanId is a separate plan
    /// identifier. The detail and map rows carry a PlanId, so joins should use that field. IsSystem
    /// uses 1 for a plan the system generated and 2 for one that was not, so 0 means neither. The
    /// audit columns and StatusCode must be set by the caller, because the mapping supplies no
    /// defaults.
    /// </summary>
    [SugarTable("bm_dish_show_plan")]
    public class BmDishShowPlanInfo : Model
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
        /// 方案编码
        /// </summary>
        [SugarColumn(ColumnName = "plan_serial")]
        public string PlanSerial { get; set; }
        /// <summary>
        /// 方案名称
        /// </summary>
        [SugarColumn(ColumnName ="plan_name")]
        public string PlanName { get; set; }
        /// <summary>
        /// 是否系统自动生成方案 1是 2否
        /// </summary>
        [SugarColumn(ColumnName ="is_system")]
        public int IsSystem { get; set; }
        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName ="created_source")]
        public int CreatedSource { get; set; }
        /// <summary>
        /// 创建商户ID
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// 状态代码
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
