/*
 * Maps one row of bi_ticket_out_detail through SqlSugar attributes. Each row links a ticket-out
 * scheme (TicketOutId) to one setting for a merchant (OrgId); DataType says what kind of setting
 * it is, and DataId holds that setting's id.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Unlike the takeout detail entity, DataId here is a long rather than a string, and there are
    /// no audit or status columns.
    /// </summary>
    [SugarTable("bi_ticket_out_detail")]
    public class BiTicketOutDetailInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 出品方案ID
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_id")]
        public long TicketOutId { get; set; }
        /// <summary>
        /// 商户
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 方案设置类型
        /// </summary>
        [SugarColumn(ColumnName = "data_type")]
        public int DataType { get; set; }
        /// <summary>
        /// 方案设置类型对应ID
        /// </summary>
        [SugarColumn(ColumnName = "data_id")]
        public long DataId { get; set; }
    }
}
