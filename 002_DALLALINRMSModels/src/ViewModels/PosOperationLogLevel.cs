namespace DALLALIN.RMS.Models.ViewModels;

/// <summary>
/// 操作日志级别
/// </summary>
public enum PosOperationLogLevel
{
    /// <summary>
    /// 不记录
    /// </summary>
    None = 0,
    /// <summary>
    /// 只记录单品
    /// </summary>
    Item = 1,
    /// <summary>
    /// 记录订单
    /// </summary>
    Order = 2,
    /// <summary>
    /// 记录消费单 和 单品
    /// </summary>
    Consumption = 3
}
