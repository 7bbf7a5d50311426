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
    PosSettle = 100,
}
