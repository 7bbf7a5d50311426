using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.Models.ViewModels.Handover;
/// <summary>
/// 每天收款记录
/// </summary>
public class BusinessDateDataViewModel
{
    /// <summary>
    /// 营业日
    /// </summary>
    public DateTime DataDate { get; set; }

    /// <summary>
    /// 支付详细
    /// </summary>
    public HandoverPayDataViewModel PayData { get; set; } = new();

    /// <summary>
    /// 营业收支详细
    /// </summary>
    public HandoverBusinessDataViewModel BusinessData { get; set; } = new();

    /// <summary>
    /// 菜品销售数据
    /// </summary>
    public HandoverSaleDataViewModel SaleDishData { get; set; } = new();

    /// <summary>
    /// 会员数据
    /// </summary>
    public HandoverMemberDataViewModel MemberData { get; set; } = new();

    /// <summary>
    /// 三方外卖数据列表
    /// </summary>
    public List<HandoverThirdTakeoutOrderViewModel> ThirdTakeoutOrderDatas { get; set; }= new();

    /// <summary>
    /// 团购券列表
    /// </summary>
    public List<HandoverGroupCouponDataViewModel> GroupCouponDatas { get; set; } = new();

    /// <summary>
    /// 挂账数据
    /// </summary>
    public HandoverCreditDataViewModel CreditData { get; set; } = new();
}

/// <summary>
/// Per-payment-method totals for payments excluded from real income. Each payment kind carries
/// three figures: an amount, a payment count (Num) and an order count (OrderNum). These are kept
/// apart because one order can be paid in several payments. For example, one order settled in two
/// wallet payments gives DepositPayNum 2 and DepositPayOrderNum 1.
/// </summary>
public class ExcludeRealIncomeSummaryViewModel
{
    /// <summary>
    /// 支付方式
    /// </summary>
    public string PayType { get; set; }
    /// <summary>
    /// 会员支付金额
    /// </summary>
    public decimal CardPayAmount { get; set; }
    /// <summary>
    /// 会员支付单数
    /// </summary>
    public int CardPayNum { get; set; }
    /// <summary>
    /// 会员支付订单数
    /// </summary>
    public int CardPayOrderNum { get; set; }
    /// <summary>
    /// 礼金卡支付金额
    /// </summary>
    public decimal GiftCardPayAmount { get; set; }
    /// <summary>
    /// 礼金卡支付单数
    /// </summary>
    public int GiftCardPayNum { get; set; }
    /// <summary>
    /// 礼金卡支付订单数
    /// </summary>
    public int GiftCardPayOrderNum { get; set; }
    /// <summary>
    /// 挂账款金额
    /// </summary>
    public decimal CreditPayAmount { get; set; }
    /// <summary>
    /// 挂账款单数
    /// </summary>
    public int CreditPayNum { get; set; }
    /// <summary>
    /// 挂账款订单数
    /// </summary>
    public int CreditPayOrderNum { get; set; }
    /// <summary>
    /// 钱包金额
    /// </summary>
    public decimal DepositPayAmount { get; set; }
    /// <summary>
    /// 钱包单数
    /// </summary>
    public int DepositPayNum { get; set; }
    /// <summary>
    /// 钱包订单数
    /// </summary>
    public int DepositPayOrderNum { get; set; }
    /// <summary>
    /// 三方余额金额
    /// </summary>
    public decimal ThirdPaltformBalancePayAmount { get; set; }
    /// <summary>
    /// 三方余额单数
    /// </summary>
    public int ThirdPaltformBalancePayNum { get; set; }
    /// <summary>
    /// 三方余额订单数
    /// </summary>
    public int ThirdPaltformBalanceOrderNum { get; set; }
}

/// <summary>
/// Income and spending section of one business day. Summary and BusinessPromo are created on
/// construction, so readers can skip null checks on them. PromoTypeList inside BusinessPromo has no
/// initializer, however, and can be null.
/// </summary>
public class HandoverBusinessDataViewModel
{
    /// <summary>
    /// 统计
    /// </summary>
    public HandoverBusinessSummaryViewModel Summary { get; set; } = new();

    /// <summary>
    /// 订单来源统计
    /// </summary>
    public List<HandoverOrderSourceStatistics> OrderSourceStatistics { get; set; } = new();

