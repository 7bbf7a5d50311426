using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

/// <summary>
/// 挂账校验方式
/// </summary>
public enum CreditCheckType
{
    /// <summary>
    /// 数字密码
    /// </summary>
    [Description("数字密码")]
    数字密码 = 1,

    /// <summary>
    /// 短信验证码
    /// </summary>
    [Description("短信验证码")]
    短信验证码 = 2,
}
