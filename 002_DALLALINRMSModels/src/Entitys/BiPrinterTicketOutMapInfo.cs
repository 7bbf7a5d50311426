using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 打印机与出品方案映射
    /// </summary>
    [SugarTable("bi_printer_ticket_out_map")]
    public class BiPrinterTicketOutMapInfo : Model
    {
        /// <summary>
        /// Id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 组织机构Id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 打印机Id
        /// </summary>
        [SugarColumn(ColumnName = "printer_id")]
        public long PrinterId { get; set; }

        /// <summary>
        /// 出品方案Id
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_id")]
        public long TicketOutId { get; set; }
    }
}
