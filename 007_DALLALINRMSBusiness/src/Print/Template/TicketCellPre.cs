namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 单元格前缀/后缀
    /// </summary>
    public class TicketCellPre
    {
        /// <summary>
        /// 取值字段：打印模型中的属性名（或其 [Description] 说明），为空时打印 Data
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 模拟数据（预览用）
        /// </summary>
        public string SimulatedData { get; set; }
    }
}
