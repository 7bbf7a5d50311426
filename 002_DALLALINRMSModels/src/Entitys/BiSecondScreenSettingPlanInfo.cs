using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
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
}
