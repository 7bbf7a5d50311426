namespace DALLALIN.RMS.Print.Tool
{
    /// <summary>
    /// 一行打印数据：位置、样式与要打印的内容
    /// </summary>
    public class LabelPrintRowData
    {
        /// <summary>
        /// 对齐：0 左，1 居中，2 右
        /// </summary>
        public int Align { get; set; }

        /// <summary>
        /// 字体颜色（#RRGGBB，空为黑色）
        /// </summary>
        public string FontColor { get; set; }

        /// <summary>
        /// 字号（像素，0 为默认）
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// 是否加粗：1 是
        /// </summary>
        public int IsBold { get; set; }

        /// <summary>
        /// 是否反白：1 是
        /// </summary>
        public int IsReverseColor { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImgUrl { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 横坐标（点）
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// 纵坐标（点）
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// 高（点）
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 宽（点）
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 是否图片
        /// </summary>
        public bool IsImage { get; set; }

        /// <summary>
        /// 是否条形码
        /// </summary>
        public bool IsBarcode { get; set; }

        /// <summary>
        /// 是否二维码
        /// </summary>
        public bool IsQrcode { get; set; }

        /// <summary>
        /// 打印位置：0 顶部，1 垂直居中，2 底部
        /// </summary>
        public int PrintLocation { get; set; }

        /// <summary>
        /// 超出宽度：0 换行，1 截断
        /// </summary>
        public int ExceedWidth { get; set; }

        /// <summary>
        /// 数据（图片/条码/二维码的内容）
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 打印文字（标题、前缀与数据拼好的）
        /// </summary>
        public string PrintText { get; set; }
    }
}
