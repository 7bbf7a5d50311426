using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Consumption;
/// <summary>
/// 时间费用方案类型
/// </summary>
public enum TimeChargeType
{
    /// <summary>
    /// 时段计费
    /// </summary>
    [Description("时段收费")]
    TimeRange = 1,
    /// <summary>
    /// 阶梯计费
    /// </summary>
    [Description("阶梯收费")]
    Bench = 2,
    /// <summary>
    /// 包段收费
    /// </summary>
    [Description("包段收费")]
    Package = 3
}
