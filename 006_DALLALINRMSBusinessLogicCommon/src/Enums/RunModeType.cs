using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// POS 运行模式（本地配置 RunMode，值同 Models.Enums.RunMode）
/// </summary>
public enum RunModeType
{
    /// <summary>
    /// 正餐
    /// </summary>
    [Description("正餐")]
    Restaurant = 1,

    /// <summary>
    /// 快餐
    /// </summary>
    [Description("快餐")]
    Snack = 2,

    /// <summary>
    /// 菜单
    /// </summary>
    [Description("菜单")]
    Menu = 3,
}
