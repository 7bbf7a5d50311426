namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 小票行：单元格横向排列；有子行时，子行按 Field 指定的列表（如菜品明细）逐项重复
    /// </summary>
    public class TicketRow
    {
        /// <summary>
        /// 列表字段：打印模型中列表属性名（子行逐项绑定列表元素），为空时子行只打印一次
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 单元格
        /// </summary>
        public List<TicketCell> Cells { get; set; } = new List<TicketCell>();

        /// <summary>
        /// 子行
        /// </summary>
        public List<TicketRow> ChildRows { get; set; } = new List<TicketRow>();
    }
}
