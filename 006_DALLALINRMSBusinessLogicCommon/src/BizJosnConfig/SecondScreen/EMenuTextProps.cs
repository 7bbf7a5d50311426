namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单文字元素属性（文字样式与滤镜）
    /// </summary>
    public class EMenuTextProps
    {
        /// <summary>文字</summary>
        public string Text { get; set; }
        /// <summary>颜色</summary>
        public string Color { get; set; }
        /// <summary>字体</summary>
        public string FontFamily { get; set; }
        /// <summary>字号（像素）</summary>
        public double FontSize { get; set; } = 24;
        /// <summary>字重</summary>
        public string FontWeight { get; set; }
        /// <summary>对齐方式</summary>
        public string TextAlign { get; set; }
        /// <summary>字间距（像素）</summary>
        public double LetterSpacing { get; set; }
        /// <summary>行高</summary>
        public double LineHeight { get; set; }
        /// <summary>模糊（像素）</summary>
        public double Blur { get; set; }
        /// <summary>亮度（1 为原样）</summary>
        public double Brightness { get; set; } = 1;
        /// <summary>对比度（1 为原样）</summary>
        public double Contrast { get; set; } = 1;
        /// <summary>灰度</summary>
        public double Grayscale { get; set; }
        /// <summary>色相旋转（度）</summary>
        public double HueRotate { get; set; }
        /// <summary>反色</summary>
        public double Invert { get; set; }
        /// <summary>饱和度（1 为原样）</summary>
        public double Saturate { get; set; } = 1;
        /// <summary>褐色</summary>
        public double Sepia { get; set; }
    }
}
