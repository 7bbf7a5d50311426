/*
 * SqlSugar entity for bm_dish_time_menu_detail_published. Each row is one priced line of a
 * published time-based menu scheme, naming a dish and spec with its sale price and position. It
 * points back to its scheme by DishTimeMenuId, the same column held by
 * BmDishTimeMenuPublishedInfo, and to a detail record by DishTimeMenuDetailId.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// DishPrice is a decimal, so amounts such as 12.50 are kept exactly. ExtraConfigJson is raw
    /// text that this class neither parses nor validates.
    /// </summary>
    [SugarTable("bm_dish_time_menu_detail_published")]
    public class BmDishTimeMenuDetailPublishedInfo : Model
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
        /// 菜谱方案明细ID
        /// </summary>
        [SugarColumn(ColumnName = "dish_time_menu_detail_id")]
        public long DishTimeMenuDetailId { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        [SugarColumn(ColumnName = "dish_id")]
        public long DishId { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        [SugarColumn(ColumnName = "spec_id")]
        public long SpecId { get; set; }
        /// <summary>
        /// 售价
        /// </summary>
        [SugarColumn(ColumnName = "dish_price")]
        public decimal DishPrice { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }
        /// <summary>
        /// 信息备注扩展JSON
        /// </summary>
        [SugarColumn(ColumnName = "extra_config_json")]
        public string ExtraConfigJson { get; set; }
    }
}
