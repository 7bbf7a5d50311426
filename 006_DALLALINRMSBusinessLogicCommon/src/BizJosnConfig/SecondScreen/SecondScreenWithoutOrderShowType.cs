using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;

/// <summary>
/// 副屏无订单时显示方式（副屏方案 whitout_order_show_type；按设置页的顺序编号，电子菜单设计页保存的 Carousel 即电子菜单）
/// </summary>
public enum SecondScreenWithoutOrderShowType
{
    /// <summary>
    /// 轮播图片
    /// </summary>
    [Description("轮播图片")]
    CarouselImage = 1,

    /// <summary>
    /// 电子菜单
    /// </summary>
    [Description("电子菜单")]
    EMenu = 2,

    /// <summary>
    /// 同 EMenu（保存电子菜单设计时设为此值，副屏按电子菜单显示）
    /// </summary>
    [Description("电子菜单")]
    Carousel = EMenu,

    /// <summary>
    /// 同 CarouselImage
    /// </summary>
    [Description("轮播图片")]
    不显示日期时间_自动轮播图片 = CarouselImage,
}
