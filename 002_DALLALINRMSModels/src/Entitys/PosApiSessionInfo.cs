/*
 * Maps one row of pos_api_session through SqlSugar: a session keyed by a string id, with staff,
 * device, terminal and timing fields. SessionData is kept as an opaque string.
 */
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

[SugarTable("pos_api_session")]
public class PosApiSessionInfo : Model
{
    [SugarColumn(IsPrimaryKey = true, ColumnName = "session_id")]
    public string SessionId { get; set; }
    [SugarColumn(ColumnName = "staff_id")]
    public long StaffId { get; set; }
    [SugarColumn(ColumnName = "staff_serial")]
    public string StaffSerial { get; set; }
    [SugarColumn(ColumnName = "device_id")]
    public string DeviceId { get; set; }
    [SugarColumn(ColumnName = "terminal_type")]
    public int TerminalType { get; set; }
    [SugarColumn(ColumnName = "session_data")]
    public string SessionData { get; set; }
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    [SugarColumn(ColumnName = "last_access_on")]
    public DateTime LastAccessOn { get; set; }
    /// <summary>
    /// ExpireOn is a non-nullable DateTime, so an instance that is never given a value holds
    /// DateTime.MinValue.
    /// </summary>
    [SugarColumn(ColumnName = "expire_on")]
    public DateTime ExpireOn { get; set; }
}
