using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.CrossDish;

/// <summary>
/// 时效类型,用于划菜计时
/// </summary>
public enum CrossTimeoutType
{
    /// <summary>
    /// 安全无提示
    /// </summary>
    [Description("正常")]
    Normal,
    /// <summary>
    /// 普通提示
    /// </summary>
    [Description("一级提醒")]
    Warn1,
    /// <summary>
    /// 用户关注提示
    /// </summary>
    [Description("二级提醒")]
    Warn2,
    /// <summary>
    /// 用户警戒提示
    /// </summary>
    [Description("三级提醒")]
    Warn3
}
