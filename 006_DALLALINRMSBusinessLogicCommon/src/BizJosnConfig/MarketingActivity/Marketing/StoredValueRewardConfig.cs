using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;

/// <summary>
/// 储值活动奖励配置
/// </summary>
public partial class StoredValueRewardConfig
{
    /// <summary>
    /// 档位类型
    /// </summary>
    public StoredValueRuleTapPositionType TapPositionType { get; set; }

    /// <summary>
    /// 储值档位
    /// </summary>
    public List<StoredValueRuleFixedTapPosition> FixedTapPositions { get; set; } = new List<StoredValueRuleFixedTapPosition>();
}
