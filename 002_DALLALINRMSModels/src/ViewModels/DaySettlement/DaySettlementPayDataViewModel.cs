/*
 * Shapes the payment section of a day settlement result. DaySettlementPayDataViewModel holds
 * header totals, per-account payment rows, per-scene breakdowns, the member payment breakdown,
 * cross-day credit repayments, member balance changes and amounts kept out of business income.
 * Most breakdowns are built from DaySettlementOrderCountAndAmountViewModel, an order count paired
 * with a received amount, so every such bucket carries the same two numbers.
 * DaySettlementPayDataViewModel's members all start initialized, but
 * DaySettlementMemberPayComposeViewModel's three buckets start null.
 */
using System.Collections.Generic;

using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Handover;
using MessagePack;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 日结统计-收款次数数据模型
    /// </summary>
    public class DaySettlementPayDataViewModel
    {
        /// <summary>
        /// Header totals for the period. Each field is set by whatever fills the model, and
        /// TotalAmount is not derived from the others here.
        /// </summary>
        public DaySettlementTotalPayViewModel TotalPay { get; set; } = new DaySettlementTotalPayViewModel();
        /// <summary>
        /// Starts as an empty list of long ids; this type attaches no meaning to their order or to
        /// duplicates.
        /// </summary>
        public List<long> ExcludeBusinessPayPaymentRules { get; set; } = new List<long>();
        /// <summary>
        /// 收款统计
        /// </summary>
        public List<DaySettlementPayRecordSummaryViewModel> PayRecordSummarys { get; set; } = new List<DaySettlementPayRecordSummaryViewModel>();
        /// <summary>
        /// 场景收款统计
        /// </summary>
        public List<DaySettlementPaySceneStatisticsViewModel> PaySceneStatistics { get; set; } = new List<DaySettlementPaySceneStatisticsViewModel>();
        /// <summary>
        /// 会员收款组成
        /// </summary>
        public List<DaySettlementMemberPayComposeViewModel> MemberPayComposes { get; set; } = new List<DaySettlementMemberPayComposeViewModel>();
        /// <summary>
        /// 跨日赊销还款记录
        /// </summary>
        public List<DaySettlementCrossDayRepaymentRecord> CrossDayRepaymentViewModels { get; set; } = new List<DaySettlementCrossDayRepaymentRecord>();
        /// <summary>
        /// 会员余额变化记录
        /// </summary>
        public List<DaySettlementMemberBalanceChangeRecord> MemberBalanceChange { get; set; } = new List<DaySettlementMemberBalanceChangeRecord>();
        /// <summary>
        /// 不含营业收款统计 存储xml对象
        /// </summary>
        public Dictionary<OnlinePaymentAccountType, decimal> ExcludeBusinessPayPaymentAmounts { get; set; } = new Dictionary<OnlinePaymentAccountType, decimal>();
        /// <summary>
        /// 支付但不算收款方式
        /// 如果是现金则为流水现金 其他则为对应的统计的金额
        /// </summary>
        public List<HandoverExcludePayRecordSummarys> ExcludePayRecordSummarys { get; set; } = new List<HandoverExcludePayRecordSummarys>();
    }
    /// <summary>
    /// BusinessType defaults to the fixed label for business payment, so a new instance is already
    /// labeled that way. Its four buckets start as zero counts and zero amounts.
    /// </summary>
    public class DaySettlementExcludePayRecordSummarys
    {
        /// <summary>
        /// 中文枚举 跟支付流水不一样
        /// </summary>
        public string BusinessType { get; set; } = "营业收款";
        public DaySettlementOrderCountAndAmountViewModel CreditPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
        public DaySettlementOrderCountAndAmountViewModel DepositPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
		public DaySettlementOrderCountAndAmountViewModel MemberPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
		public DaySettlementOrderCountAndAmountViewModel GiftCardPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
	}

    /// <summary>
    /// 收款统计表头
    /// </summary>
    public class DaySettlementTotalPayViewModel
    {
        /// <summary>
        /// 全部收款(实收总计)
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 营业收款(实收)
        /// </summary>
        public decimal BusinessAmount { get; set; }

        /// <summary>
        /// 会员账户(实收)
        /// </summary>
        public decimal MemberAmount { get; set; }
        /// <summary>
        /// 赊销还款
        /// </summary>
        public decimal CreditRepaymentAmount { get; set; }

        /// <summary>
        /// 定金
        /// </summary>
        public decimal DepositAmount { get; set; }
        /// <summary>
        /// 礼品卡账户(实收)
        /// </summary>
        public decimal GiftCardAmount { get; set; }
    }
    /// <summary>
    /// 收款统计
    /// </summary>
    public class DaySettlementPayRecordSummaryViewModel
    {
        /// <summary>
        /// 金额(原价)
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 金额(实收)
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 让利
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// The account type is a raw long here, while ExcludeBusinessPayPaymentAmounts keys on the
        /// OnlinePaymentAccountType enum, so mapping between the two needs a cast.
        /// </summary>
        public long PaymentAccountType { get; set; }
        public string PaymentAccountTypeName { get; set; }
        public int OrderCount { get; set; }
    }

    /// <summary>
    /// 场景收款统计
    /// </summary>
    public class DaySettlementPaySceneStatisticsViewModel
    {
        /// <summary>
        /// Splits one payment account type's takings by scene. The five buckets start as
        /// zero-valued objects, so a scene with no payments still reads as 0 orders and 0 amount.
        /// </summary>
        public long PaymentAccountType { get; set; }
        public string PaymentAccountTypeName { get; set; }
        /// <summary>
        /// BusinessPay holds the business payment scene. The other buckets cover member, credit
        /// repayment, deposit and gift card takings.
        /// </summary>
        public DaySettlementOrderCountAndAmountViewModel BusinessPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
        public DaySettlementOrderCountAndAmountViewModel MemberPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
        public DaySettlementOrderCountAndAmountViewModel CreditRepayment { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
        public DaySettlementOrderCountAndAmountViewModel DepositPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
		public DaySettlementOrderCountAndAmountViewModel GiftCardPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();

	}
    /// <summary>
    /// 会员收款组成
    /// </summary>
    public class DaySettlementMemberPayComposeViewModel
    {
        public long PaymentAccountType { get; set; }
        public string PaymentAccountTypeName { get; set; }
        /// <summary>
        /// Unlike the scene buckets, these three start null, so code reading them must check for
        /// null before using OrderCount or IncomeAmount.
        /// </summary>
        public DaySettlementOrderCountAndAmountViewModel MemberRecharge { get; set; }
        public DaySettlementOrderCountAndAmountViewModel EquitiesCard { get; set; }
        public DaySettlementOrderCountAndAmountViewModel CouponPackage { get; set; }
    }

    /// <summary>
    /// 日结订单数和金额统计模型
    /// </summary>
    public class DaySettlementOrderCountAndAmountViewModel
    {
        /// <summary>
        /// The pair shared by every bucket of this type: how many orders there were and the
        /// received amount they brought in.
        /// </summary>
        public int OrderCount { get; set; }
        public decimal IncomeAmount { get; set; }
    }

    /// <summary>
    /// Same default label as DaySettlementExcludePayRecordSummarys, but with three buckets and no
    /// GiftCardPay.
    /// </summary>
    public class DaySettlementExcludePayRecordSummarysViewModel
    {
        /// <summary>
        /// 中文枚举 跟支付流水不一样
        /// </summary>
        public string BusinessType { get; set; } = "营业收款";
        public DaySettlementOrderCountAndAmountViewModel MemberPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
        public DaySettlementOrderCountAndAmountViewModel CreditPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
        public DaySettlementOrderCountAndAmountViewModel DepositPay { get; set; } = new DaySettlementOrderCountAndAmountViewModel();
    }


}
