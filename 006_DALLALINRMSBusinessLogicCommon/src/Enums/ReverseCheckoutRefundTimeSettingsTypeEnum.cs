using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 反结账时间限制的单位
/// </summary>
public enum ReverseCheckoutRefundTimeSettingsTypeEnum
{
    /// <summary>
    /// 小时
    /// </summary>
    [Description("时")]
    时 = 1,

    /// <summary>
    /// 天
    /// </summary>
    [Description("天")]
    天 = 2,
}
