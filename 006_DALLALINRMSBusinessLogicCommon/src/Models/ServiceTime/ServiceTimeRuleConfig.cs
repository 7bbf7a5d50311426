using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费的时长规则（服务费方案 time_rule 的 json）；时长均为秒
/// </summary>
public class ServiceTimeRuleConfig
{
    /// <summary>
    /// 开始计时规则
    /// </summary>
    public ServiceTimeEnableRule EnableRule { get; set; }

    /// <summary>
    /// 延时计时的延迟时长（秒）
    /// </summary>
    public int TimeDelay { get; set; }

    /// <summary>
    /// 各时段的收费规则
    /// </summary>
    public List<ServiceTimeRuleItem> Items { get; set; } = new List<ServiceTimeRuleItem>();

    /// <summary>
    /// 加收设置
    /// </summary>
    public ServiceTimeAddChargeConfig AddChargeConfig { get; set; }

    /// <summary>
    /// 首个计费段不足该时长（秒）免费，达到后按整个计费段计费
    /// </summary>
    public int FirstChargeFreeTime { get; set; }

    /// <summary>
    /// 后续计费段不足该时长（秒）免费，达到后按整个计费段计费
    /// </summary>
    public int SubChargeFreeTime { get; set; }
}