    /// <summary>
    /// 优惠统计
    /// </summary>
    public HandoverBusinessPromo BusinessPromo { get; set; } = new();

    /// <summary>
    /// 营业收支指标
    /// </summary>
    public List<HandoverBusinessMetricsType> BusinessMetricsTypes { get; set; } = new();

    /// <summary>
    /// 异常
    /// </summary>
    public List<HandoverBusinessException> BusinessExceptions { get; set; } = new();
    /// <summary>
    /// 充值统计
    /// </summary>
    public List<HandoverDepositChangeSummaryViewModel> DepositStatistics { get; set; } = new();

}

/// <summary>
/// Headline totals for the day. The shown code does not enforce that IncomeAmount equals
/// OriginAmount minus PromoAmount, so treat each figure as supplied by the producer rather than
/// derived here.
/// </summary>
public class HandoverBusinessSummaryViewModel
{
    /// <summary>
    /// 原价金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 账单数
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 人数
    /// </summary>
    public int PeopleCount { get; set; }
}

/// <summary>
/// One row per business day and order source. BillDate is repeated on each row so that rows from
/// several days can sit in one list and still be grouped.
/// </summary>
public class HandoverOrderSourceStatistics
{
    /// <summary>
    /// 营业日
    /// </summary>
    public DateTime BillDate { get; set; }

    /// <summary>
    /// 账单来源
    /// </summary>
    public OrderSourceType OrderSource { get; set; }

    /// <summary>
    /// 账单笔数
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 账单金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 就餐人数
    /// </summary>
    public int PeopleCount { get; set; }
}

/// <summary>
/// PromoTypeList has no initializer, unlike most lists here, so it is null until a producer assigns
/// it. Enumerating it on a fresh instance throws.
/// </summary>
public class HandoverBusinessPromo
{
    /// <summary>
    /// 总优惠金额
    /// </summary>
    public decimal TotalPromoAmount { get; set; }
    /// <summary>
    /// 优惠类型列表
    /// </summary>
    public List<HandoverBusinessPromoType> PromoTypeList { get; set; }
}
/// <summary>
/// A promotion type with its nested groups and details. GroupList starts empty, so a type with no
/// groups serializes as an empty list, not null.
/// </summary>
public class HandoverBusinessPromoType
{
    /// <summary>
    /// 优惠类型ID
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
    /// 优惠类型金额
    /// </summary>
    public decimal PromoTypeAmount { get; set; }
    /// <summary>
    /// 优惠类型组
    /// </summary>
    public List<HandoverBusinessPromoTypeGroup> GroupList { get; set; } = new();

}
public class HandoverBusinessPromoTypeGroup
{
    /// <summary>
    /// 优惠组名称
    /// </summary>
    public string GroupName { get; set; }
    /// <summary>
    /// 优惠组金额
    /// </summary>
    public decimal GroupAmount { get; set; }
    /// <summary>
    /// 优惠组详细
    /// </summary>
    public List<HandoverBusinessPromoTypeGroupDetail> Details { get; set; } = new();
}

