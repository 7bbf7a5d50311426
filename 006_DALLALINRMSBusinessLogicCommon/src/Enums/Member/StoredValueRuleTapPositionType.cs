using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 储值规则档位类型
/// </summary>
public enum StoredValueRuleTapPositionType
{
    /// <summary>
    /// 固定档位
    /// </summary>
    [Description("固定档位")]
    PhysicalTap = 1,

    /// <summary>
    /// 比例档位
    /// </summary>
    [Description("比例档位")]
    RatioTap = 2,

    /// <summary>
    /// 每满百
    /// </summary>
    [Description("每满百")]
    DepositHundred = 3,

    /// <summary>
    /// 返利
    /// </summary>
    [Description("返利")]
    BackRebate = 4,
}
