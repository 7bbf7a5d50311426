using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: bi_reason（原因/备注）
    /// </summary>
    [SugarTable("bi_reason")]
    public class BiReasonInfo : Model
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
        /// 原因ID
        /// </summary>
        [SugarColumn(ColumnName = "reason_id")]
        public long ReasonId { get; set; }

        /// <summary>
        /// 原因类型
        /// </summary>
        [SugarColumn(ColumnName = "reason_type")]
        public int ReasonType { get; set; }

        /// <summary>
        /// 原因内容
        /// </summary>
        [SugarColumn(ColumnName = "reason_name")]
        public string ReasonName { get; set; }

        /// <summary>
        /// 排序码
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态: 1正常 0删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }

    /// <summary>
    /// 对应表: bi_spec（规格）
    /// </summary>
    [SugarTable("bi_spec")]
    public class BiSpecInfo : Model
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
        /// 规格ID
        /// </summary>
        [SugarColumn(ColumnName = "spec_id")]
        public long SpecId { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        [SugarColumn(ColumnName = "spec_name")]
        public string SpecName { get; set; }

        /// <summary>
        /// 排序码
        /// </summary>
        [SugarColumn(ColumnName = "sort_index")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 状态: 1正常 0删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }

    /// <summary>
    /// 对应表: bi_second_screen_setting_plan（副屏设置方案）
    /// </summary>
    [SugarTable("bi_second_screen_setting_plan")]
    public class BiSecondScreenSettingPlanInfo : Model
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
        /// 方案名称
        /// </summary>
        [SugarColumn(ColumnName = "setting_plan_name")]
        public string SettingPlanName { get; set; }

        /// <summary>
        /// 无订单时展示类型
        /// </summary>
        [SugarColumn(ColumnName = "whitout_order_show_type")]
        public int WhitoutOrderShowType { get; set; }

        /// <summary>
        /// 无订单时展示配置JSON
        /// </summary>
        [SugarColumn(ColumnName = "whitout_order_config")]
        public string WhitoutOrderConfig { get; set; }

        /// <summary>
        /// 点餐中展示类型
        /// </summary>
        [SugarColumn(ColumnName = "ordering_show_type")]
        public int OrderingShowType { get; set; }

        /// <summary>
        /// 点餐中展示配置JSON
        /// </summary>
        [SugarColumn(ColumnName = "ordering_config")]
        public string OrderingConfig { get; set; }

        /// <summary>
        /// 是否启用 1是 0否
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态: 1正常 0删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }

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
