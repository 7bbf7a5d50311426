using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;

/// <summary>
/// 副屏无订单时显示方式（副屏方案 whitout_order_show_type；无处用到数值，按设置页的顺序编号）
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
    /// 同 CarouselImage
    /// </summary>
    [Description("轮播图片")]
    Carousel = CarouselImage,

    /// <summary>
    /// 同 CarouselImage
    /// </summary>
    [Description("轮播图片")]
    不显示日期时间_自动轮播图片 = CarouselImage,
}
