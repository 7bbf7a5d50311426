namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费阶梯收费设置：按顺序逐级收费，超过各级后按超出设置收费或不再收费
/// </summary>
public class ServiceTimeTieredPriceConfig
{
    /// <summary>
    /// 各级（依次的时长与金额）
    /// </summary>
    public List<ServiceTimeFixedConfig> Items { get; set; } = new List<ServiceTimeFixedConfig>();

    /// <summary>
    /// 超过各级后是否继续收费（1 是，0 不再计费）
    /// </summary>
    public int ExceedIsCharge { get; set; }

    /// <summary>
    /// 超过各级后的收费设置
    /// </summary>
    public ServiceTimeExceedChargeConfig ExceedChargeConfig { get; set; }

    /// <summary>
    /// 时段出现循环后的规则（0 持续收费，1 重新收费）
    /// </summary>
    public int CircularRule { get; set; }
}
