#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///会员设置
/// </summary>
[SugarTable("mem_member_setting")]
public class MemMemberSettingInfo: Model
{
    /// <summary>
    ///自增ID
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "setting_id")]
    public long SettingId { get; set; }

    /// <summary>
    ///设置类型
    /// </summary>
    [SugarColumn(ColumnName = "setting_type")]
    public int SettingType { get; set; }

    /// <summary>
    ///设置配置
    /// </summary>
    [SugarColumn(ColumnName = "setting_config")]
    public string SettingConfig { get; set; }

    /// <summary>
    ///机构ID
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public int OrgId { get; set; }

    /// <summary>
    ///创建来源
    /// </summary>
    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }

    /// <summary>
    ///创建组织
    /// </summary>
    [SugarColumn(ColumnName = "created_org")]
    public int CreatedOrg { get; set; }

    /// <summary>
    ///创建人
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public int CreatedBy { get; set; }

    /// <summary>
    ///创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///修改人
    /// </summary>
    [SugarColumn(ColumnName = "modified_by")]
    public int ModifiedBy { get; set; }

    /// <summary>
    ///修改时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///状态码
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