public class HandoverBusinessPromoTypeGroupDetail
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
/// Exceptions grouped under a type name. Each detail carries display prefixes alongside its
/// numbers.
/// </summary>
public class HandoverBusinessException
{
    /// <summary>
    /// 异常类型名称
    /// </summary>
    public string TypeName { get; set; }
    /// <summary>
    /// 详细类型列表
    /// </summary>
    public List<HandoverBusinessExceptionDetail> Details { get; set; } = new();
}
/// <summary>
/// Count is decimal rather than int, so a detail can hold fractional quantities such as dish
/// counts. CountPrefix and AmountPrefix are display text kept apart from the numeric values.
/// </summary>
public class HandoverBusinessExceptionDetail
{
    /// <summary>
    /// 异常类型名称
    /// </summary>
    public string ExceptionTypeName { get; set; }
    /// <summary>
    /// 笔数前缀
    /// </summary>
    public string CountPrefix { get; set; }
    /// <summary>
    /// 笔数
    /// </summary>
    public decimal Count { get; set; }
    /// <summary>
    /// 金额前缀
    /// </summary>
    public string AmountPrefix { get; set; }
    /// <summary>
    /// 金额
    /// </summary>
    public decimal Amount { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string Desc { get; set; }
}

/// <summary>
/// A metric category. Detials (spelled as it stands) has no initializer and may be null.
/// TakeTypeList starts empty and splits the same category by dining-party type.
/// </summary>
public class HandoverBusinessMetricsType
{
    /// <summary>
    /// 指标类型ID
    /// </summary>
    public int MetricsTypeId { get; set; }
    /// <summary>
    /// 指标类型名称
    /// </summary>
    public string MetricsTypeName { get; set; }
    /// <summary>
    /// 营业收支指标
    /// </summary>
    public List<HandoverBusinessMetricsDetial> Detials { get; set; }
    /// <summary>
    /// 用餐方类型集合
    /// </summary>
    public List<HandoverBusinessMetricsTakeType> TakeTypeList { get; set; } = new();
}
/// <summary>
/// Breakdown of one metric category for a single dining-party type. Its Detials list is not
/// initialized and may be null.
/// </summary>
public class HandoverBusinessMetricsTakeType
{
    /// <summary>
    /// 指标类型ID
    /// </summary>
    public int MetricsTakeTypeId { get; set; }
    /// <summary>
    /// 用餐方名称
    /// </summary>
    public string MetricsTakeTypeName { get; set; }
    /// <summary>
    /// 营业收支指标
    /// </summary>
    public List<HandoverBusinessMetricsDetial> Detials { get; set; }
}
/// <summary>
/// A single metric carrying both a display string (MetricsData) and a numeric Value. Nothing here
/// keeps the two in step.
/// </summary>
public class HandoverBusinessMetricsDetial
{
    /// <summary>
    /// 营业收支指标类型
    /// </summary>
    public MetricsTypeEnum MetricsType { get; set; }
    /// <summary>
    /// 营业收支指标类型名称
    /// </summary>
    public string MetricsName { get; set; }
    /// <summary>
    /// 数据
    /// </summary>
    public string MetricsData { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string MetricsDesc { get; set; }
    /// <summary>
    /// 值
    /// </summary>
    public decimal Value { get; set; }
}
/// <summary>
/// 团购券营收
/// </summary>
public class HandoverGroupCouponDataViewModel
{
    /// <summary>
    /// 营业日
    /// </summary>
    public DateTime BillDate { get; set; }

    /// <summary>
    /// 支付类型
    /// </summary>
    public long PaymentAccountType { get; set; }

    /// <summary>
    /// 券类型名称
    /// </summary>
    public string CouponName { get; set; }

    /// <summary>
    /// 订单数
    /// </summary>
    public int OrderCount { get; set; }
    /// <summary>
    /// 付款笔数
    /// </summary>
    public int PayCount { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 总金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }
}
/// <summary>
/// Query window for one handover and operator. Nothing here checks that BeginTime is not later than
/// EndTime.
/// </summary>
public class HandoverDataParamModel
{
    /// <summary>
    /// 交班Id
    /// </summary>
    public long HandoverId { get; set; }

    /// <summary>
    /// 操作员Id
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 时间范围
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 时间范围
    /// </summary>
    public DateTime EndTime { get; set; }
}
/// <summary>
/// Parameters for the overview query. They hold the same fields as HandoverDataParamModel, with
/// OperatorId last.
/// </summary>
public class HandoverOverviewParamModel
{
    /// <summary>
    /// 交班Id
    /// </summary>
    public long HandoverId { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime EndTime { get; set; }
    /// <summary>
    /// 操作员
    /// </summary>
    public long OperatorId { get; set; }
}
/// <summary>
/// Overview split of takings into those collected by the operator and those not collected by the
/// operator.
/// </summary>
public class HandoverOverviewViewModel
{
    /// <summary>
    /// 交班Id
    /// </summary>
    public long HandoverId { get; set; }

    /// <summary>
    /// 操作员Id
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 操作员收款总金额
    /// </summary>
    public decimal TotalOperatorFee { get; set; }

