using MessagePack;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Handover;

/// <summary>
/// Payment section of a handover. Every member starts non-null. ExcludeBusinessPayPaymentAmounts is
/// keyed by payment account type, so each type holds at most one amount.
/// </summary>
public class HandoverPayDataViewModel
{
    /// <summary>
    /// 本班次收款
    /// </summary>
    public HandoverTotalPayViewModel TotalPay { get; set; } = new();

    /// <summary>
    /// 支付方式
    /// </summary>
    public List<HandoverPayRecordSummaryViewModel> PayRecordSummarys { get; set; } = new();

    /// <summary>
    /// 非经营数据统计
    /// </summary>
    public List<HandoverPayRecordSummaryViewModel> NotOperatorRecordSummarys { get; set; } = new();
    /// <summary>
    /// 剔除实际营业额选择支付类型统计
    /// </summary>
    public List<HandoverExcludePayRecordSummarys> ExcludePayRecordSummarys { get; set; } = new();

    /// <summary>
    /// 支付场景统计
    /// </summary>
    public List<HandoverPaySceneStatisticsViewModel> PaySceneStatistics { get; set; } = new();

    /// <summary>
    /// 会员支付构成
    /// </summary>
    public List<HandoverMemberPayComposeViewModel> MemberPayComposes { get; set; } = new();

    /// <summary>
    /// 跨天挂账还款数据
    /// </summary>
    public List<HandoverCrossDayRepaymentViewModel> CrossDayRepaymentViewModels { get; set; } = new();

    /// <summary>
    /// 会员卡余额变化(3.会员数据3.2会员余额变化数据)
    /// </summary>
    public List<HandoverMemberBalanceChangeViewModel> MemberBalanceChange { get; set; } = new();

    /// <summary>
    /// 排除业务类型的支付金额
    /// </summary>
    public Dictionary<OnlinePaymentAccountType, decimal> ExcludeBusinessPayPaymentAmounts { get; set; } = new();
}

/// <summary>
/// Credit repayments taken in this shift for charges booked on an earlier business day, grouped by
/// the original day (SourceBusinessDate).
/// </summary>
public class HandoverCrossDayRepaymentViewModel
{
    /// <summary>
    /// 记帐营业日
    /// </summary>
    public DateTime SourceBusinessDate { get; set; }

    /// <summary>
    /// 订单数量
    /// </summary>
    public int OrderNum { get; set; }

    /// <summary>
    /// 金额
    /// </summary>
    public decimal DiffAmount { get; set; }
}

/// <summary>
/// 总体收款
/// </summary>
public class HandoverTotalPayViewModel
{
    /// <summary>
    /// 操作员实际收款金额
    /// </summary>
    public decimal TotalOperatorFee { get; set; }

    /// <summary>
    /// 非操作员收款金额
    /// </summary>
    public decimal TotalNotOperatorFee { get; set; }

    /// <summary>
    /// 现金收款
    /// </summary>
    public decimal TotalCashFee { get; set; }

    /// <summary>
    /// 本营业日收款
    /// </summary>
    public decimal BusinessFee { get; set; }
}

/// <summary>
/// 支付记录统计实体
/// </summary>
public class HandoverPayRecordSummaryViewModel
{
    /// <summary>
    /// 原价总额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实际金额总额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 优惠总额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 支付方式
    /// </summary>
    public long PaymentAccountType { get; set; }

    /// <summary>
    /// 支付名称
    /// </summary>
    public string PaymentAccountTypeName { get; set; }

    /// <summary>
    /// 账单笔数
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 账单来源
    /// </summary>
    public int OrderSource { get; set; }
}

/// <summary>
/// 指定支付统计
/// </summary>
public class HandoverExcludePayRecordSummarys
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public string BusinessType { get; set; } = "营业收款";

    /// <summary>
    /// 挂账统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel CreditPay { get; set; } = new();

    /// <summary>
    /// 钱包统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel DepositPay { get; set; } = new();

    /// <summary>
    /// 会员统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel MemberPay { get; set; } = new();

    /// <summary>
    /// 礼金卡统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel GiftCardPay { get; set; } = new();

}

/// <summary>
/// 支付场景统计
/// </summary>
public class HandoverPaySceneStatisticsViewModel
{
    /// <summary>
    /// 支付方式
    /// </summary>
    public long PaymentAccountType { get; set; }

    /// <summary>
    /// 支付名称
    /// </summary>
    public string PaymentAccountTypeName { get; set; }

    /// <summary>
    /// 营业收款
    /// </summary>
    public HandoverOrderCountAndAmountViewModel? BusinessPay { get; set; }

    /// <summary>
    /// 会员充值
    /// </summary>
    public HandoverOrderCountAndAmountViewModel? MemberPay { get; set; }
    /// <summary>
    /// 挂账还款
    /// </summary>
    public HandoverOrderCountAndAmountViewModel? CreditRepayment { get; set; }

    /// <summary>
    /// 用餐钱包
    /// </summary>
    public HandoverOrderCountAndAmountViewModel DepositPay { get; set; } = new();

    /// <summary>
    /// 礼金卡
    /// </summary>
    public HandoverOrderCountAndAmountViewModel GiftCardPay { get; set; } = new();
}

