namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 权益卡适用范围配置
/// </summary>
public class MemEquitiesCardScopeConfig
{
    /// <summary>
    /// 是否限制售卖数量
    /// </summary>
    public bool IsLimitSaleNum { get; set; }
}
