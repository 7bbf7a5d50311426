/*
 * Maps one row of the bi_business_timespan table through SqlSugar attributes: a named span of the
 * day within an organization, with start and end times, an enabled flag and creation and
 * modification audit columns. DisplayName is computed rather than stored. SqlSugar ignores it, and
 * both the Newtonsoft and System.Text.Json serializers skip it, so it exists only for in-process
 * display.
 */
using System.Text.Json.Serialization;

using Newtonsoft.Json;

using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// SugarTable binds the class to bi_business_timespan, and each SugarColumn maps a property to the
/// named column, with Id as the single primary key.
/// </summary>
[SugarTable("bi_business_timespan")]
public class BiBusinessTimespanInfo : Model
{

    /// <summary>
    ///Desc:自增ID
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    ///Desc:所属组织ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    /// Mapped to business_timespan_id and kept apart from the primary key Id.
    /// </summary>
    [SugarColumn(ColumnName = "business_timespan_id")]
    public long BusinessTimespanId { get; set; }

    /// <summary>
    ///Desc:营业时段编码
    ///</summary>
    [SugarColumn(ColumnName = "business_timespan_serial")]
    public string BusinessTimespanSerial { get; set; }

    /// <summary>
    ///Desc:营业时段名称
    ///</summary>
    [SugarColumn(ColumnName = "business_timespan_name")]
    public string BusinessTimespanName { get; set; }

    /// <summary>
    ///Desc:助记码
    ///</summary>
    [SugarColumn(ColumnName = "mnemonic_code")]
    public string MnemonicCode { get; set; }

    /// <summary>
    /// Desc:开始时间
    /// </summary>
    [SugarColumn(ColumnName = "start_time")]
    public TimeSpan StartTime { get; set; }

    /// <summary>
    /// Desc:结束时间
    /// </summary>
    [SugarColumn(ColumnName = "end_time")]
    public TimeSpan EndTime { get; set; }

    /// <summary>
    /// Desc:是否启用
    /// </summary>
    [SugarColumn(ColumnName = "is_enabled")]
    public int IsEnabled { get; set; }

    /// <summary>
    ///Desc:创建来源
    ///</summary>
    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }

    /// <summary>
    ///Desc:创建组织
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

    /// <summary>
    ///Desc:创建者
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    ///Desc:创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///Desc:最后修改者
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    /// <summary>
    ///Desc:最后修改时间
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///Desc:数据状态码
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

    /// <summary>
    /// Desc:显示名称
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public string DisplayName
    {
        // Rebuilt from the current property values on every read, with nothing cached.
        get
        {
            // In hh\:mm the colon is escaped as TimeSpan custom formats require, and hh is only
            // the hours component, so whole days are dropped. For example, name "Lunch" with 11:00
            // to 14:30 gives "Lunch(11:00-14:30)", and a span of 1 day 2 hours prints as 02:00. A
            // null name renders as empty, giving "(11:00-14:30)".
            return $"{BusinessTimespanName}({StartTime.ToString(@"hh\:mm")}-{EndTime.ToString(@"hh\:mm")})";
        }
    }
}
