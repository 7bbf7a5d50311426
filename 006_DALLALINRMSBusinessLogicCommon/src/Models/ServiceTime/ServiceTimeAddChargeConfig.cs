namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费加收设置：在指定时段内另按单价加收
/// </summary>
public class ServiceTimeAddChargeConfig
{
    /// <summary>
    /// 是否加收（1 是）
    /// </summary>
    public int IsAddCharge { get; set; }

    /// <summary>
    /// 加收计费段不足该时长（秒）免费，达到后按整个计费段计费
    /// </summary>
    public int TimeDelay { get; set; }

    /// <summary>
    /// 加收时段
    /// </summary>
    public List<ServiceTimeAddChargeItem> Items { get; set; } = new List<ServiceTimeAddChargeItem>();
}
