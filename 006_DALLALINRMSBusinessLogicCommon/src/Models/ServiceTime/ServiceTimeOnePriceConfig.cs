namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 计时服务费一口价设置
/// </summary>
public class ServiceTimeOnePriceConfig
{
    /// <summary>
    /// 收费金额
    /// </summary>
    public decimal Amount { get; set; }
}
