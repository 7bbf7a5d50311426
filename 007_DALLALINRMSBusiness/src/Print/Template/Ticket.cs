namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 小票样式模板：自上而下的行，每行若干单元格
    /// </summary>
    public class Ticket : BaseTicket
    {
        /// <summary>
        /// 小票行
        /// </summary>
        public List<TicketRow> Rows { get; set; } = new List<TicketRow>();
    }
}
