namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 标签行（文字、图片、Logo、条码、二维码）
    /// </summary>
    public class LabelTicketRow
    {
        /// <summary>
        /// 行类型
        /// </summary>
        public LabelTicketRowType RowType { get; set; }

        /// <summary>
        /// 取值字段：打印模型中的属性名（或其 [Description] 说明），为空时打印 Data
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 是否隐藏标题：0 标题打印在数据前面，其他只打印数据
        /// </summary>
        public int IsVisibleTitle { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 模拟数据（预览用）
        /// </summary>
        public string SimulatedData { get; set; }

        /// <summary>
        /// 前缀
        /// </summary>
        public List<LabelTicketRowPre> Pres { get; set; } = new List<LabelTicketRowPre>();

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImgUrl { get; set; }

        /// <summary>
        /// 横坐标（点）
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// 纵坐标（点）
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// 宽（点）
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 高（点）
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 打印位置：0 行内，1 行高内垂直居中，2 行底
        /// </summary>
        public int PrintLocation { get; set; }

        /// <summary>
        /// 超出宽度：0 换行，1 截断
        /// </summary>
        public int ExceedWidth { get; set; }

        /// <summary>
        /// 样式
        /// </summary>
        public LabelTicketStyle Style { get; set; } = new LabelTicketStyle();
    }
}
