using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 消费单支付记录状态（pos_consumption_pay.pay_status，与 PayStatus 同值）
/// </summary>
public enum ConsumptionPayStatus
{
    /// <summary>
    /// 未生效：已建支付记录、尚未付款（同 PayStatus.Conformed），对终端显示为未支付
    /// </summary>
    [Description("未生效")]
    Invalid = (int)PayStatus.Conformed,

    /// <summary>
    /// 支付失败（同 PayStatus.Fail）
    /// </summary>
    [Description("支付失败")]
    Fail = (int)PayStatus.Fail,
}