    /// <summary>
    /// 非操作员收款总金额
    /// </summary>
    public decimal TotalNotOperatorFee { get; set; }
}
/// <summary>
/// Online-side data for a handover. The pay lists are kept separate by business scenario, so each
/// can be totalled on its own. Per-day figures sit in HandoverBusinessDataDic.
/// </summary>
public class HandoverOnlineDataViewModel
{
    /// <summary>
    /// Every operator id found in the online data. It starts empty rather than null.
    /// </summary>
    public List<long> AllOperatorId { get; set; }=new();
    /// <summary>
    /// 优惠券包支付
    /// </summary>
    public List<HandoverPayRecordViewModel> CouponPackagePays { get; set; } = new();
    /// <summary>
    /// 会员卡充值 
    /// </summary>
    public List<HandoverPayRecordViewModel> RechargePays { get; set; } = new();
    /// <summary>
    /// 钱包充值  =  预定钱包充值 +会员钱包充值
    /// </summary>
    public List<HandoverPayRecordViewModel> DepositPays { get; set; } = new();
    /// <summary>
    /// 挂账还款
    /// </summary>
    public List<HandoverPayRecordViewModel> CreditRepaymentPays { get; set; } = new();
    /// <summary>
    /// 礼金卡相关，取订单支付
    /// </summary>
    public List<HandoverPayRecordViewModel> GiftCardPays { get; set; } = new();
    /// <summary>
    /// 权益卡相关，取订单支付
    /// </summary>
    public List<HandoverPayRecordViewModel> EquitiesCardPays { get; set; } = new();
    /// <summary>
    /// 其他支付方式，暂用于三方的会员支付（饿了么预充值付款、美团优享会等）
    /// </summary>
    public List<HandoverPayRecordViewModel> OtherPays { get; set; } = new();


    /// <summary>
    /// 按营业日的线上营业数据
    /// </summary>
    public Dictionary<DateTime, HandoverOnlineBusinessDataViewModel> HandoverBusinessDataDic { get; set; } = new();
}

/// <summary>
/// Online figures for one business day, stored as a value in
/// HandoverOnlineDataViewModel.HandoverBusinessDataDic under that day's key.
/// </summary>
public class HandoverOnlineBusinessDataViewModel
{
    /// <summary>
    /// 会员卡相关
    /// </summary>
    public List<HandoverMemberBalanceChangeViewModel> MemberBalanceChange { get; set; } = new();
    /// <summary>
    /// 钱包
    /// </summary>
    public List<HandoverDepositChangeSummaryViewModel> DepositChanges { get; set; } = new();
    /// <summary>
    /// 会员数据
    /// </summary>
    public HandoverMemberDataViewModel MemberDatas { get; set; } = new();
    /// <summary>
    /// 挂账数据
    /// </summary>
    public HandoverCreditDataViewModel CreditData { get; set; } = new();
}
/// <summary>
/// Member card balance change for one day and business type. BillCount is decimal, not int.
/// </summary>
public class HandoverMemberBalanceChangeViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 业务类型
    /// </summary>
    public BusinessType BusinessType { get; set; }
    /// <summary>
    /// 总金额
    /// </summary>
    public decimal TotalAmount { get; set; }
    /// <summary>
    /// 自有充值金额
    /// </summary>
    public decimal SelfAmount { get; set; }
    /// <summary>
    /// 赠送充值金额
    /// </summary>
    public decimal GiveAmount { get; set; }
    /// <summary>
    /// 笔数
    /// </summary>
    public decimal BillCount { get; set; }
}
/// <summary>
/// Wallet movement summary for one day and operation type.
/// </summary>
public class HandoverDepositChangeSummaryViewModel
{
    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 操作类型
    /// </summary>
    public DepositOperationType DepositOperationType { get; set; }
    /// <summary>
    /// 订单数量
    /// </summary>
    public int OrderCount { get; set; }
    /// <summary>
    ///交易金额
    /// </summary>
    public decimal Amount { get; set; }
}
/// <summary>
/// Member figures for one day. MemberRecharge, MemberBalance and MemberConsumption share one shape:
/// a total plus its self-paid and given parts.
/// </summary>
public class HandoverMemberDataViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 会员总数、充值总数
    /// </summary>
    public HandoverMemberSummaryViewModel MemberSummary { get; set; } = new();
    /// <summary>
    /// 会员人数
    /// </summary>
    public HandoverMemberCountViewModel MemberCount { get; set; } = new();
    /// <summary>
    /// 会员充值
    /// </summary>
    public HandoverMemberRechargeViewModel MemberRecharge { get; set; } = new();
    /// <summary>
    /// 会员余额
    /// </summary>
    public HandoverMemberRechargeViewModel MemberBalance { get; set; } = new();
    /// <summary>
    /// 会员消费
    /// </summary>
    public HandoverMemberRechargeViewModel MemberConsumption { get; set; } = new();
}
/// <summary>
/// Member totals. RechargeBalance is computed for the time filter in use rather than stored.
/// </summary>
public class HandoverMemberSummaryViewModel
{
    /// <summary>
    /// 会员总数
    /// </summary>
    public int MemberCount { get; set; }

