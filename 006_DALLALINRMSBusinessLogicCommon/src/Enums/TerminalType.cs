using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 终端类型（单据、预订、充值等记录的来源终端）
/// </summary>
public enum TerminalType
{
    /// <summary>
    /// POS收银台(台卡机)
    /// </summary>
    [Description("POS")]
    POS = 1,

    /// <summary>
    /// PC/网站后台
    /// </summary>
    [Description("Web后台")]
    Admin = 2,

    /// <summary>
    /// 扫码点餐
    /// </summary>
    [Description("扫码点餐")]
    QRCodeOrderPos = 3,

    /// <summary>
    /// Windows收银主机
    /// </summary>
    [Description("Windows收银")]
    WindowsPosMain = 4,

    /// <summary>
    /// 门店本地服务
    /// </summary>
    [Description("本地服务")]
    WinService = 5,

    /// <summary>
    /// 手持点餐机
    /// </summary>
    [Description("MPOS")]
    MPOS = 6,

    /// <summary>
    /// 安卓终端
    /// </summary>
    [Description("安卓")]
    Android = 7,

    /// <summary>
    /// 云端服务
    /// </summary>
    [Description("云端服务")]
    云端服务 = 8,

    /// <summary>
    /// 同 POS
    /// </summary>
    [Description("POS")]
    Pos = POS,

    /// <summary>
    /// 同 POS（会员业务的收银来源）
    /// </summary>
    [Description("POS")]
    PosMember = POS,

    /// <summary>
    /// 同 POS
    /// </summary>
    [Description("POS")]
    pos = POS,

    /// <summary>
    /// 同 QRCodeOrderPos
    /// </summary>
    [Description("扫码点餐")]
    App = QRCodeOrderPos,
}
