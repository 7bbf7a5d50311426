using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

[SugarTable("pos_consumption_ims_bom")]
public class PosConsumptionImsBomInfo : Model
{
    /// <summary>
    /// ID PK
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 关联的消费主单ID
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 处理类型 deduct:扣减, refund:回退。
    /// </summary>
    [SugarColumn(ColumnName = "handle_type")]
    public int HandleType { get; set; }
    /// <summary>
    /// 处理状态：0待处理，1成功，2失败
    /// </summary>
    [SugarColumn(ColumnName = "handle_status")]
    public int HandleStatus { get; set; }
    /// <summary>
    /// 是否已推送给云端
    /// </summary>
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }
    /// <summary>
    /// 状态位: 1.有效 2.失效
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
