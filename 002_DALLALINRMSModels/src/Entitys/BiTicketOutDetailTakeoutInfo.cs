using DALLALIN.RMS.BusinessLogicCommon;
using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Maps one takeout rule row of a ticket printing plan. DataType picks the rule kind: 1
    /// channel, 2 payment, 3 order type, 4 order source. DataId holds that kind's identifier.
    /// Unlike BiTicketOutDetailInfo, DataId here is a string, not a long, so values must not be
    /// parsed as numbers without checking the type first. The audit columns (created, modified,
    /// status code) are stored on every row, so updates should set ModifiedBy and ModifiedOn too.
    /// Id is the primary key, not TicketOutId plus DataType.
    /// </summary>
    [SugarTable("bi_ticket_out_detail_takeout")]
    public class BiTicketOutDetailTakeoutInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 出票方案ID
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_id")]
        public long TicketOutId { get; set; }
        /// <summary>
        /// 商户
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 方案设置类型(1渠道 2 支付 3订单类型 4订单来源)
        /// </summary>
        [SugarColumn(ColumnName = "data_type")]
        public int DataType { get; set; }
        /// <summary>
        /// 方案设置类型对应ID
        /// </summary>
        [SugarColumn(ColumnName = "data_id")]
        public string DataId { get; set; }
        /// <summary>
        /// 创建来源
        /// </summary>
        [SugarColumn(ColumnName = "created_source")]
        public int CreatedSource { get; set; }
        /// <summary>
        /// 创建商户ID
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// 状态代码
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
