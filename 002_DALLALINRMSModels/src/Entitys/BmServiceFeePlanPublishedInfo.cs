/*
 * Maps a published service-fee plan onto bm_service_fee_plan_published with SqlSugar. It records
 * when the plan applies (date range, weeks, days, time spans, floors), how it charges (fee type,
 * fixed amount, pricing type, time rule) and how the fee interacts with discounts, coupons and
 * sales commission. Every property except TimeRuleVm is a stored column. TimeRuleVm is computed
 * from the TimeRule JSON text on each read. List-like fields such as ValidWeeks, ValidDays,
 * ValidTimespans and ValidFloorIdList are plain strings whose format this class does not check.
 * Detail rows in BmServiceFeePlanDetailPublishedInfo refer to a plan by PlanId.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// PlanId is a column separate from the primary key Id, and detail rows match on plan_id, not
    /// on id. IsEnable's comment gives 1 for yes and 2 for no. IsAllDays, IsAllTimespans,
    /// IsAllFloor, AutoAddOrder and the Allow* flags are ints with no stated values, so check how
    /// callers set them before assuming the same convention. PricingType's comment gives 1 for
    /// bound dish and 2 for fixed amount. ServiceFeeAmount is stored whichever type is chosen.
    /// </summary>
    [SugarTable("bm_service_fee_plan_published")]
    public class BmServiceFeePlanPublishedInfo : Model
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
        /// 费用类型
        /// </summary>
        [SugarColumn(ColumnName = "service_fee_type")]
        public int ServiceFeeType { get; set; }
        /// <summary>
        /// 按固定金额收费
        /// </summary>
        [SugarColumn(ColumnName = "service_fee_amount")]
        public decimal ServiceFeeAmount { get; set; }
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
        /// 生效周范围
        /// </summary>
        [SugarColumn(ColumnName = "valid_weeks")]
        public string ValidWeeks { get; set; }
        /// <summary>
        /// 状态是否启用 1是 2否
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }
        /// <summary>
        /// 是否全部日期
        /// </summary>
        [SugarColumn(ColumnName = "is_all_days")]
        public int IsAllDays { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        [SugarColumn(ColumnName = "valid_days")]
        public string ValidDays { get; set; }
        /// <summary>
        /// 是否全部时段
        /// </summary>
        [SugarColumn(ColumnName = "is_all_timespans")]
        public int IsAllTimespans { get; set; }
        /// <summary>
        /// 有效时段
        /// </summary>
        [SugarColumn(ColumnName = "valid_timespans")]
        public string ValidTimespans { get; set; }
        /// <summary>
        /// 时长规则
        /// </summary>
        [SugarColumn(ColumnName = "time_rule")]
        public string TimeRule { get; set; }
        /// <summary>
        /// IsIgnore keeps this property out of the table, and it is recomputed on every read. A
        /// TimeRule that is null, empty or only whitespace returns null without parsing. Otherwise
        /// Json.NET deserializes the text into a new ServiceTimeRuleConfig, so each access builds a
        /// fresh object, and changes to it are never written back to TimeRule. Malformed JSON makes
        /// the getter throw instead of returning null, and the literal text null also yields null.
        /// Example: TimeRule " " returns null; TimeRule "{}" returns a config whose properties keep
        /// their initial values.
        /// </summary>
        [SugarColumn(IsIgnore = true)] public DALLALIN.RMS.BusinessLogicCommon.Models.ServiceTimeRuleConfig TimeRuleVm => string.IsNullOrWhiteSpace(TimeRule) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<DALLALIN.RMS.BusinessLogicCommon.Models.ServiceTimeRuleConfig>(TimeRule);
        /// <summary>
        /// 收费规则说明
        /// </summary>
        [SugarColumn(ColumnName = "rule_desc")]
        public string RuleDesc { get; set; }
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
        /// 有效菜品
        /// </summary>
        [SugarColumn(ColumnName = "valid_dish")]
        public int ValidDish { get; set; }
        /// <summary>
        /// 是否自动将服务费带入订单
        /// </summary>
        [SugarColumn(ColumnName = "auto_add_order")]
        public int AutoAddOrder { get; set; }
        /// <summary>
        /// 计费方式：1 绑定菜品 2 固定金额
        /// </summary>
        [SugarColumn(ColumnName = "pricing_type")]
        public int PricingType { get; set; }
        /// <summary>
        /// 是否允许计算菜品销售提点
        /// </summary>
        [SugarColumn(ColumnName = "allow_dish_sale_income")]
        public int AllowDishSaleIncome { get; set; }
        /// <summary>
        /// 是否允许参与订单折扣
        /// </summary>
        [SugarColumn(ColumnName = "allow_order_discount")]
        public int AllowOrderDiscount { get; set; }
        /// <summary>
        /// 是否支持使用优惠券
        /// </summary>
        [SugarColumn(ColumnName = "allow_use_coupon")]
        public int AllowUseCoupon { get; set; }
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
        /// 发布状态
        /// </summary>
        [SugarColumn(ColumnName = "published_status")]
        public int PublishedStatus { get; set; }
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
