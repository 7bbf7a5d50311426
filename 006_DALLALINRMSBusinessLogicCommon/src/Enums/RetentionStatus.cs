using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 是否标记（如订单修复 is_order_repair：1 是）
/// </summary>
public enum RetentionStatus
{
    /// <summary>
    /// 是
    /// </summary>
    [Description("是")]
    YES = 1,
}
