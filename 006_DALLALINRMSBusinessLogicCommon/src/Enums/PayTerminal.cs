using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 支付方式可用的支付终端（bi_payment_pattern.pay_terminal，多个以逗号分隔）
/// </summary>
public enum PayTerminal
{
    /// <summary>
    /// 餐厅（POS 结账）
    /// </summary>
    [Description("餐厅")]
    PosSettle = 0,

    /// <summary>
    /// 外卖
    /// </summary>
    [Description("外卖")]
    Takeout = 1,

    /// <summary>
    /// 充值
    /// </summary>
    [Description("充值")]
    Recharge = 2,

    /// <summary>
    /// 其他
    /// </summary>
    [Description("其他")]
    Other = 3,
}
