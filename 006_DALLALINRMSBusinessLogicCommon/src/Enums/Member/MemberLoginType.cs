using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 会员登录方式
/// </summary>
public enum MemberLoginType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 卡号查询
    /// </summary>
    [Description("卡号查询")]
    Card = 1,

    /// <summary>
    /// 手机号查询
    /// </summary>
    [Description("手机号查询")]
    Mobile = 2,

    /// <summary>
    /// 授权码查询
    /// </summary>
    [Description("授权码查询")]
    Auth = 3,

    /// <summary>
    /// 手动输入
    /// </summary>
    [Description("手动输入")]
    Input = 4,

    /// <summary>
    /// 读卡
    /// </summary>
    [Description("读卡")]
    CPU = 5,

    /// <summary>
    /// 微信会员卡
    /// </summary>
    [Description("微信会员卡")]
    WxpayCard = 6,

    /// <summary>
    /// 小程序码
    /// </summary>
    [Description("小程序码")]
    SmallCoupon = 7,

    /// <summary>
    /// 刷脸
    /// </summary>
    [Description("刷脸")]
    ScannedFaceNumberToValidate = 8,

    /// <summary>
    /// 免密
    /// </summary>
    [Description("免密")]
    WithoutCheckPassword = 9,

    /// <summary>
    /// 充值
    /// </summary>
    [Description("充值")]
    Charge = 10,

    /// <summary>
    /// 同 CPU
    /// </summary>
    [Description("读卡")]
    读卡登录 = CPU,

    /// <summary>
    /// 同 Input
    /// </summary>
    [Description("手动输入")]
    账号登录 = Input,
}
