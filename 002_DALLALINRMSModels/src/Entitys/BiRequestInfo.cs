using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 菜品做法/加料项目
    /// </summary>
    [SugarTable("bi_request")]
    public class BiRequestInfo : Model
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
        /// 做法Id
        /// </summary>
        [SugarColumn(ColumnName = "request_id")]
        public long RequestId { get; set; }

        /// <summary>
        /// 做法类别Id
        /// </summary>
        [SugarColumn(ColumnName = "request_type_id")]
        public long RequestTypeId { get; set; }

        /// <summary>
        /// 做法名称
        /// </summary>
        [SugarColumn(ColumnName = "request_name")]
        public string RequestName { get; set; }

        /// <summary>
        /// 打印名称
        /// </summary>
        [SugarColumn(ColumnName = "print_name")]
        public string PrintName { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        [SugarColumn(ColumnName = "mnemonic_code")]
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 项目类型（0做法，其他为加料）
        /// </summary>
        [SugarColumn(ColumnName = "request_type")]
        public int RequestType { get; set; }

        /// <summary>
        /// 加价
        /// </summary>
        [SugarColumn(ColumnName = "request_price")]
        public decimal RequestPrice { get; set; }

        /// <summary>
        /// 加价方式
        /// </summary>
        [SugarColumn(ColumnName = "request_price_type")]
        public int RequestPriceType { get; set; }

        /// <summary>
        /// 数量是否随菜品变化（0-否 1-是）
        /// </summary>
        [SugarColumn(ColumnName = "is_modify_num_with_dish")]
        public int IsModifyNumWithDish { get; set; }

        /// <summary>
        /// 出品方案Id
        /// </summary>
        [SugarColumn(ColumnName = "ticket_out_id")]
        public long TicketOutId { get; set; }

        /// <summary>
        /// 加料对应的菜品Id
        /// </summary>
        [SugarColumn(ColumnName = "feeding_dish_id")]
        public long FeedingDishId { get; set; }

        /// <summary>
        /// 加料对应的规格Id
        /// </summary>
        [SugarColumn(ColumnName = "feeding_spec_id")]
        public long FeedingSpecId { get; set; }

        /// <summary>
        /// 做法金额（点菜时计算，不入库）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public decimal RequestAmount { get; set; }
    }
}
