using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 反结账时间限制
/// </summary>
public enum ReverseCheckoutRefundTimeLimitEnum
{
    /// <summary>
    /// 限制结账后可反结账的时间
    /// </summary>
    [Description("限制时间")]
    Limit = 1,

    /// <summary>
    /// 不允许跨营业日反结账
    /// </summary>
    [Description("不允许跨营业日")]
    NotAllowCrossDay = 2,
}
