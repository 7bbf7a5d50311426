using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// Maps a published time-based menu, the copy that carries a publish state. Id is the primary
    /// key, and DishTimeMenuId is the menu identifier that detail rows use. Yes/no fields use 1 for
    /// yes and 2 for no, so a fresh object with 0 matches neither. SellBeginDate and SellEndDate
    /// are full DateTime values, with no time zone stored. SellWeeks, SellDays, SellTimespans and
    /// SellSaleChannels are free-format strings. An empty string should not be taken to mean all.
    /// IsAllSellDays decides whether SellDays is read at all. The column name dish_time_menu_serail
    /// and the property DishTimeMenuSerail must keep that exact spelling to match the table.
    /// PublishedStatus, PublishedBy and PublishedOn record publication separately from IsEnable, so
    /// a menu can be published yet disabled.
    /// </summary>
    [SugarTable("bm_dish_time_menu_published")]
    public class BmDishTimeMenuPublishedInfo : Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 商户ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 方案ID
        /// </summary>
        [SugarColumn(ColumnName = "dish_time_menu_id")]
        public long DishTimeMenuId { get; set; }
        /// <summary>
        /// 方案编码
        /// </summary>
        [SugarColumn(ColumnName = "dish_time_menu_serail")]
        public string DishTimeMenuSerail { get; set; }
        /// <summary>
        /// 方案名称
        /// </summary>
        [SugarColumn(ColumnName = "dish_time_menu_name")]
        public string DishTimeMenuName { get; set; }
        /// <summary>
        /// 状态是否启用 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }
        /// <summary>
        /// 自定义售价示范 1是 2 否
        /// </summary>
        [SugarColumn(ColumnName = "is_custom_price")]
        public int IsCustomPrice { get; set; }
        /// <summary>
        /// 售卖起始时间
        /// </summary>
        [SugarColumn(ColumnName = "sell_begin_date")]
        public DateTime SellBeginDate { get; set; }
        /// <summary>
        /// 售卖结束时间
        /// </summary>
        [SugarColumn(ColumnName = "sell_end_date")]
        public DateTime SellEndDate { get; set; }
        /// <summary>
        /// 售卖周
        /// </summary>
        [SugarColumn(ColumnName = "sell_weeks")]
        public string SellWeeks { get; set; }
        /// <summary>
        /// 全销售日 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_all_sell_days")]
        public int IsAllSellDays { get; set; }
        /// <summary>
        /// 售卖日
        /// </summary>
        [SugarColumn(ColumnName = "sell_days")]
        public string SellDays { get; set; }
        /// <summary>
        /// 售卖时间段
        /// </summary>
        [SugarColumn(ColumnName = "sell_timespans")]
        public string SellTimespans { get; set; }
        /// <summary>
        /// 购买渠道
        /// </summary>
        [SugarColumn(ColumnName = "sell_sale_channels")]
        public string SellSaleChannels { get; set; }
        /// <summary>
        /// 信息备注扩展JSON
        /// </summary>
        [SugarColumn(ColumnName = "extra_config_json")]
        public string ExtraConfigJson { get; set; }
        /// <summary>
        /// 备注描述
        /// </summary>
        [SugarColumn(ColumnName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }
        /// <summary>
        /// 发布状态 1 是 2 否
        /// </summary>
        [SugarColumn(ColumnName = "published_status")]
        public int PublishedStatus { get; set; }
        /// <summary>
        /// 发布人
        /// </summary>
        [SugarColumn(ColumnName = "published_by")]
        public long PublishedBy { get; set; }
        /// <summary>
        /// 发布时间
        /// </summary>
        [SugarColumn(ColumnName = "published_on")]
        public DateTime PublishedOn { get; set; }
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