    /// <summary>
    /// 新会员数
    /// </summary>
    public int NewMemberCount { get; set; }

    /// <summary>
    /// 会员余额，用时间筛选实时计算
    /// </summary>
    public decimal RechargeBalance { get; set; }

    /// <summary>
    /// 会员充值
    /// </summary>
    public decimal RechargeAmount { get; set; }

    /// <summary>
    /// 会员消费，pos+三方外卖
    /// </summary>
    public decimal ConsumptionAmount { get; set; }
}
/// <summary>
/// Member head counts: totals alongside the new members for the day.
/// </summary>
public class HandoverMemberCountViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 总会员数
    /// </summary>
    public int TotalMemberCount { get; set; }
    /// <summary>
    /// 总充值会员数
    /// </summary>
    public int TotalRechargeMemberCount { get; set; }
    /// <summary>
    /// 新增会员数
    /// </summary>
    public int NewMemberCount { get; set; }
    /// <summary>
    /// 新增充值会员数
    /// </summary>
    public int NewRechargeMemberCount { get; set; }
}
/// <summary>
/// Shared shape for recharge, balance and consumption figures. RechargeAmount is the total, and
/// SelfAmount and GiveAmount are its own-paid and gifted parts.
/// </summary>
public class HandoverMemberRechargeViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 赠送金额
    /// </summary>
    public decimal GiveAmount { get; set; }
    /// <summary>
    /// 充值总金额
    /// </summary>
    public decimal RechargeAmount { get; set; }
    /// <summary>
    /// 自有充值金额
    /// </summary>
    public decimal SelfAmount { get; set; }
}

/// <summary>
/// Credit figures for one day: a summary plus per-customer order rows, both created empty.
/// </summary>
public class HandoverCreditDataViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }

    /// <summary>
    /// 挂账总览
    /// </summary>
    public HandoverCreditSummaryDataViewModel CreditSummaryData { get; set; } = new();


    /// <summary>
    /// 挂账订单
    /// </summary>
    public List<HandoverCreditOrderDataViewModel> CreditOrderDataList { get; set; } = new();
}

/// <summary>
/// Credit totals for the day, including how many credit customers are new.
/// </summary>
public class HandoverCreditSummaryDataViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 挂账客户总数
    /// </summary>
    public int CreditCustomerCount { get; set; }
    /// <summary>
    /// 新增挂账客户数
    /// </summary>
    public int NewCreditCustomerCount { get; set; }
    /// <summary>
    /// 挂账总额
    /// </summary>
    public decimal CreditAmount { get; set; }
    /// <summary>
    /// 挂账还款总额
    /// </summary>
    public decimal CreditRepaymentAmount { get; set; }
}

/// <summary>
/// Per-customer credit row. SourceType is a plain int here, while other models type the order
/// source as OrderSourceType.
/// </summary>
public class HandoverCreditOrderDataViewModel
{
    /// <summary>
    /// 创建时间，门店时区的当日，如 2024/11/3
    /// </summary>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// 账单来源
    /// </summary>
    public int SourceType { get; set; }
    /// <summary>
    /// 挂账客户名称
    /// </summary>
    public string CreditCustomerName { get; set; }
    /// <summary>
    /// 剩余挂账额
    /// </summary>
    public decimal RemainingCreditAmount { get; set; }
    /// <summary>
    /// 订单数量
    /// </summary>
    public int OrderCount { get; set; }
    /// <summary>
    /// 挂账金额
    /// </summary>
    public decimal CreditAmount { get; set; }
    /// <summary>
    /// 挂账还款金额
    /// </summary>
    public decimal CreditRepaymentAmount { get; set; }
}
