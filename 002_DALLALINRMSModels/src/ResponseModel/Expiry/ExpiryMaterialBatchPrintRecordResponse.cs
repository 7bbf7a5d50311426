namespace DALLALIN.RMS.Models.ResponseModel.Expiry;

/// <summary>
/// One printed expiry label. ExpiryTimeType uses 1 for hours, 2 for days, 3 for months and 4 for
/// years, and ExpiredStatus uses 1 for not expired and 2 for expired; both are raw ints here, not
/// enums. RemainingStr is display text only and is not stored.
/// </summary>
public class ExpiryMaterialBatchPrintRecordResponse
{
    /// <summary>
    /// 主键Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 组织Id
    /// </summary>
    public long OrgId { get; set; }

    /// <summary>
    /// 批次Id
    /// </summary>
    public long BatchId { get; set; }

    /// <summary>
    /// 编号
    /// </summary>
    public string PrintNo { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料规则Id
    /// </summary>
    public long MaterialRuleId { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 规则Id
    /// </summary>
    public long RuleId { get; set; }

    /// <summary>
    /// 规则名称
    /// </summary>
    public string RuleName { get; set; }

    /// <summary>
    /// 类型Id
    /// </summary>
    public long MaterialTypeId { get; set; }

    /// <summary>
    /// 物料数量
    /// </summary>
    public int MaterialCount { get; set; }

    /// <summary>
    /// 物料类型名称
    /// </summary>
    public string MaterialTypeName { get; set; }

    /// <summary>
    /// 效期时长
    /// </summary>
    public int ExpiryTime { get; set; }

    /// <summary>
    /// 效期时间方式（小时1、天2、月3、年4）
    /// </summary>
    public int ExpiryTimeType { get; set; }

    /// <summary>
    /// 预警时长
    /// </summary>
    public int WarningTime { get; set; }

    /// <summary>
    /// 过期状态（1未过期2已过期）
    /// </summary>
    public int ExpiredStatus { get; set; }

    /// <summary>
    /// 额外显示的名称
    /// </summary>
    public string RuleNameStr { get; set; }

    /// <summary>
    /// 距离时间(额外显示的，没有真正存储)
    /// </summary>
    public string RemainingStr { get; set; }

    /// <summary>
    /// 打印时间
    /// </summary>
    public DateTime PrintTime { get; set; }

    /// <summary>
    /// 用完时间
    /// </summary>
    public DateTime UseupTime { get; set; }

    /// <summary>
    /// 作废时间
    /// </summary>
    public DateTime InvalidTime { get; set; }

    /// <summary>
    /// 距离时间
    /// </summary>
    public DateTime RemainingTime { get; set; }

    /// <summary>
    /// 过期时间
    /// </summary>
    public DateTime ExpirationTime { get; set; }

    /// <summary>
    /// 打印人员
    /// </summary>
    public long PrintBy { get; set; }

    /// <summary>
    /// 数据状态
    /// </summary>
    public int Status { get; set; }

    /// <summary>
    /// 创建机构编码
    /// </summary>
    public long CreatedOrg { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public long CreatedBy { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>
    public long ModifiedBy { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedOn { get; set; }
}
