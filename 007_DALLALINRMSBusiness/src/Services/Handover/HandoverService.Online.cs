/*
 * Collects payments taken in the cloud for a shift, or for a time range when day settlement passes
 * a zero handover id, and folds them into the handover result. LoadOnlineDataAsync queries the
 * deposit, credit and member APIs, turns each paid document into a one-order pay record through
 * OnlinePay, and also records member recharges and credit repayments per business day in the
 * online model's dictionary. AddOnlinePays later adds those pay lists to the result totals and,
 * when details are wanted, to per-day summaries, payment scene statistics and member pay
 * composition. SceneRow and Count are the shared find-or-create and accumulate helpers.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Handover;

namespace DALLALIN.RMS.Business.Services.Handover
{
    public partial class HandoverService
    {
        #region 线上收款

        /// <summary>
        /// 礼品卡的售卡与充值（充值单的充值方式）；其余充值单为会员充值
        /// </summary>
        private static readonly BusinessType[] GiftCardRechargeTypes =
        {
            BusinessType.GiftCardStoreValueConsumeWithBuyCard, BusinessType.CombineBuyGiftCard, BusinessType.PosRechargeGiftCard, BusinessType.POSPhysicalCardRecharge
        };

        /// <summary>
        /// 本班次在云端收取的款项（POS 收款时带上本班次的 HandoverId）：订金、会员充值、礼品卡、挂账还款、付费权益卡、付费券包，
        /// 各取已收款的单据（其后的退款不在此扣除）；PaymentAccountType 为单据的支付方式类型。
        /// 日结不按班次（handoverId 为 0），取 beginTime-endTime 内的充值、礼品卡、挂账还款、权益卡与券包单据（订金不取）
        /// </summary>
        internal static async Task<HandoverOnlineDataViewModel> LoadOnlineDataAsync(long handoverId, DateTime? beginTime = null, DateTime? endTime = null)
        {
            // The result object is created before the try, so a failure part way still returns
            // whatever was filled before it.
            var online = new HandoverOnlineDataViewModel();
            try
            {
                // 日结按订金单的营业日另取订金（DaySettlementService.LoadDepositPaysAsync）
                if (handoverId > 0)
                {
                    // PageSize int.MaxValue asks for all rows in a single page.
                    var deposits = await new DepositApi().GetDepositOrderListAsync(new DepositOrderListParamModel { HandoverId = handoverId, PageSize = int.MaxValue });
                    // The received amount is passed as both origin and income, so deposits never
                    // carry a promo amount.
                    online.DepositPays = (deposits?.PagedList?.Items ?? new List<DepositOrderListViewModel>())
                        .Where(t => t.Status != DepositOrderStatus.全部)
                        .Select(t => OnlinePay(BusinessType.Deposit, t.CreatedOn, t.ReceiveAmount, t.ReceiveAmount, t.PaymentPatternType, t.PaymentPatternName)).ToList();
                }

                // Null bounds are sent as default(DateTime) for this query.
                var credits = await new CreditApi().GetCreditTransactionListAsync(new CreditTransactionListParamModel { HandoverId = handoverId, BeginTime = beginTime ?? default, EndTime = endTime ?? default, TransactionType = CreditTransactionType.Repayment, PageSize = int.MaxValue });
                // Coupons count as promo on repayments: a repayment of 100 with a coupon of 20
                // gives income 80 and promo 20.
                online.CreditRepaymentPays = (credits?.PagedList?.Items ?? new List<CreditTransactionListViewModel>())
                    .Select(t => OnlinePay(BusinessType.挂账还款, t.CreatedOn, t.TransactionAmount, t.TransactionAmount - t.CouponAmount, t.PaymentPatternType, t.PaymentPatternName)).ToList();
                // 挂账统计：按营业日记下各客户的还款
                foreach (var credit in credits?.PagedList?.Items ?? new List<CreditTransactionListViewModel>())
                {
                    // The per-day credit row takes the gross transaction amount, not the amount
                    // net of coupons, and goes into the business day of its creation time.
                    OnlineBusinessData(online, credit.CreatedOn).CreditData.CreditOrderDataList.Add(new HandoverCreditOrderDataViewModel
                    {
                        CreatedDate = credit.CreatedOn, SourceType = 1, CreditCustomerName = credit.CreditCustomerName, CreditRepaymentAmount = credit.TransactionAmount
                    });
                }

                var memberApi = new MemberApi();
                // Unlike the credit query, missing bounds become DateTime.MinValue here, and a
                // null response becomes an empty list.
                var recharges = (await memberApi.RechargeQueryPageList(new QueryRechargePageListParamModel { HandoverId = handoverId, BeginTime = beginTime ?? DateTime.MinValue, EndTime = endTime ?? DateTime.MinValue, PageSize = int.MaxValue }))?.Items ?? new();
                // Refunded orders still count because IsPaidOrder accepts Refund; later refunds
                // are not subtracted here.
                var rechargePays = recharges.Where(t => IsPaidOrder(t.OrderStatus))
                    .Select(t => OnlinePay(t.RechargeType, t.CreatedOn, t.SelfAmount, t.SelfAmount, t.PaymentPatternType, t.PaymentPatternName)).ToList();
                // The same paid list is split by recharge type, so every paid recharge lands in
                // exactly one of the two lists.
                online.RechargePays = rechargePays.Where(t => !GiftCardRechargeTypes.Contains(t.BusinessType)).ToList();
                online.GiftCardPays = rechargePays.Where(t => GiftCardRechargeTypes.Contains(t.BusinessType)).ToList();
                // 会员统计：按营业日记下会员充值（本金与赠送）
                foreach (var recharge in recharges.Where(t => IsPaidOrder(t.OrderStatus) && !GiftCardRechargeTypes.Contains(t.RechargeType)))
                {
                    // Only member recharges reach the member statistics; the given amount is total
                    // minus self amount, so a recharge of 120 paid with 100 records 20 given.
                    OnlineBusinessData(online, recharge.CreatedOn).MemberBalanceChange.Add(new HandoverMemberBalanceChangeViewModel
                    {
                        CreatedDate = recharge.CreatedOn, BusinessType = recharge.RechargeType, TotalAmount = recharge.TotalRechargeAmount,
                        SelfAmount = recharge.SelfAmount, GiveAmount = recharge.TotalRechargeAmount - recharge.SelfAmount, BillCount = 1
                    });
                }

                // Equity cards and coupon packages pass the nullable times straight through to the
                // API.
                var equitiesCards = (await memberApi.EquitiesCardBuyQueryPageList(new QueryEquitiesCardPageListParamModel { HandoverId = handoverId, BeginTime = beginTime, EndTime = endTime, PageSize = int.MaxValue }))?.Items ?? new();
                online.EquitiesCardPays = equitiesCards.Where(t => IsPaidOrder(t.OrderStatus))
                    .Select(t => OnlinePay(BusinessType.BuyMemEquitiesCard, t.CreatedOn, t.PayAmount, t.PayAmount, t.PaymentPatternType, t.PaymentPatternName)).ToList();

                var couponPackages = (await memberApi.CouponPackageBuyQueryPageList(new QueryCouponPackageBuyPageListParamModel { HandoverId = handoverId, BeginTime = beginTime, EndTime = endTime, PageSize = int.MaxValue }))?.Items ?? new();
                online.CouponPackagePays = couponPackages.Where(t => IsPaidOrder(t.OrderStatus))
                    .Select(t => OnlinePay(BusinessType.Member_BuyCouponPackage, t.CreatedOn, t.PayAmount, t.PayAmount, t.PaymentPatternType, t.PaymentPatternName)).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the handover goes on with partial online
                // data.
                LogUtil.Error("交班读取线上收款失败", ex);
            }
            return online;
        }

        /// <summary>
        /// 已收款的会员单据：支付成功，或支付后退款
        /// </summary>
        private static bool IsPaidOrder(MemberOrderStatus status) => status == MemberOrderStatus.PaySuccess || status == MemberOrderStatus.Refund;

        /// <summary>
        /// Each cloud document counts as one order, and promo is origin minus income, which is zero
        /// except for credit repayments with coupons.
        /// </summary>
        private static HandoverPayRecordViewModel OnlinePay(BusinessType businessType, DateTime createdOn, decimal originAmount, decimal incomeAmount, int paymentPatternType, string paymentPatternName) => new()
        {
            BusinessType = businessType,
            CreatedDate = createdOn,
            OriginAmount = originAmount,
            IncomeAmount = incomeAmount,
            PromoAmount = originAmount - incomeAmount,
            PaymentAccountType = paymentPatternType,
            PaymentAccountTypeName = paymentPatternName,
            OrderCount = 1
        };

        /// <summary>
        /// 计入线上收款：交班总额、收银员收款、现金；统计明细时按营业日计入收款汇总、收款场景统计（营业收款取计入营业收款的账单收款）与会员收款组成
        /// </summary>
        private static void AddOnlinePays(HandoverResultViewModel result, DateTime handoverBusinessDate, bool isCalcDetail)
        {
            // The table ties each pay list to its column in the scene statistics and, for
            // member-type lists, to a column in the member pay composition; a null composition
            // selector means the list has none.
            var online = result.OnlineDataRecords;
            var scenes = new (List<HandoverPayRecordViewModel> Pays, Func<HandoverPaySceneStatisticsViewModel, HandoverOrderCountAndAmountViewModel> Scene, Func<HandoverMemberPayComposeViewModel, HandoverOrderCountAndAmountViewModel> Compose)[]
            {
                (online.DepositPays, t => t.DepositPay, null),
                (online.CreditRepaymentPays, t => t.CreditRepayment, null),
                (online.GiftCardPays, t => t.GiftCardPay, null),
                (online.RechargePays, t => t.MemberPay, t => t.MemberRecharge),
                (online.EquitiesCardPays, t => t.MemberPay, t => t.EquitiesCard),
                (online.CouponPackagePays, t => t.MemberPay, t => t.CouponPackage)
            };
            var pays = scenes.SelectMany(t => t.Pays).ToList();
            // Totals are raised whether or not details are calculated; a pay counts as cash only
            // when its account type equals CashPaymentPatternType.
            result.TotalCashFee += pays.Where(t => t.PaymentAccountType == CashPaymentPatternType).Sum(t => t.IncomeAmount);
            result.TotalOperatorFee += pays.Sum(t => t.IncomeAmount);
            result.TotalHandoverFee += pays.Sum(t => t.IncomeAmount);
            // Summary-only runs stop here and leave the per-day data untouched.
            if (!isCalcDetail)
            {
                return;
            }

            // This pass runs before online pays are added to the day summaries, so the business
            // pay column reflects only the bill payments already there, minus excluded account
            // types.
            foreach (var day in result.BusinessDayPayDatas)
            {
                foreach (var summary in day.PayData.PayRecordSummarys.Where(t => !result.ExcludePayAccountType.Contains(t.PaymentAccountType)))
                {
                    Count(SceneRow(day.PayData, summary.PaymentAccountType, summary.PaymentAccountTypeName).BusinessPay, summary.OrderCount, summary.IncomeAmount);
                }
            }
            foreach (var (list, scene, compose) in scenes)
            {
                foreach (var pay in list)
                {
                    // 营业日按门店的营业日切换时间，不早于班次的营业日
                    var date = OnlineBusinessDate(pay.CreatedDate);
                    // A pay whose business day falls before the shift's business day is clamped
                    // onto the shift's day.
                    date = date < handoverBusinessDate.Date ? handoverBusinessDate.Date : date;
                    // Days are matched by date, and a missing day is created so every online pay
                    // has a bucket.
                    var day = result.BusinessDayPayDatas.FirstOrDefault(t => t.DataDate == date);
                    if (day == null)
                    {
                        day = new BusinessDateDataViewModel { DataDate = date };
                        result.BusinessDayPayDatas.Add(day);
                    }
                    var payData = day.PayData;
                    Count(scene(SceneRow(payData, pay.PaymentAccountType, pay.PaymentAccountTypeName)), pay.OrderCount, pay.IncomeAmount);
                    if (compose != null)
                    {
                        // Rows are matched by account type name, here and in the summary and scene
                        // lookups, so two account types sharing a name merge into one row.
                        var row = payData.MemberPayComposes.FirstOrDefault(t => t.PaymentAccountTypeName == pay.PaymentAccountTypeName);
                        if (row == null)
                        {
                            row = new HandoverMemberPayComposeViewModel { PaymentAccountType = pay.PaymentAccountType, PaymentAccountTypeName = pay.PaymentAccountTypeName, MemberRecharge = new(), EquitiesCard = new(), CouponPackage = new() };
                            payData.MemberPayComposes.Add(row);
                        }
                        Count(compose(row), pay.OrderCount, pay.IncomeAmount);
                    }
                    var summary = payData.PayRecordSummarys.FirstOrDefault(t => t.PaymentAccountTypeName == pay.PaymentAccountTypeName);
                    if (summary == null)
                    {
                        summary = new HandoverPayRecordSummaryViewModel { PaymentAccountType = pay.PaymentAccountType, PaymentAccountTypeName = pay.PaymentAccountTypeName };
                        payData.PayRecordSummarys.Add(summary);
                    }
                    summary.OriginAmount += pay.OriginAmount;
                    summary.IncomeAmount += pay.IncomeAmount;
                    summary.PromoAmount += pay.PromoAmount;
                    summary.OrderCount += pay.OrderCount;
                    // Online income adds to the day's business fee and operator fee, and to its
                    // cash fee only for the cash account type.
                    payData.TotalPay.BusinessFee += pay.IncomeAmount;
                    payData.TotalPay.TotalOperatorFee += pay.IncomeAmount;
                    payData.TotalPay.TotalCashFee += pay.PaymentAccountType == CashPaymentPatternType ? pay.IncomeAmount : 0;
                }
            }
            // Days created above may have been appended out of order, so the list is sorted by
            // date again.
            result.BusinessDayPayDatas = result.BusinessDayPayDatas.OrderBy(t => t.DataDate).ToList();
        }

        /// <summary>
        /// 收款场景统计中该结算方式的一行（没有时加入，各场景从 0 起）
        /// </summary>
        private static HandoverPaySceneStatisticsViewModel SceneRow(HandoverPayDataViewModel payData, long paymentAccountType, string paymentAccountTypeName)
        {
            // Lookup is by account type name; a new row starts with fresh business, member and
            // credit repayment counters.
            var row = payData.PaySceneStatistics.FirstOrDefault(t => t.PaymentAccountTypeName == paymentAccountTypeName);
            if (row == null)
            {
                row = new HandoverPaySceneStatisticsViewModel
                {
                    PaymentAccountType = paymentAccountType,
                    PaymentAccountTypeName = paymentAccountTypeName,
                    BusinessPay = new(),
                    MemberPay = new(),
                    CreditRepayment = new()
                };
                payData.PaySceneStatistics.Add(row);
            }
            return row;
        }

        /// <summary>
        /// Adds to the counter object in place, so the caller's row is updated directly.
        /// </summary>
        private static void Count(HandoverOrderCountAndAmountViewModel item, int orderCount, decimal incomeAmount)
        {
            item.OrderCount += orderCount;
            item.IncomeAmount += incomeAmount;
        }

        #endregion
    }
}
