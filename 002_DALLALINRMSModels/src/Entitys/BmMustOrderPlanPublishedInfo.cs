using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    [SugarTable("bm_must_order_plan_published")]
    public class BmMustOrderPlanPublishedInfo : Model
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
        [SugarColumn(ColumnName = "plan_id")]
        public long PlanId { get; set; }
        /// <summary>
        /// 方案编码
        /// </summary>
        [SugarColumn(ColumnName = "plan_serial")]
        public string PlanSerial { get; set; }
        /// <summary>
        /// 方案名称
        /// </summary>
        [SugarColumn(ColumnName = "plan_name")]
        public string PlanName { get; set; }
        /// <summary>
        /// 状态是否启用 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }
        /// <summary>
        /// 触发规则：1 按桌费 2 按人头
        /// </summary>
        [SugarColumn(ColumnName = "trigger_rule")]
        public int TriggerRule { get; set; }
        /// <summary>
        /// 自动加点规则 1 按数量 2 按金额
        /// </summary>
        [SugarColumn(ColumnName = "must_order_rule")]
        public int MustOrderRule { get; set; }
        /// <summary>
        /// MustOrderType 1 网红产品 2 套餐
        /// </summary>
        [SugarColumn(ColumnName = "must_order_type")]
        public int MustOrderType { get; set; }
        /// <summary>
        /// 消费数量/金额
        /// </summary>
        [SugarColumn(ColumnName = "must_order_type_count")]
        public decimal MustOrderTypeCount { get; set; }
        /// <summary>
        /// 能否增加数量 1能 2不能
        /// </summary>
        [SugarColumn(ColumnName = "can_add_count")]
        public int CanAddCount { get; set; }
        /// <summary>
        /// 能否减少数量 1能 2不能
        /// </summary>
        [SugarColumn(ColumnName = "can_reduce_count")]
        public int CanReduceCount { get; set; }
        /// <summary>
        /// 是否默认加入购物车 1 是 2否
        /// </summary>
        [SugarColumn(ColumnName = "default_add_cart")]
        public int DefaultAddCart { get; set; }
        /// <summary>
        /// 下单是否必选 1 是 2 否
        /// </summary>
        [SugarColumn(ColumnName = "place_order_must")]
        public int PlaceOrderMust { get; set; }
        /// <summary>
        /// 生效日期（全天数）
        /// </summary>
        [SugarColumn(ColumnName = "is_all_date")]
        public int IsAllDate { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        [SugarColumn(ColumnName = "valid_begin_date")]
        public DateTime ValidBeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [SugarColumn(ColumnName = "valid_end_date")]
        public DateTime ValidEndDate { get; set; }
        /// <summary>
        /// 全天数 0否 1是
        /// </summary>
        [SugarColumn(ColumnName = "is_all_days")]
        public int IsAllDays { get; set; }
        /// <summary>
        /// 生效天
        /// </summary>
        [SugarColumn(ColumnName = "valid_days")]
        public string ValidDays { get; set; }
        /// <summary>
        /// 生效周
        /// </summary>
        [SugarColumn(ColumnName = "valid_weeks")]
        public string ValidWeeks { get; set; }
        /// <summary>
        /// 全部渠道 0否 1是
        /// </summary>
        [SugarColumn(ColumnName = "is_all_channel")]
        public int IsAllChannel { get; set; }
        /// <summary>
        /// 下单渠道
        /// </summary>
        [SugarColumn(ColumnName = "valid_sale_channels")]
        public string ValidSaleChannels { get; set; }
        /// <summary>
        /// 全时段
        /// </summary>
        [SugarColumn(ColumnName = "is_all_timespans")]
        public int IsAllTimespans { get; set; }
        /// <summary>
        /// 生效时间
        /// </summary>
        [SugarColumn(ColumnName = "valid_timespans")]
        public string ValidTimespans { get; set; }
        /// <summary>
        /// 全部楼层
        /// </summary>
        [SugarColumn(ColumnName = "is_all_floor")]
        public int IsAllFloor { get; set; }
        /// <summary>
        /// 生效楼层
        /// </summary>
        [SugarColumn(ColumnName = "valid_floor_id_list")]
        public string ValidFloorIdList { get; set; }
        /// <summary>
        /// 扩展JSON配置文件
        /// </summary>
        [SugarColumn(ColumnName = "extra_config_json")]
        public string ExtraConfigJson { get; set; }
        /// <summary>
        /// 备注描述
        /// </summary>
        [SugarColumn(ColumnName = "description")]
        public string Description { get; set; }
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
