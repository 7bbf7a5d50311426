using System.ComponentModel;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// MPOS 扫码付款结果错误码（ConsumptionScanPayResult.ErrorCode）：支付成功、需要输密码、支付处理中都为 Ok（0）
/// </summary>
public enum ValueResultCode
{
    /// <summary>
    /// 正常
    /// </summary>
    [Description("正常")]
    Ok = 0,

    /// <summary>
    /// 付款码无效或支付失败，需重新扫码
    /// </summary>
    [Description("付款码无效")]
    BarCodeInvalid = 1,

    /// <summary>
    /// 无法识别的付款码
    /// </summary>
    [Description("不支持的付款码")]
    BarCodeNotSupport = 2,

    /// <summary>
    /// 支付记录不存在
    /// </summary>
    [Description("支付记录不存在")]
    NoBillExist = 3,
}
