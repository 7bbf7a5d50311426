using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Maps a staff commission plan. Unlike the other entities here, the primary key is PlanId,
    /// mapped to plan_id, and there is no separate Id column. Updates and deletes must therefore
    /// key on PlanId. CommissionType is 1 for piece-rate and 2 for rule-based. CommissionRule holds
    /// the rule as a JSON string that this class does not parse. ValidOrgIds lists the applicable
    /// stores as a single string, so the plan can cover stores other than OrgId. IsAllDate decides
    /// whether ValidBeginDate and ValidEndDate apply. IsEnable uses 1 for yes and 2 for no. The
    /// audit fields and StatusCode are supplied by the caller.
    /// </summary>
    [SugarTable("bm_staff_commission_plan")]
    public class BmStaffCommissionPlanInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "plan_id")]
        public long PlanId { get; set; }
        /// <summary>
        /// 商户ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 方案编码
        /// </summary>
        [SugarColumn(ColumnName ="plan_serial")]
        public string PlanSerial { get; set; }
        /// <summary>
        /// 方案名称
        /// </summary>
        [SugarColumn(ColumnName ="plan_name")]
        public string PlanName { get; set; }
        /// <summary>
        /// 适用店铺
        /// </summary>
        [SugarColumn(ColumnName ="valid_org_ids")]
        public string ValidOrgIds { get; set; }
        /// <summary>
        /// 提成类型：1 计件提成 2规则提成
        /// </summary>
        [SugarColumn(ColumnName ="commission_type")]
        public int CommissionType { get; set; }
        /// <summary>
        /// 生效日期（全天数）
        /// </summary>
        [SugarColumn(ColumnName ="is_all_date")]
        public int IsAllDate { get; set; }
        /// <summary>
        /// 生效开始日期
        /// </summary>
        [SugarColumn(ColumnName ="valid_begin_date")]
        public DateTime ValidBeginDate { get; set; }
        /// <summary>
        /// 生效结束日期
        /// </summary>
        [SugarColumn(ColumnName ="valid_end_date")]
        public DateTime ValidEndDate { get; set; }
        /// <summary>
        /// 提成规则（JSON配置）
        /// </summary>
        [SugarColumn(ColumnName ="commission_rule")]
        public string CommissionRule { get; set; }
        /// <summary>
        /// 状态是否启用 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }
        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName = "created_source")]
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
