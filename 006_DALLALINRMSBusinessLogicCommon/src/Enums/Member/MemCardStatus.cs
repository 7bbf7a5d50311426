using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 会员卡状态
/// </summary>
public enum MemCardStatus
{
    /// <summary>
    /// 正常
    /// </summary>
    [Description("正常")]
    正常 = 1,

    /// <summary>
    /// 挂失
    /// </summary>
    [Description("挂失")]
    挂失 = 2,

    /// <summary>
    /// 同 正常
    /// </summary>
    [Description("正常")]
    启用 = 正常,
}
