using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;

/// <summary>
/// 电子菜单元素类型（无处用到数值，按设计页添加元素的顺序编号）
/// </summary>
public enum EMenuElementType
{
    /// <summary>
    /// 轮播图
    /// </summary>
    [Description("轮播图")]
    Carousel = 1,

    /// <summary>
    /// 图片
    /// </summary>
    [Description("图片")]
    Image = 2,

    /// <summary>
    /// 文字
    /// </summary>
    [Description("文字")]
    Text = 3,

    /// <summary>
    /// 菜品列表
    /// </summary>
    [Description("菜品列表")]
    DishList = 4,

    /// <summary>
    /// 同 Image
    /// </summary>
    [Description("图片")]
    SingleImage = Image,
}
