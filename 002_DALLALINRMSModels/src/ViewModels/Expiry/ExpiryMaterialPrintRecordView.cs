namespace DALLALIN.RMS.Models.ViewModels.Expiry
{
    /// <summary>
    /// One printed expiry label. PrintNo is unique only within its BatchId. UseupTime and
    /// InvalidTime are stored values here, not computed from ExpiryTime.
    /// </summary>
    public class ExpiryMaterialPrintRecordView
    {
        public long Id { get; set; }

        /// <summary>
        /// Tenant id. Rows from different tenants must not be mixed when grouping by batch.
        /// </summary>
        public long OrgId { get; set; }
        /// <summary>
        /// 批次id
        /// </summary>
        public long BatchId { get; set; }

        /// <summary>
        /// 打印编号（同一批次内的）
        /// </summary>
        public string PrintNo { get; set; }

        /// <summary>
        /// 物料id
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料名称 / 菜品名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 保质期规则id
        /// </summary>
        public long RuleId { get; set; }

        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// 物料类型id
        /// </summary>
        public long MaterialTypeId { get; set; }

        /// <summary>
        /// 物料数量
        /// </summary>
        public int MaterialCount { get; set; }
        /// <summary>
        /// 物料类型 名称
        /// </summary>
        public string MaterialTypeName { get; set; }

        /// <summary>
        /// 保质期时长
        /// </summary>
        public int ExpiryTime { get; set; }

        /// <summary>
        /// 保质期时长类型
        /// </summary>
        public int ExpiryTimeType { get; set; }

        /// <summary>
        /// 临期提醒时长
        /// </summary>
        public int WarningTime { get; set; }

        /// <summary>
        /// 打印时间
        /// </summary>
        public DateTime PrintTime { get; set; }

        /// <summary>
        /// 快到这个时间就应该售罄
        /// </summary>
        public DateTime UseupTime { get; set; }

        /// <summary>
        /// 这个时间之后就要丢弃
        /// </summary>
        public DateTime InvalidTime { get; set; }

        /// <summary>
        /// 打印人
        /// </summary>
        public long PrintBy { get; set; }

        /// <summary>
        /// 标签状态（0正常 1报损 2核销）1报损状态时不再唯一索引约束内，效期管理 - 标签状态详见ExpiryMaterialStatus枚举
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Org of the creator, which may differ from OrgId.
        /// </summary>
        public long CreatedOrg { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public long CreatedBy { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Last modifier. It is set on status changes such as write-off or loss report.
        /// </summary>
        public long ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

}
