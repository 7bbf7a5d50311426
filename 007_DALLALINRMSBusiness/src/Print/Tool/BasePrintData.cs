namespace DALLALIN.RMS.Print.Tool
{
    /// <summary>
    /// 模板与打印模型合成后的打印数据：画布大小（点）及按坐标排好的各行
    /// </summary>
    public class BasePrintData
    {
        /// <summary>
        /// 画布宽（点）
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 画布高（点）
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 各行（已定位）
        /// </summary>
        public List<LabelPrintRowData> Rows { get; set; } = new List<LabelPrintRowData>();
    }
}
