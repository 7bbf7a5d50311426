namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 小票单元格
    /// </summary>
    public class TicketCell
    {
        /// <summary>
        /// 单元格类型
        /// </summary>
        public TicketCellType CellType { get; set; }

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
        public List<TicketCellPre> Pres { get; set; } = new List<TicketCellPre>();

        /// <summary>
        /// 后缀
        /// </summary>
        public List<TicketCellPre> Suffixs { get; set; } = new List<TicketCellPre>();

        /// <summary>
        /// 宽度占比（行内各单元格按占比分配纸宽，0 视为 1）
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 高度（点；图片、条码、二维码用，0 为默认）
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImgUrl { get; set; }

        /// <summary>
        /// 样式
        /// </summary>
        public LabelTicketStyle Style { get; set; } = new LabelTicketStyle();
    }
}
