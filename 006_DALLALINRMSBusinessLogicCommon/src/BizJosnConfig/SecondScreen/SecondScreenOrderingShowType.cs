using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;

/// <summary>
/// 副屏点单时显示方式（副屏方案 ordering_show_type；无处用到数值，按设置页的顺序编号）
/// </summary>
public enum SecondScreenOrderingShowType
{
    /// <summary>
    /// 经典
    /// </summary>
    [Description("经典")]
    Classic = 1,

    /// <summary>
    /// 菜品图片
    /// </summary>
    [Description("菜品图片")]
    Modern = 2,

    /// <summary>
    /// 非收银时显示
    /// </summary>
    [Description("非收银时显示")]
    ScreenSaver = 3,

    /// <summary>
    /// 菜品与轮播图片
    /// </summary>
    [Description("菜品与轮播图片")]
    Transparent = 4,

    /// <summary>
    /// 同 Classic
    /// </summary>
    [Description("经典")]
    隐藏 = Classic,

    /// <summary>
    /// 同 Modern
    /// </summary>
    [Description("菜品图片")]
    显示菜品_样式二 = Modern,

    /// <summary>
    /// 同 ScreenSaver
    /// </summary>
    [Description("非收银时显示")]
    非收银时显示 = ScreenSaver,

    /// <summary>
    /// 同 Transparent
    /// </summary>
    [Description("菜品与轮播图片")]
    显示菜品_轮播图片 = Transparent,
}
