#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///抵扣券表
/// </summary>
[SugarTable("mem_deduction_coupon")]
public class MemDeductionCouponInfo: Model
{
    /// <summary>
    /// The primary key is id. DeductionCouponId is a separate column, which the dish map table
    /// references.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    ///抵扣券ID
    /// </summary>
    [SugarColumn(ColumnName = "deduction_coupon_id")]
    public long DeductionCouponId { get; set; }

    /// <summary>
    ///品牌ID
    /// </summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }

    /// <summary>
    ///抵扣券名称
    /// </summary>
    [SugarColumn(ColumnName = "coupon_name")]
    public string CouponName { get; set; }

    /// <summary>
    ///抵扣券类型 (1现金券 2折扣券 3兑换券 4赠送券)
    /// </summary>
    [SugarColumn(ColumnName = "coupon_type")]
    public int CouponType { get; set; }

    /// <summary>
    ///开始日期
    /// </summary>
    [SugarColumn(ColumnName = "begin_date")]
    public DateTime BeginDate { get; set; }

    /// <summary>
    ///结束日期
    /// </summary>
    [SugarColumn(ColumnName = "end_date")]
    public DateTime EndDate { get; set; }

    /// <summary>
    ///基础配置
    /// </summary>
    [SugarColumn(ColumnName = "basic_config")]
    public string BasicConfig { get; set; }

    /// <summary>
    ///时间配置
    /// </summary>
    [SugarColumn(ColumnName = "time_config")]
    public string TimeConfig { get; set; }

    /// <summary>
    ///范围配置
    /// </summary>
    [SugarColumn(ColumnName = "scope_config")]
    public string ScopeConfig { get; set; }

    /// <summary>
    ///优惠配置
    /// </summary>
    [SugarColumn(ColumnName = "preferential_config")]
    public string PreferentialConfig { get; set; }

    /// <summary>
    ///抵扣券状态 (0停用 1启用 2已删除)
    /// </summary>
    [SugarColumn(ColumnName = "coupon_status")]
    public int CouponStatus { get; set; }

    /// <summary>
    ///排序顺序
    /// </summary>
    [SugarColumn(ColumnName = "sort_index")]
    public int SortIndex { get; set; }

    /// <summary>
    ///机构ID
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    ///创建来源类型 (1品牌 2集团 3机构)
    /// </summary>
    [SugarColumn(ColumnName = "created_source_type")]
    public int CreatedSourceType { get; set; }

    /// <summary>
    ///创建来源
    /// </summary>
    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }

    /// <summary>
    ///创建机构ID
    /// </summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

    /// <summary>
    ///创建人
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    ///创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///最后更新人
    /// </summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    /// <summary>
    ///最后更新时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///数据状态码
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
