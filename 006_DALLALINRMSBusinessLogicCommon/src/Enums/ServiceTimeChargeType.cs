using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 计时服务费时段的收费方式
/// </summary>
public enum ServiceTimeChargeType
{
    /// <summary>
    /// 一口价
    /// </summary>
    [Description("一口价")]
    OnePrice = 1,

    /// <summary>
    /// 固定单价（每计费段收固定金额）
    /// </summary>
    [Description("固定单价")]
    Fixed = 2,

    /// <summary>
    /// 阶梯收费
    /// </summary>
    [Description("阶梯收费")]
    Tiered = 3,
}
