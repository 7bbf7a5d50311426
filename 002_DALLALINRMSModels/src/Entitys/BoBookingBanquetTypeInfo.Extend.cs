#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///预约类型表
/// </summary>
[SugarTable("bo_booking_banquet_type")]
public class BoBookingBanquetTypeInfo: Model
{
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    [SugarColumn(ColumnName = "type")]
    public int Type { get; set; }

    [SugarColumn(ColumnName = "name")]
    public string Name { get; set; }

    /// <summary>
    /// ParentId has the same long type as Id; nothing in this class checks it against any row.
    /// </summary>
    [SugarColumn(ColumnName = "parent_id")]
    public long ParentId { get; set; }

    [SugarColumn(ColumnName = "is_enable")]
    public int IsEnable { get; set; }

    [SugarColumn(ColumnName = "sort")]
    public int Sort { get; set; }

    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

    /// <summary>
    /// SyncStatus is stored as a plain int with no enum bound to it here.
    /// </summary>
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }

}
