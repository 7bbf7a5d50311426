namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;

/// <summary>
/// 储值档位的赠送设置（覆盖活动档位上的赠送金额与积分）
/// </summary>
public class GiftSettingInfo
{
    /// <summary>
    /// 档位Id
    /// </summary>
    public long TapPositionId { get; set; }

    /// <summary>
    /// 赠送金额（比例档位为百分比）
    /// </summary>
    public decimal GiveAmount { get; set; }

    /// <summary>
    /// 赠送积分（比例档位为百分比）
    /// </summary>
    public decimal GiveScore { get; set; }
}
