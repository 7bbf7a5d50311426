namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 标签样式模板：各行按 X/Y 绝对定位
    /// </summary>
    public class LabelTicket : BaseTicket
    {
        /// <summary>
        /// 标签行
        /// </summary>
        public List<LabelTicketRow> Rows { get; set; } = new List<LabelTicketRow>();
    }
}