/// <summary>
/// 会员支付构成统计
/// </summary>
public class HandoverMemberPayComposeViewModel
{
    /// <summary>
    /// 支付方式
    /// </summary>
    public long PaymentAccountType { get; set; }

    /// <summary>
    /// 支付名称
    /// </summary>
    public string PaymentAccountTypeName { get; set; }

    /// <summary>
    /// 会员卡充值
    /// </summary>
    public HandoverOrderCountAndAmountViewModel? MemberRecharge { get; set; }

    /// <summary>
    /// 权益卡充值
    /// </summary>
    public HandoverOrderCountAndAmountViewModel? EquitiesCard { get; set; }

    /// <summary>
    /// 优惠券包充值
    /// </summary>
    public HandoverOrderCountAndAmountViewModel? CouponPackage { get; set; }
}

/// <summary>
/// Common pair of order count and income, used across many summaries. Where it appears as a
/// nullable property, null can mean the scenario had no data, which is different from a zero pair.
/// </summary>
public class HandoverOrderCountAndAmountViewModel
{
    /// <summary>
    /// 订单数量
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 总收入金额
    /// </summary>
    public decimal IncomeAmount { get; set; }
}

/// <summary>
/// Same members as HandoverExcludePayRecordSummarysViewModel. BusinessType defaults to the
/// business-takings label.
/// </summary>
public class ExcludePayRecordSummarysViewModel
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public string BusinessType { get; set; } = "营业收款";

    /// <summary>
    /// 会员统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel MemberPay { get; set; } = new();

    /// <summary>
    /// 挂账统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel CreditPay { get; set; } = new();

    /// <summary>
    /// 钱包统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel DepositPay { get; set; } = new();
}

/// <summary>
/// Same members as ExcludePayRecordSummarysViewModel. Both lack the gift-card field that
/// HandoverExcludePayRecordSummarys has.
/// </summary>
public class HandoverExcludePayRecordSummarysViewModel
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public string BusinessType { get; set; } = "营业收款";

    /// <summary>
    /// 会员统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel MemberPay { get; set; } = new();

    /// <summary>
    /// 挂账统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel CreditPay { get; set; } = new();

    /// <summary>
    /// 钱包统计
    /// </summary>
    public HandoverOrderCountAndAmountViewModel DepositPay { get; set; } = new();
}

/// <summary>
/// 交班支付全字段记录
/// </summary>
public class HandoverPayRecordViewModel
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public BusinessType BusinessType { get; set; }

    /// <summary>
    /// 操作员ID
    /// </summary>
    public long OperatorId { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedDate { get; set; }

    /// <summary>
    /// 是否为退款记录，为true则退款、false则为正常记录
    /// </summary>
    public bool IsRefund { get; set; }

    /// <summary>
    /// 原价总额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实际金额总额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 优惠总额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 支付方式
    /// </summary>
    public long PaymentAccountType { get; set; }

    /// <summary>
    /// 支付名称
    /// </summary>
    public string PaymentAccountTypeName { get; set; }

    /// <summary>
    /// 支付子方式名称
    /// </summary>
    public string PaymentSubName { get; set; }

    /// <summary>
    /// 订单优惠券包名称
    /// </summary>
    public string CouponName { get; set; }

    /// <summary>
    /// 账单笔数
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 会员ID
    /// </summary>
    public long AuthId { get; set; }

    /// <summary>
    /// 会员姓名
    /// </summary>
    public string AuthName { get; set; }

    /// <summary>
    /// 账单来源
    /// </summary>
    public int OrderSource { get; set; }
}

/// <summary>
/// 菜单销售
/// </summary>
public class HandoverDishRecordViewModel
{
    /// <summary>
    /// 营业日
    /// </summary>
    public DateTime BillDate { get; set; }

    /// <summary>
    /// 菜名
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 菜品规格
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 菜品销量单位
    /// </summary>
    public string UnitName { get; set; }

    /// <summary>
    /// 点单计量单位
    /// </summary>
    public string OrderUnitName { get; set; }

    /// <summary>
    /// 大分类名称
    /// </summary>
    public string BigDishTypeName { get; set; }

    /// <summary>
    /// 小分类名称
    /// </summary>
    public string DishTypeName { get; set; }

    /// <summary>
    /// 出品部门名称
    /// </summary>
    public string DepartmentName { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 退菜数量
    /// </summary>
    public decimal ReturnCount { get; set; }

    /// <summary>
    /// 退菜金额
    /// </summary>
    public decimal ReturnAmount { get; set; }

    /// <summary>
    /// 赠菜数量
    /// </summary>
    public decimal GiftCount { get; set; }

    /// <summary>
    /// 赠送金额
    /// </summary>
    public decimal GiftAmount { get; set; }

    /// <summary>
    /// 套餐标记
    /// </summary>
    public int PackageFlag { get; set; }

    /// <summary>
    /// 总金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 菜品数量
    /// </summary>
    public decimal DishCount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 消费金额汇总
    /// </summary>
    public decimal ServiceIncome { get; set; }
}

/// <summary>
/// 异常情况统计
/// </summary>
public class HandoverExceptionViewModel
{
    /// <summary>
    /// 营业日
    /// </summary>
    public DateTime BillDate { get; set; }

