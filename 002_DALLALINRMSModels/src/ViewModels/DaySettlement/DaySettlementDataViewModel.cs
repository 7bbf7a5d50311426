/*
 * Shapes the business section of a day settlement result as plain data that other code fills and
 * the UI shows. DaySettlementBusinessDataViewModel is the root. It holds a header summary,
 * per-order-source rows, a promo tree, metrics groups, exception groups and deposit change rows.
 * The promo tree nests promo type, then group, then single promotion; the metrics tree nests
 * metrics type, then take type, then detail rows. Most collection properties start as empty lists,
 * but a few start null and must be checked before use.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using MessagePack;
using System.Text.Json.Serialization;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 日结-经营数据模型
    /// </summary>
    public class DaySettlementBusinessDataViewModel
    {
        /// <summary>
        /// Header totals for the whole period. Nothing here ties OriginAmount, PromoAmount and
        /// IncomeAmount together, so whatever fills them must keep them consistent.
        /// </summary>
        public DaySettlementBusinessSummaryViewModel Summary { get; set; } = new DaySettlementBusinessSummaryViewModel();
        /// <summary>
        /// 订单来源统计
        /// </summary>
        public List<DaySettlementOrderSourceStatistics> OrderSourceStatistics { get; set; } = new List<DaySettlementOrderSourceStatistics>();
        /// <summary>
        /// 让利统计
        /// </summary>
        public DaySettlementBusinessPromo BusinessPromo { get; set; } = new DaySettlementBusinessPromo();
        /// <summary>
        /// 指标统计
        /// </summary>
        public List<DaySettlementBusinessMetricsType> BusinessMetricsTypes { get; set; } = new List<DaySettlementBusinessMetricsType>();
        /// <summary>
        /// 异常统计
        /// </summary>
        public List<DaySettlementBusinessException> BusinessExceptions { get; set; } = new List<DaySettlementBusinessException>();

        /// <summary>
        /// Reuses the deposit change row nested in DaySettlementOnlineRecord, the same type as its
        /// DepositChanges list, so rows can be copied across without mapping. Each row pairs a
        /// DepositOperationType with an order count and an amount.
        /// </summary>
        public List<DaySettlementOnlineRecord.DaySettlementDepositChangeSummaryRecord> DepositStatistics { get; set; } = new List<DaySettlementOnlineRecord.DaySettlementDepositChangeSummaryRecord>() { };
    }

    /// <summary>
    /// 经营数据表头
    /// </summary>
    public class DaySettlementBusinessSummaryViewModel
    {
        /// <summary>
        /// 消费金额（原价）
        /// </summary> 
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 总让利金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 消费金额（实收）
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 订单数
        /// </summary>
        public int OrderCount { get; set; }
        
    }

    /// <summary>
    /// 订单来源统计
    /// </summary>
    public class DaySettlementOrderSourceStatistics
    {
        /// <summary>
        /// 订单来源
        /// </summary>
        public OrderSourceType OrderSource { get; set; }
        /// <summary>
        /// 订单数量
        /// </summary>
        public int OrderCount { get; set; }
        /// <summary>
        /// 经营收入（实收）
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 让利金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 消费金额（原价）
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 消费人数
        /// </summary>
        public int PeopleCount { get; set; }
    }

    /// <summary>
    /// 让利统计
    /// </summary>
    public class DaySettlementBusinessPromo
    {
        /// <summary>
        /// 优惠让利合计
        /// </summary>
        public decimal TotalPromoAmount { get; set; }
        /// <summary>
        /// 优惠类型
        /// </summary>
        public List<DaySettlementBusinessPromoType> PromoTypeList { get; set; }
    }
    /// <summary>
    /// 优惠类型
    /// </summary>
    public class DaySettlementBusinessPromoType
    {
        /// <summary>
        /// 优惠类型
        /// </summary>
        public int PromoType { get; set; }
        /// <summary>
        /// 优惠类型名称
        /// </summary>
        public string PromoTypeName { get; set; }
        /// <summary>
        /// 优惠类型描述
        /// </summary>
        public string PromoTypeDesc { get; set; }
        /// <summary>
        /// 优惠类型收款金额
        /// </summary>
        public decimal PromoTypeAmount { get; set; }
        /// <summary>
        /// 优惠类型分组
        /// </summary>
        public List<DaySettlementBusinessPromoTypeGroup> GroupList { get; set; } = new List<DaySettlementBusinessPromoTypeGroup>();
    }
    /// <summary>
    /// 优惠类型分组
    /// </summary>
    public class DaySettlementBusinessPromoTypeGroup
    {
        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 优惠类型分组金额
        /// </summary>
        public decimal GroupAmount { get; set; }
        /// <summary>
        /// Single promotions that make up this group. It starts empty, and GroupAmount is a
        /// separate stored value rather than a sum of these rows.
        /// </summary>
        public List<DaySettlementBusinessPromoTypeGroupDetail> Details { get; set; } = new List<DaySettlementBusinessPromoTypeGroupDetail>();
    }
    /// <summary>
    /// 优惠类型详情
    /// </summary>
    public class DaySettlementBusinessPromoTypeGroupDetail
    {
        /// <summary>
        /// 优惠名称
        /// </summary>
        public string PromoName { get; set; }
        /// <summary>
        /// 优惠码
        /// </summary>
        public int PromotionCode { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
    }

    /// <summary>
    /// 异常统计
    /// </summary>
    public class DaySettlementBusinessException
    {
        /// <summary>
        /// 异常类型名称
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// Detail rows under one exception type name. It starts as an empty list, so a type with no
        /// rows needs no null check.
        /// </summary>
        public List<DaySettlementBusinessExceptionDetail> Details { get; set; } = new List<DaySettlementBusinessExceptionDetail>();
    }
    /// <summary>
    /// 异常类型详情
    /// </summary>
    public class DaySettlementBusinessExceptionDetail
    {
        public string ExceptionTypeName { get; set; }
        /// <summary>
        /// CountPrefix and AmountPrefix are free text kept beside Count and Amount for display.
        /// This type attaches no format rule to them.
        /// </summary>
        public string CountPrefix { get; set; }
        /// <summary>
        /// Count is a decimal rather than an int, so it can hold fractional quantities.
        /// </summary>
        public decimal Count { get; set; }
        public string AmountPrefix { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Optional free text; nothing here requires it to be set, so it may be null.
        /// </summary>
        public string Desc { get; set; }
    }

    /// <summary>
    /// 指标统计
    /// </summary>
    public class DaySettlementBusinessMetricsType
    {
        /// <summary>
        /// 指标类型Id
        /// </summary>
        public int MetricsTypeId { get; set; }
        /// <summary>
        /// 指标类型名称
        /// </summary>
        public string MetricsTypeName { get; set; }
        /// <summary>
        /// Starts null, unlike TakeTypeList below, so readers must check it before iterating.
        /// </summary>
        public List<DaySettlementBusinessMetricsDetial> Detials { get; set; }
        /// <summary>
        /// Second level of the metrics tree, holding entries keyed by take type id and name; it
        /// starts empty.
        /// </summary>
        public List<DaySettlementBusinessMetricsTakeType> TakeTypeList { get; set; } = new List<DaySettlementBusinessMetricsTakeType>();

    }
    /// <summary>
    /// Groups metric detail rows under a take type id and name inside one
    /// DaySettlementBusinessMetricsType.
    /// </summary>
    public class DaySettlementBusinessMetricsTakeType
    {
        /// <summary>
        /// 指标类型Id
        /// </summary>
        public int MetricsTakeTypeId { get; set; }
        /// <summary>
        /// 指标类型名称
        /// </summary>
        public string MetricsTakeTypeName { get; set; }
        /// <summary>
        /// Also starts null and needs the same check before iterating.
        /// </summary>
        public List<DaySettlementBusinessMetricsDetial> Detials { get; set; }
    }
    /// <summary>
    /// One metric row. MetricsData is a string, so the value arrives already formatted and is not
    /// computed here.
    /// </summary>
    public class DaySettlementBusinessMetricsDetial
    {
        public string MetricsName { get; set; }
        public string MetricsData { get; set; }
        public string MetricsDesc { get; set; }
    }
}
