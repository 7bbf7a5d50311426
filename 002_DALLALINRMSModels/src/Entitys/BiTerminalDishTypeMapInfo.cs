using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: bi_terminal_dish_type_map（终端绑定的菜品分类，绑定后终端只显示这些分类）
    /// </summary>
    [SugarTable("bi_terminal_dish_type_map")]
    public class BiTerminalDishTypeMapInfo : Model
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 网络节点ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 终端ID
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }

        /// <summary>
        /// 菜品分类ID
        /// </summary>
        [SugarColumn(ColumnName = "dish_type_id")]
        public long DishTypeId { get; set; }

        /// <summary>
        /// 状态: 1正常 0删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