    /// <summary>
    /// 异常类型
    /// </summary>
    public OrderExceptionType ExceptionType { get; set; }

    /// <summary>
    /// 菜品数量
    /// </summary>
    public decimal DishCount { get; set; }

    /// <summary>
    ///金额
    /// </summary>
    public decimal ExceptionAmount { get; set; }

    /// <summary>
    /// 账单笔数
    /// </summary>
    public int BillCount { get; set; }
}

/// <summary>
/// 消费分类统计
/// </summary>
public class HandoverConsumptionViewModel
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
    /// 订单门店类型
    /// </summary>
    public OrderType OrderType { get; set; }

    /// <summary>
    /// 订单类型
    /// </summary>
    public OrderPropertyType OrderProperty { get; set; }

    /// <summary>
    /// 原价金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 餐厅区域名称
    /// </summary>
    public string FloorName { get; set; }

    /// <summary>
    /// 餐桌名称
    /// </summary>
    public string TableName { get; set; }

    /// <summary>
    /// 就餐人数
    /// </summary>
    public int PeopleCount { get; set; }

    /// <summary>
    /// 就餐时段名称
    /// </summary>
    public string BusinessTimespanName { get; set; }

    /// <summary>
    /// 总就餐时长
    /// </summary>
    public int TotalMinutes { get; set; }

    /// <summary>
    /// 餐桌数量
    /// </summary>
    public int TableCount { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public int OrderStatus { get; set; }
}

/// <summary>
/// 营销统计
/// </summary>
public class HandoverPromoViewModel
{
    /// <summary>
    /// 营业日
    /// </summary>
    public DateTime BillDate { get; set; }

    /// <summary>
    /// 优惠码
    /// </summary>
    public PromotionCode PromotionCode { get; set; }

    /// <summary>
    /// 优惠方式金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 优惠码名称
    /// </summary>
    public string PromoName { get; set; }
}

/// <summary>
/// 交班报告记录统计
/// </summary>
public class HandoverResultViewModel
{
    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// 备用金
    /// </summary>
    public decimal ReserveFee { get; set; }

    /// <summary>
    /// 已结算订单数量
    /// </summary>
    public int SettledOrderNum { get; set; }

    /// <summary>
    /// 未结算订单数量
    /// </summary>
    public int NotSettledOrderNum { get; set; }

    /// <summary>
    /// 交班汇总金额
    /// </summary>
    public decimal TotalHandoverFee { get; set; }

    /// <summary>
    /// 操作员收款汇总金额
    /// </summary>
    public decimal TotalOperatorFee { get; set; }

    /// <summary>
    /// 非操作员收款汇总金额
    /// </summary>
    public decimal TotalNotOperatorFee { get; set; }

    /// <summary>
    /// 现金支付总金额
    /// </summary>
    public decimal TotalCashFee { get; set; }

    /// <summary>
    /// 是否断网交班
    /// </summary>
    public bool IsOffline { get; set; }

    /// <summary>
    /// No initializer, so it stays null unless it is set, unlike the list members that follow.
    /// </summary>
    public List<long> OperatorIds { get; set; }

    /// <summary>
    /// 营业日收款
    /// </summary>
    [CompareIgnore]
    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    [IgnoreMember]
    public List<BusinessDateDataViewModel> BusinessDayPayDatas { get; set; } = new();


    /// <summary>
    /// 本营业日收款
    /// </summary>
    public List<HandoverPayRecordViewModel> LocalPayDatas { get; set; } = new();

    /// <summary>
    /// 菜品销售额
    /// </summary>
    public List<HandoverDishRecordViewModel> DishRecords { get; set; } = new();

    /// <summary>
    /// 异常情况统计
    /// </summary>
    public List<HandoverExceptionViewModel> ExceptionRecords { get; set; } = new();

    /// <summary>
    /// 消费分类统计
    /// </summary>
    public List<HandoverConsumptionViewModel> ConsumptionRecords { get; set; } = new();

    /// <summary>
    /// 营销统计
    /// </summary>
    public List<HandoverPromoViewModel> PromoRecords { get; set; } = new();

    /// <summary>
    /// 三方外卖订单汇总
    /// </summary>
    public List<HandoverThirdTakeoutOrderViewModel> ThirdTakeoutOrderRecords { get; set; } = new();

    /// <summary>
    /// 团购券数据
    /// </summary>
    public List<HandoverGroupCouponDataViewModel> GroupCouponRecords { get; set; } = new();
    /// <summary>
    /// 跨天挂账还款数据
    /// </summary>
    public List<HandoverCrossDayRepaymentViewModel> CrossDayRepaymentRecords { get; set; } = new();

    /// <summary>
    /// 线上业务数据
    /// </summary>
    public HandoverOnlineDataViewModel OnlineDataRecords { get; set; } = new();
    /// <summary>
    /// 剔除实际营业额的支付类型
    /// </summary>
    public List<long> ExcludePayAccountType { get; set; } = new();
}
