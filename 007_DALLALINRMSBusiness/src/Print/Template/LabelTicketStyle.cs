namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 标签行/小票单元格样式
    /// </summary>
    public class LabelTicketStyle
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
        /// 字号（像素，0 为默认 24）
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// 是否加粗：1 是
        /// </summary>
        public int IsBold { get; set; }

        /// <summary>
        /// 是否反白（黑底白字）：1 是
        /// </summary>
        public int IsReverseColor { get; set; }
    }
}
