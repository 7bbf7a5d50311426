using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费一个时段的收费规则
/// </summary>
public class ServiceTimeRuleItem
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
    /// 收费方式
    /// </summary>
    public ServiceTimeChargeType ChargeType { get; set; }

    /// <summary>
    /// 一口价设置
    /// </summary>
    public ServiceTimeOnePriceConfig TimeOnePriceConfig { get; set; }

    /// <summary>
    /// 固定单价设置
    /// </summary>
    public ServiceTimeFixedConfig TimeFixedConfig { get; set; }

    /// <summary>
    /// 阶梯收费设置
    /// </summary>
    public ServiceTimeTieredPriceConfig TieredPriceConfig { get; set; }
}
