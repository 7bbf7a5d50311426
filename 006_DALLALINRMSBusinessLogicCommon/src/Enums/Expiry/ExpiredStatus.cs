using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;

/// <summary>
/// 物料效期状态（效期报表的状态选项）
/// </summary>
public enum ExpiredStatus
{
    /// <summary>
    /// 开封启用中（未过期）
    /// </summary>
    [Description("开封启用中")]
    UnExpired = 1,

    /// <summary>
    /// 即将过期
    /// </summary>
    [Description("即将过期")]
    WillExpire = 2,

    /// <summary>
    /// 已过期
    /// </summary>
    [Description("已过期")]
    Expired = 3,
}
