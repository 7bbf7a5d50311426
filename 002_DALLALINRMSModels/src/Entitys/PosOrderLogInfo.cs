using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 订单修单日志表
    /// </summary>
    [SugarTable("pos_order_log")]
    public class PosOrderLogInfo : Model
    {
        /// <summary>
        /// 修单记录ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }
        /// <summary>
        /// 组织ID（门店ID）
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 门店代码
        /// </summary>
        [SugarColumn(ColumnName = "shop_code")]
        public string ShopCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [SugarColumn(ColumnName = "shop_name")]
        public string ShopName { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        [SugarColumn(ColumnName = "order_id")]
        public long OrderId { get; set; }
        /// <summary>
        /// 消费ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }
        /// <summary>
        /// 菜品数量
        /// </summary>
        [SugarColumn(ColumnName = "dish_count")]
        public int DishCount { get; set; }
        /// <summary>
        /// 操作终端机ID
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 操作终端机名称
        /// </summary>
        [SugarColumn(ColumnName = "terminal_name")]
        public string TerminalName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [SugarColumn(ColumnName = "remark")]
        public string Remark { get; set; }
        /// <summary>
        /// 是否线上订单: 0: 否 1:是
        /// </summary>
        [SugarColumn(ColumnName = "is_from_online")]
        public int IsFromOnline { get; set; }
        /// <summary>
        /// 关联线上订单单号
        /// </summary>
        [SugarColumn(ColumnName = "ol_order_id")]
        public long OlOrderId { get; set; }
        /// <summary>
        /// 关联线上订单附加信息
        /// </summary>
        [SugarColumn(ColumnName = "ol_order_extra")]
        public string OlOrderExtra { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        [SugarColumn(ColumnName = "member_id")]
        public long MemberId { get; set; }
        /// <summary>
        /// 卡类型ID
        /// </summary>
        [SugarColumn(ColumnName = "card_type")]
        public long CardType { get; set; }
        /// <summary>
        /// 卡类型名称
        /// </summary>
        [SugarColumn(ColumnName = "card_type_name")]
        public string CardTypeName { get; set; }
        /// <summary>
        /// 卡券ID
        /// </summary>
        [SugarColumn(ColumnName = "card_id")]
        public long CardId { get; set; }
        /// <summary>
        /// 卡券号
        /// </summary>
        [SugarColumn(ColumnName = "card_no")]
        public string CardNo { get; set; }
        /// <summary>
        /// 会员/客户姓名
        /// </summary>
        [SugarColumn(ColumnName = "member_name")]
        public string MemberName { get; set; }
        /// <summary>
        /// 会员/客户手机号
        /// </summary>
        [SugarColumn(ColumnName = "member_mobile")]
        public string MemberMobile { get; set; }
        /// <summary>
        /// 会员卡信息
        /// </summary>
        [SugarColumn(ColumnName = "card_extra")]
        public string CardExtra { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建人名称
        /// </summary>
        [SugarColumn(ColumnName = "created_name")]
        public string CreatedName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 授权人ID
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_id")]
        public long AuthorizerId { get; set; }
        /// <summary>
        /// 授权人名称
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_name")]
        public string AuthorizerName { get; set; }
        /// <summary>
        /// 状态标识符, 0: 失效, 1: 有效
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// No defaults are set. Every string property of a new log record is null, numeric fields
        /// are 0 and CreatedOn is DateTime.MinValue until the caller assigns them.
        /// </summary>
        public PosOrderLogInfo()
        {

        }
    }
}
