/*
 * Maps the mem_coupon_template_record table onto an entity through SqlSugar attributes. Every
 * property is a plain column binding. The time, scope, preferential, advanced and other
 * configuration columns stay raw strings, and unlike the card-level and consume-rule entities, no
 * property here parses them into objects.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///优惠券记录
/// </summary>
[SugarTable("mem_coupon_template_record")]
public class MemCouponTemplateRecordInfo: Model
{
    /// <summary>
    /// CouponTemplateRecordId is the primary key, while CouponTemplateId is an ordinary column, so
    /// this mapping lets many rows share one template id.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "coupon_template_record_id")]
    public long CouponTemplateRecordId { get; set; }

    /// <summary>
    /// BrandId and GroupId are both long columns, and nothing here checks one against the other.
    /// </summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }

    [SugarColumn(ColumnName = "group_id")]
    public long GroupId { get; set; }

    /// <summary>
    ///优惠券模板ID
    /// </summary>
    [SugarColumn(ColumnName = "coupon_template_id")]
    public long CouponTemplateId { get; set; }

    /// <summary>
    /// CouponTemplateName is a column on this row itself, so it holds whatever text was written
    /// here.
    /// </summary>
    [SugarColumn(ColumnName = "coupon_template_name")]
    public string CouponTemplateName { get; set; }

    /// <summary>
    ///优惠券编号
    /// </summary>
    [SugarColumn(ColumnName = "coupon_template_serial")]
    public string CouponTemplateSerial { get; set; }

    /// <summary>
    ///优惠券类型（
    ///               现金券：菜品券，优惠券，代金券；
    ///               折扣券：菜品券、全单、类别折扣券；
    ///               兑换券：菜品券、兑换券；
    ///               赠送券：菜品券、赠送券；）
    /// </summary>
    [SugarColumn(ColumnName = "coupon_type")]
    public int CouponType { get; set; }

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
    ///高级配置
    /// </summary>
    [SugarColumn(ColumnName = "advanced_config")]
    public string AdvancedConfig { get; set; }

    /// <summary>
    ///其它配置
    /// </summary>
    [SugarColumn(ColumnName = "other_config")]
    public string OtherConfig { get; set; }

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
    /// ModifiedOn is a non-nullable DateTime, so an entity built without setting it carries
    /// DateTime.MinValue.
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///数据状态码
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
