namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费的计费段：每 DurationUnit 秒收 PriceUnit 元（固定单价，或阶梯中的一级）
/// </summary>
public class ServiceTimeFixedConfig
{
    /// <summary>
    /// 计费段时长（秒）
    /// </summary>
    public int DurationUnit { get; set; }

    /// <summary>
    /// 每个计费段的金额
    /// </summary>
    public decimal PriceUnit { get; set; }
}
