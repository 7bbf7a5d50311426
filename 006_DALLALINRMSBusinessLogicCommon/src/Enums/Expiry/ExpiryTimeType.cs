using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;

/// <summary>
/// 效期时间方式（描述为时间单位，拼在时长之后显示，如“3天”）
/// </summary>
public enum ExpiryTimeType
{
    /// <summary>
    /// 小时
    /// </summary>
    [Description("小时")]
    Hour = 1,

    /// <summary>
    /// 天
    /// </summary>
    [Description("天")]
    Day = 2,

    /// <summary>
    /// 个月
    /// </summary>
    [Description("个月")]
    Month = 3,

    /// <summary>
    /// 年
    /// </summary>
    [Description("年")]
    Year = 4,

    /// <summary>
    /// 分钟
    /// </summary>
    [Description("分钟")]
    Minute = 5,

    /// <summary>
    /// 指定时间
    /// </summary>
    [Description("指定时间")]
    SpecificTime = 6,
}
