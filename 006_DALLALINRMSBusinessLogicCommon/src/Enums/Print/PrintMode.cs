using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印模式
/// </summary>
public enum PrintMode
{
    /// <summary>
    /// 默认
    /// </summary>
    [Description("默认")]
    Default = 0,

    /// <summary>
    /// 位图
    /// </summary>
    [Description("位图")]
    Bitmap = 1,
}
