using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单筛选的押金条件（0 为不筛选）
/// </summary>
public enum IsDeposit
{
    /// <summary>
    /// 订单有押金
    /// </summary>
    [Description("订单有押金")]
    wDeposit = 1,

    /// <summary>
    /// 订单无押金
    /// </summary>
    [Description("订单无押金")]
    wuDeposit = 2,
}
