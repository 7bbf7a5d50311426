namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单画布上的一个元素（位置、尺寸、样式及各类型的属性）
    /// </summary>
    public class EMenuElementData
    {
        /// <summary>元素标识</summary>
        public string Id { get; set; }
        /// <summary>元素类型</summary>
        public EMenuElementType Type { get; set; }
        /// <summary>左边距（像素）</summary>
        public double Left { get; set; }
        /// <summary>上边距（像素）</summary>
        public double Top { get; set; }
        /// <summary>宽度（像素）</summary>
        public double Width { get; set; }
        /// <summary>高度（像素）</summary>
        public double Height { get; set; }
        /// <summary>旋转角度（度）</summary>
        public double Rotate { get; set; }
        /// <summary>层级</summary>
        public int ZIndex { get; set; }
        /// <summary>不透明度（0..1）</summary>
        public double Opacity { get; set; } = 1;
        /// <summary>边框（如 "2px solid red"，无边框为空）</summary>
        public string Border { get; set; }
        /// <summary>圆角（像素）</summary>
        public double BorderRadius { get; set; }
        /// <summary>背景颜色</summary>
        public string BackgroundColor { get; set; }
        /// <summary>文字元素属性</summary>
        public EMenuTextProps TextProps { get; set; }
        /// <summary>菜品列表元素属性</summary>
        public EMenuDishListProps DishListProps { get; set; }
        /// <summary>轮播图元素属性</summary>
        public EMenuCarouselProps CarouselProps { get; set; }
        /// <summary>图片元素属性</summary>
        public EMenuImageProps ImageProps { get; set; }
    }
}
