/*
 * Collects the online-side records of a day settlement: payment rows per scene, member balance
 * changes, deposit changes, and member and credit summaries. Every list and nested object here
 * starts initialized, so a new instance can be filled or serialized without null checks on these
 * members. The nested types are reused elsewhere by their qualified names. The business data model
 * uses the deposit row, and the result view model uses the member and credit records.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    public class DaySettlementOnlineRecord
    {
        /// <summary>
        /// 线上记录-会员账户-卡券销售
        /// </summary>
        public List<DaySettlementPayRecord> CouponPackagePays { get; set; } = new List<DaySettlementPayRecord>();

        /// <summary>
        /// 线上记录-会员账户-会员充值
        /// </summary>
        public List<DaySettlementPayRecord> RechargePays { get; set; } = new List<DaySettlementPayRecord>();
        /// <summary>
        /// 线上记录-会员账户-定金收款
        /// </summary>
        public List<DaySettlementPayRecord> DepositPays { get; set; } = new List<DaySettlementPayRecord>();
        /// <summary>
        /// 线上记录-赊销客户-赊销还款
        /// </summary>
        public List<DaySettlementPayRecord> CreditRepaymentPays { get; set; } = new List<DaySettlementPayRecord>();
        /// <summary>
        /// 线上记录-会员账户-礼品卡销售记录
        /// </summary>
        public List<DaySettlementPayRecord> GiftCardPays { get; set; } = new List<DaySettlementPayRecord>();

        /// <summary>
        /// 线上-礼品劵账户-权益卡销售
        /// </summary>
        public List<DaySettlementPayRecord> EquitiesCardPays { get; set; } = new List<DaySettlementPayRecord>();
        /// <summary>
        /// 其他消费金额统计数据
        /// </summary>
        public List<DaySettlementPayRecord> OtherPays { get; set; } = new List<DaySettlementPayRecord>();


        /// <summary>
        /// 会员余额变化记录
        /// </summary>
        public List<DaySettlementMemberBalanceChangeRecord> MemberBalanceChange { get; set; } = new List<DaySettlementMemberBalanceChangeRecord>();

        /// <summary>
        /// Each row pairs a deposit operation type with an order count and an amount. The business
        /// data model's DepositStatistics uses the same type.
        /// </summary>
        public List<DaySettlementDepositChangeSummaryRecord> DepositChanges { get; set; } = new List<DaySettlementDepositChangeSummaryRecord>();

        /// <summary>
        /// DaySettlementResultViewModel exposes a MemberData property of this same type.
        /// </summary>
        public DaySettlementMemberDataRecord MemberData { get; set; } = new DaySettlementMemberDataRecord();

        public DaySettlementCreditDataRecord CreditData { get; set; } = new DaySettlementCreditDataRecord();

        /// <summary>
        /// Splits credit data into one summary object and a list of per-customer rows, both created
        /// empty.
        /// </summary>
        public class DaySettlementCreditDataRecord
        {
            public DaySettlementCreditSummaryDataRecord CreditSummaryData { get; set; } = new DaySettlementCreditSummaryDataRecord();
            public List<DaySettlementCreditOrderDataRecord> CreditOrderDataList { get; set; } = new List<DaySettlementCreditOrderDataRecord>();
        }

        /// <summary>
        /// Period totals for credit sales, with customer counts as ints and money fields as
        /// decimals.
        /// </summary>
        public class DaySettlementCreditSummaryDataRecord
        {
            public int CreditCustomerCount { get; set; }
            public int NewCreditCustomerCount { get; set; }
            public decimal CreditAmount { get; set; }
            public decimal CreditRepaymentAmount { get; set; }
            /// <summary>
            /// PayPromoAmount and DiscountAmount are held apart; this type folds neither into
            /// CreditAmount or CreditRepaymentAmount.
            /// </summary>
            public decimal PayPromoAmount { get; set; }
            public decimal DiscountAmount { get; set; }
        }
        /// <summary>
        /// One credit customer's row. SourceType is a raw int rather than an enum, so its values
        /// are not checked here.
        /// </summary>
        public class DaySettlementCreditOrderDataRecord
        {
            public int SourceType { get; set; }
            public string CreditCustomerName { get; set; }
            public decimal RemainingCreditAmount { get; set; }
            public int OrderCount { get; set; }
            public decimal CreditAmount { get; set; }
            public decimal CreditRepaymentAmount { get; set; }
        }

        public class DaySettlementDepositChangeSummaryRecord
        {
            public DepositOperationType DepositOperationType { get; set; }
            public int OrderCount { get; set; }
            public decimal Amount { get; set; }
        }

        /// <summary>
        /// 会员数据
        /// </summary>
        public class DaySettlementMemberDataRecord
        {
            public DaySettlementMemberSummaryViewModel MemberSummary { get; set; } = new DaySettlementMemberSummaryViewModel();
            public DaySettlementMemberCountViewModel MemberCount { get; set; } = new DaySettlementMemberCountViewModel();
            public DaySettlementMemberRechargeViewModel MemberRecharge { get; set; } = new DaySettlementMemberRechargeViewModel();
            /// <summary>
            /// Reuses DaySettlementMemberRechargeViewModel, so balance and consumption carry the
            /// same four amounts as recharge. Which of those fields are filled depends on the code
            /// that populates them.
            /// </summary>
            public DaySettlementMemberRechargeViewModel MemberBalance { get; set; } = new DaySettlementMemberRechargeViewModel();
            public DaySettlementMemberRechargeViewModel MemberConsumption { get; set; } = new DaySettlementMemberRechargeViewModel();
        }

        /// <summary>
        /// Header figures for members, with counts as ints and balance and amounts as decimals.
        /// </summary>
        public class DaySettlementMemberSummaryViewModel
        {
            public int MemberCount { get; set; }
            public int NewMemberCount { get; set; }
            public decimal RechargeBalance { get; set; }
            public decimal RechargeAmount { get; set; }
            public decimal ConsumptionAmount { get; set; }
        }

        /// <summary>
        /// Member counts for the period, split into total and new, each alongside a count of
        /// recharging members.
        /// </summary>
        public class DaySettlementMemberCountViewModel
        {
            public int TotalMemberCount { get; set; }
            public int TotalRechargeMemberCount { get; set; }
            public int NewMemberCount { get; set; }
            public int NewRechargeMemberCount { get; set; }
        }

        /// <summary>
        /// Shared four-amount shape used for recharge, balance and consumption. Nothing here keeps
        /// RechargeAmount equal to SelfAmount plus GiveAmount.
        /// </summary>
        public class DaySettlementMemberRechargeViewModel
        {
            public decimal GiveAmount { get; set; }
            public decimal RechargeAmount { get; set; }
            public decimal SelfAmount { get; set; }
            public decimal PromoAmount { get; set; }
        }

    }
}
