using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 会员订单（购卡、购券包）的来源，值同 TerminalType
/// </summary>
public enum MemberOrderSource
{
    /// <summary>
    /// POS
    /// </summary>
    [Description("POS")]
    POS = TerminalType.POS,

    /// <summary>
    /// 扫码点餐
    /// </summary>
    [Description("扫码点餐")]
    ScanOrder = TerminalType.QRCodeOrderPos,
}
