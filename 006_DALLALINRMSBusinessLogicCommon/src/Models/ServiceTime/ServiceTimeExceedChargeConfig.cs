namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 阶梯收费超过各级后的收费设置
/// </summary>
public class ServiceTimeExceedChargeConfig
{
    /// <summary>
    /// 超出部分按固定单价收费
    /// </summary>
    public ServiceTimeFixedConfig TimeFixedConfig { get; set; }
}
