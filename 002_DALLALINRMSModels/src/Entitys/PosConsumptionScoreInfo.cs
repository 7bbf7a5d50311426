using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 消费积分表
/// </summary>
[SugarTable("pos_consumption_score")]
public class PosConsumptionScoreInfo : Model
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
    /// 积分数据
    /// </summary>
    [SugarColumn(ColumnName = "score_data")]
    public string ScoreData { get; set; }

    /// <summary>
    /// 签名数据
    /// </summary>
    [SugarColumn(ColumnName = "sign_data")]
    public string SignData { get; set; }

    /// <summary>
    /// 积分说明
    /// </summary>
    [SugarColumn(ColumnName = "score_desc")]
    public string ScoreDesc { get; set; }

    /// <summary>
    /// 错误信息
    /// </summary>
    [SugarColumn(ColumnName = "err_msg")]
    public string ErrMsg { get; set; }
    
    /// <summary>
    /// 交易号
    /// </summary>
    [SugarColumn(ColumnName = "trade_no")]
    public string TradeNo { get; set; }
    
    /// <summary>
    /// 积分小票
    /// </summary>
    [SugarColumn(ColumnName = "voucher_no")]
    public string VoucherNo { get; set; }
    
    /// <summary>
    /// 完整返回数据(json格式)
    /// </summary>
    [SugarColumn(ColumnName = "success_result")]
    public string SuccessResult { get; set; }

    /// <summary>
    /// 错误次数
    /// </summary>
    [SugarColumn(ColumnName = "err_times")]
    public int ErrTimes { get; set; }

    /// <summary>
    /// 同步状态
    /// </summary>
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
}
