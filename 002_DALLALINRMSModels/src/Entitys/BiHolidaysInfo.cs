using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 节假日信息
///</summary>
[SugarTable("bi_holidays")]
public class BiHolidaysInfo : Model
{
    /// <summary>
    /// 节假日ID
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "holidays_id")]
    public long HolidaysId { get; set; }
    /// <summary>
    /// 节日
    ///</summary>
    [SugarColumn(ColumnName = "holiday_date")]
    public DateTime HolidayDate { get; set; }
    /// <summary>
    /// 节假日名称
    ///</summary>
    [SugarColumn(ColumnName = "description")]
    public string Description { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    /// <summary>
    /// 修改时间
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// 状态码
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
