using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 消费单同步表
/// </summary>
[SugarTable("pos_consumption_sync")]
public class PosConsumptionSyncInfo : Model
{
    /// <summary>
    /// 主键
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    /// 消费单编号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 数据版本
    /// </summary>
    [SugarColumn(ColumnName = "data_version")]
    public int DataVersion { get; set; }

    /// <summary>
    /// 上传状态
    /// </summary>
    [SugarColumn(ColumnName = "upload_status")]
    public int UploadStatus { get; set; }

    /// <summary>
    /// 上传结果
    /// </summary>
    [SugarColumn(ColumnName = "upload_result")]
    public string UploadResult { get; set; }

    /// <summary>
    /// 上传时间
    /// </summary>
    [SugarColumn(ColumnName = "upload_time")]
    public DateTime UploadTime { get; set; }

    /// <summary>
    /// 云端消费单号
    /// </summary>
    [SugarColumn(ColumnName = "cloud_consumption_id")]
    public long CloudConsumptionId { get; set; }

    /// <summary>
    /// 创建人编号
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 更新人编号
    /// </summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// 是否删除(1.正常，9.删除)
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
