namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费的一个加收时段：时段内每 DurationUnit 秒加收 PriceUnit 元
/// </summary>
public class ServiceTimeAddChargeItem
{
    /// <summary>
    /// 时段开始（HH:mm）
    /// </summary>
    public string BeginTime { get; set; }

    /// <summary>
    /// 时段结束（HH:mm，不大于开始时为跨天）
    /// </summary>
    public string EndTime { get; set; }

    /// <summary>
    /// 计费段时长（秒）
    /// </summary>
    public int DurationUnit { get; set; }

    /// <summary>
    /// 每个计费段的金额
    /// </summary>
    public decimal PriceUnit { get; set; }
}
