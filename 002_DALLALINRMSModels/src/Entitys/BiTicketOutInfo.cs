using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Maps a kitchen ticket printing plan. Id is the table's primary key, while TicketOutId is a
    /// separate plan identifier. Child rows in the detail and takeout tables carry a TicketOutId,
    /// so keep the two apart when joining. Most yes/no flags use 1 for yes and 2 for no, not 0 and
    /// 1, so a default int of 0 matches neither. TicketOutType is 1 for ticket mode and 2 for the
    /// other split mode. DishSortType is 1 for order time and 2 for station order. OrderTypeList,
    /// OrderSourceList and RelatedTicketListJson are plain strings, and their format is left to the
    /// code that reads them. DishMerge and DishMappingType carry no listed values here.
    /// </summary>
    [SugarTable("bi_ticket_out")]
    public partial class BiTicketOutInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 商户
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 出品方案ID
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_id")]
        public long TicketOutId { get; set; }
        /// <summary>
        /// 出品方案名称
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_name")]
        public string TicketOutName { get; set; }
        /// <summary>
        /// 分单类型：1 小票模式 2 膳道模式
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_type")]
        public DALLALIN.RMS.BusinessLogicCommon.Enums.RomTicketOutType TicketOutType { get; set; }
        /// <summary>
        /// 订单类型List
        /// </summary>
        [SugarColumn(ColumnName = "order_type_list")]
        public string OrderTypeList { get; set; }
        /// <summary>
        /// 订单来源List
        /// </summary>
        [SugarColumn(ColumnName = "order_source_list")]
        public string OrderSourceList { get; set; }
        /// <summary>
        /// 菜品排序方式：1 点菜时间顺序 2 出品站点有序
        /// </summary>
        [SugarColumn(ColumnName = "dish_sort_type")]
        public int DishSortType { get; set; }
        /// <summary>
        /// 方案合并
        /// </summary>
        [SugarColumn(ColumnName = "dish_merge")]
        public int DishMerge { get; set; }
        /// <summary>
        /// 是否关联终端：1 是 2 否
        /// </summary>
        [SugarColumn(ColumnName = "related_terminal")]
        public int RelatedTerminal { get; set; }
        /// <summary>
        /// 是否绑定餐桌 1 是 2 否
        /// </summary>
        [SugarColumn(ColumnName = "related_dining_table")]
        public int RelatedDiningTable { get; set; }
        /// <summary>
        /// 配菜出品方式
        /// </summary>
        [SugarColumn(ColumnName = "dish_mapping_type")]
        public int DishMappingType { get; set; }
        /// <summary>
        /// 打印配菜别名 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_print_dish_alias")]
        public int IsPrintDishAlias { get; set; }
        /// <summary>
        /// 打印菜谱沽清状态 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_print_net_dish")]
        public int IsPrintNetDish { get; set; }
        /// <summary>
        /// 关联小票
        /// </summary>
        [SugarColumn(ColumnName = "related_ticket_list_json")]
        public string RelatedTicketListJson { get; set; }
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
