using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;
/// <summary>
/// 交班班次
///</summary>
[SugarTable("bi_handover_shift")]
public class BiHandoverShiftInfo : Model
{
    /// <summary>
    /// ID 主键
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 网络节点ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 班次序号
    ///</summary>
    [SugarColumn(ColumnName = "shift_serial")]
    public string ShiftSerial { get; set; }
    /// <summary>
    /// 班次名称
    ///</summary>
    [SugarColumn(ColumnName = "shift_name")]
    public string ShiftName { get; set; }
    /// <summary>
    /// 班次开始时间
    ///</summary>
    [SugarColumn(ColumnName = "begin_time")]
    public TimeSpan BeginTime { get; set; }
    /// <summary>
    /// 班次结束时间
    ///</summary>
    [SugarColumn(ColumnName = "end_time")]
    public TimeSpan EndTime { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人员
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人员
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
