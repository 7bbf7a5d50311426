using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;

/// <summary>
/// 储值活动奖励配置
/// </summary>
public class StoredValueRewardConfig
{
    /// <summary>
    /// 档位类型
    /// </summary>
    public StoredValueRuleTapPositionType TapPositionType { get; set; }
}
