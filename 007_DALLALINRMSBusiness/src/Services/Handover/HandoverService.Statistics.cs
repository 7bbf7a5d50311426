/*
 * Statistics shared by handover and day settlement. LoadDishRecordsAsync reads the dish lines of
 * given bills and merges them into per-dish records, and GetSaleData rolls those records up by
 * category, department, dish and spec, with separate returned and gifted lists. FillOtherDataAsync
 * fills member, credit, group coupon and takeout figures from bill payments, settled bills and the
 * per-business-day online data that OnlineBusinessData buckets. When the network is up it then
 * adds member counts, balances and credit customer figures from the cloud.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.DaySettlement;
using DALLALIN.RMS.Models.ViewModels.Handover;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.Handover
{
    public partial class HandoverService
    {
        #region 菜品统计（交班与日结共用）

        /// <summary>
        /// 已结账单的菜品记录：按菜品、规格、大类、小类、出品部门合并；未退的计销售（其中赠送的另计赠菜），已退的计退菜（退菜金额按单价，已退的菜品金额为 0）
        /// </summary>
        internal static async Task<List<DaySettlementDishRecord>> LoadDishRecordsAsync(ISqlSugarClient db, List<long> consumptionIds)
        {
            // An empty id list returns early, so no query with an empty Contains is sent.
            if (consumptionIds.Count == 0)
            {
                return new List<DaySettlementDishRecord>();
            }
            var dishType = (int)OrderDishItemType.Dish;
            // Only lines with status 1, not marked as test and of the Dish item type are read.
            var dishes = await db.Queryable<PosOrderDishInfo>()
                .Where(t => consumptionIds.Contains(t.ConsumptionId) && t.StatusCode == 1 && t.IsTest == 0 && t.ItemType == dishType)
                .ToListAsync();
            // PackageFlag is part of the key, so the same dish sold alone and inside a package
            // yields two records.
            return dishes
                .GroupBy(t => new { t.ItemName, t.SpecName, t.BigItemTypeName, t.ItemTypeName, t.DepartmentName, t.PackageFlag })
                .Select(g =>
                {
                    // Lines split into sold and returned by IsReturn; gifts are a subset of sold,
                    // so gifted quantities are also in DishCount.
                    var sold = g.Where(t => t.IsReturn == 0).ToList();
                    var returned = g.Where(t => t.IsReturn != 0).ToList();
                    var given = sold.Where(t => t.FreeType != 0).ToList();
                    // Income subtracts the pay promo from the actual amount, and the return amount
                    // is rounded per line from unit price times quantity, so a price of 3.333
                    // times 3 gives 10.00.
                    return new DaySettlementDishRecord
                    {
                        DishName = g.Key.ItemName,
                        SpecName = g.Key.SpecName,
                        BigDishTypeName = g.Key.BigItemTypeName,
                        DishTypeName = g.Key.ItemTypeName,
                        DepartmentName = g.Key.DepartmentName,
                        PackageFlag = g.Key.PackageFlag,
                        DishCount = sold.Sum(t => t.ItemNum),
                        OriginAmount = sold.Sum(t => t.ItemOriginAmount),
                        PromoAmount = sold.Sum(t => t.ItemTotalPromoAmount),
                        IncomeAmount = sold.Sum(t => t.ItemActualAmount - t.ItemPayPromoAmount),
                        ReturnCount = returned.Sum(t => t.ItemNum),
                        ReturnAmount = returned.Sum(t => Math.Round(t.ItemOriginPrice * t.ItemNum, 2)),
                        GiftCount = given.Sum(t => t.ItemNum),
                        GiftAmount = given.Sum(t => t.ItemOriginAmount)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// 菜品统计：按大类、小类、出品部门、菜品、菜品+规格汇总销售，及退菜、赠菜
        /// </summary>
        internal static HandoverSaleDataViewModel GetSaleData(List<DaySettlementDishRecord> records)
        {
            // Only records with sales feed the summaries; a dish that was only returned is left
            // out of them but still reaches the return summary, which reads all records.
            var sold = (records ?? new List<DaySettlementDishRecord>()).Where(t => t.DishCount > 0).ToList();
            // Blank group names collect under 未分类, and each summary is ordered by sale amount,
            // highest first.
            List<HandoverDishStatisticsViewModel> Summary(Func<DaySettlementDishRecord, string> name) => sold
                .GroupBy(t => name(t).IsNullOrWhiteSpace() ? "未分类" : name(t))
                .Select(g => new HandoverDishStatisticsViewModel
                {
                    Name = g.Key,
                    SaleNum = g.Sum(t => t.DishCount),
                    SaleAmount = g.Sum(t => t.OriginAmount),
                    PromoAmount = g.Sum(t => t.PromoAmount),
                    SaleIncome = g.Sum(t => t.IncomeAmount)
                })
                .OrderByDescending(t => t.SaleAmount)
                .ToList();
            // The spec summary labels a dish with a spec as name(spec) and one without by its name
            // alone; the return and gift summaries group by dish name only.
            return new HandoverSaleDataViewModel
            {
                DishBigTypeSummary = Summary(t => t.BigDishTypeName),
                DishTypeSummary = Summary(t => t.DishTypeName),
                DepartmentSummary = Summary(t => t.DepartmentName),
                DishSummary = Summary(t => t.DishName),
                DishSpecSummary = Summary(t => t.SpecName.IsNullOrWhiteSpace() ? t.DishName : $"{t.DishName}({t.SpecName})"),
                DishReturnSummary = (records ?? new List<DaySettlementDishRecord>()).Where(t => t.ReturnCount > 0).GroupBy(t => t.DishName)
                    .Select(g => new HandoverDishReturnSummaryViewModel { DishName = g.Key, ReturnNum = g.Sum(t => t.ReturnCount), ReturnAmount = g.Sum(t => t.ReturnAmount) })
                    .ToList(),
                DishGiveSummary = sold.Where(t => t.GiftCount > 0).GroupBy(t => t.DishName)
                    .Select(g => new HandoverDishGiveSummaryViewModel { DishName = g.Key, GiveNum = g.Sum(t => t.GiftCount), GiveAmount = g.Sum(t => t.GiftAmount) })
                    .ToList()
            };
        }

        #endregion

        #region 会员、挂账、团购、外卖统计（交班与日结共用）

        /// <summary>
        /// 团购券支付的方式类型（美团、抖音、大众点评、电子小票；团购统计按它分页）
        /// </summary>
        private static readonly PaymentPatternType[] GroupCouponPatternTypes = { PaymentPatternType.MeiTuan, PaymentPatternType.Douyin, PaymentPatternType.DaZhongDianPin, PaymentPatternType.DianZiXiaoPiao };

        /// <summary>
        /// 云端收款单据的营业日（按门店的营业日切换时间）
        /// </summary>
        internal static DateTime OnlineBusinessDate(DateTime createdOn) => (createdOn - DataCache.Instance.BusinessDayStartTime).Date;

        /// <summary>
        /// 云端单据所在营业日的业务数据（会员余额变动、客户还款），没有时加入
        /// </summary>
        private static HandoverOnlineBusinessDataViewModel OnlineBusinessData(HandoverOnlineDataViewModel online, DateTime createdOn)
        {
            // Finds or creates the bucket for the creation time's business day, so documents of
            // one day share one object; with a day start of 05:00, a document created at 03:00
            // belongs to the previous day.
            var date = OnlineBusinessDate(createdOn);
            if (!online.HandoverBusinessDataDic.TryGetValue(date, out var data))
            {
                data = online.HandoverBusinessDataDic[date] = new HandoverOnlineBusinessDataViewModel();
            }
            return data;
        }

        /// <summary>
        /// 会员、挂账、团购、外卖统计：由账单收款（储值支付、挂账、团购券）、已结账单（外卖订单）及云端本期的充值与还款汇总；
        /// 会员数、卡余额与挂账客户（累计数、剩余可挂账额度）只在云端，联网时取截至本期结束的
        /// </summary>
        /// <param name="data">填入的营业日数据</param>
        /// <param name="pays">本期账单收款（支付成功的）</param>
        /// <param name="settled">本期已结账单</param>
        /// <param name="onlineDatas">本期云端的充值与还款</param>
        internal static async Task FillOtherDataAsync(ISqlSugarClient db, BusinessDateDataViewModel data, List<PosConsumptionPayInfo> pays, List<PosConsumptionInfo> settled,
            IEnumerable<HandoverOnlineBusinessDataViewModel> onlineDatas, DateTime beginTime, DateTime endTime, bool isNetOk)
        {
            // A null online sequence is treated as empty.
            var onlines = (onlineDatas ?? Enumerable.Empty<HandoverOnlineBusinessDataViewModel>()).ToList();

            // 会员：充值（云端）、卡余额消费（储值支付，本金与赠送）
            var recharges = onlines.SelectMany(t => t.MemberBalanceChange).ToList();
            // Stored-value payments count net of refunds and are split into principal and gift
            // parts.
            var cardPays = pays.Where(t => t.PaymentAccountType == (long)OnlinePaymentAccountType.储值支付).ToList();
            var member = data.MemberData;
            member.MemberRecharge = new HandoverMemberRechargeViewModel { RechargeAmount = recharges.Sum(t => t.TotalAmount), SelfAmount = recharges.Sum(t => t.SelfAmount), GiveAmount = recharges.Sum(t => t.GiveAmount) };
            member.MemberConsumption = new HandoverMemberRechargeViewModel
            {
                RechargeAmount = cardPays.Sum(t => t.PaidAmount - t.RefundAmount),
                SelfAmount = cardPays.Sum(t => t.PrincipalPaidAmount - t.RefundPrincipalAmount),
                GiveAmount = cardPays.Sum(t => t.GiftPaidAmount - t.RefundGiftAmount)
            };
            member.MemberSummary.RechargeAmount = member.MemberRecharge.RechargeAmount;
            member.MemberSummary.ConsumptionAmount = member.MemberConsumption.RechargeAmount;

            // 挂账：账单的挂账（按挂账客户）、云端的还款
            var creditPays = pays.Where(t => t.PaymentAccountType == (long)OnlinePaymentAccountType.挂账消费).ToList();
            var repayments = onlines.SelectMany(t => t.CreditData.CreditOrderDataList).ToList();
            var credit = data.CreditData;
            // The credit amount is net of refunds.
            credit.CreditSummaryData.CreditAmount = creditPays.Sum(t => t.PaidAmount - t.RefundAmount);
            credit.CreditSummaryData.CreditRepaymentAmount = repayments.Sum(t => t.CreditRepaymentAmount);
            // Bill credits and cloud repayments merge by customer name, with null becoming empty;
            // repayments carry id 0, so only bills count as orders and each bill counts once, so
            // two credit pays on one bill plus a repayment give an order count of 1.
            credit.CreditOrderDataList = creditPays.Select(t => (Name: t.CreditorName, t.ConsumptionId, Credit: t.PaidAmount - t.RefundAmount, Repayment: 0m))
                .Concat(repayments.Select(t => (Name: t.CreditCustomerName, ConsumptionId: 0L, Credit: 0m, Repayment: t.CreditRepaymentAmount)))
                .GroupBy(t => t.Name ?? string.Empty)
                .Select(g => new HandoverCreditOrderDataViewModel
                {
                    CreditCustomerName = g.Key,
                    OrderCount = g.Where(t => t.ConsumptionId > 0).Select(t => t.ConsumptionId).Distinct().Count(),
                    CreditAmount = g.Sum(t => t.Credit),
                    CreditRepaymentAmount = g.Sum(t => t.Repayment)
                })
                .ToList();

            // 团购：团购券支付（外卖平台的在线支付除外），按平台与券名
            data.GroupCouponDatas = pays.Where(t => GroupCouponPatternTypes.Contains(t.PaymentPatternType) && t.IsFromOnline == 0)
                .GroupBy(t => new { PaymentAccountType = (long)t.PaymentPatternType, CouponName = t.CouponName.IsNullOrWhiteSpace() ? t.PaymentName : t.CouponName })
                .Select(g => new HandoverGroupCouponDataViewModel
                {
                    PaymentAccountType = g.Key.PaymentAccountType,
                    CouponName = g.Key.CouponName,
                    OrderCount = g.Select(t => t.ConsumptionId).Distinct().Count(),
                    PayCount = g.Sum(t => Math.Max(t.CouponCounts, 1)),
                    OriginAmount = g.Sum(t => t.PaidAmount),
                    PromoAmount = g.Sum(t => t.PaidPromoAmount),
                    IncomeAmount = g.Sum(t => t.PaidIncomeAmount - t.RefundAmount)
                })
                .ToList();

            // 外卖：已结账单的三方外卖订单，按订单来源（平台）
            var sources = settled.ToDictionary(t => t.Id, t => (OrderSourceType)t.OrderSource);
            // The ids come from the settled bills, so only takeout orders of those bills are read.
            var consumptionIds = sources.Keys.ToList();
            // No query is sent when there are no settled bills.
            var takeouts = consumptionIds.Count == 0 ? new List<TpThirdTakeoutOrderInfo>() : await db.Queryable<TpThirdTakeoutOrderInfo>()
                .Where(t => consumptionIds.Contains(t.ConsumptionId) && t.StatusCode == 1)
                .ToListAsync();
            // Every takeout row was filtered by the map's keys, so the source lookup always finds
            // an entry.
            data.ThirdTakeoutOrderDatas = takeouts.GroupBy(t => sources[t.ConsumptionId])
                .Select(g => new HandoverThirdTakeoutOrderViewModel
                {
                    OrderSource = g.Key,
                    OrderCount = g.Count(),
                    DishAmount = g.Sum(t => t.DishAmount),
                    PlatformActivityPromoAmount = g.Sum(t => t.PlatformActivityPromoAmount),
                    MerchantActivityPromoAmount = g.Sum(t => t.MerchantActivityPromoAmount),
                    MerchantDeliveryPromoAmount = g.Sum(t => t.MerchantDeliveryPromoAmount),
                    MerchantOtherPromoAmount = g.Sum(t => t.MerchantOtherPromoAmount),
                    TotalPromoAmount = g.Sum(t => t.TotalPromoAmount),
                    DeliveryFeeAmount = g.Sum(t => t.DeliveryFeeAmount),
                    TotalAmount = g.Sum(t => t.TotalActualAmount),
                    PlatformCommissionAmount = g.Sum(t => t.PlatformCommissionAmount),
                    MerchantIncomeAmount = g.Sum(t => t.MerchantIncomeAmount)
                })
                .ToList();

            // Offline, the local figures stay and the cloud-only fields are left as they were.
            if (!isNetOk)
            {
                return;
            }
            try
            {
                // Member counts, new members and balances come from the cloud report for the same
                // period.
                var report = await new ReportApi().BusinessOverviewMemberData(new BusinessOverviewReportParamModel { BeginTime = beginTime, EndTime = endTime });
                if (report != null)
                {
                    member.MemberSummary.MemberCount = report.MemberSummary.MemberCount;
                    member.MemberSummary.NewMemberCount = report.MemberCount.NewTotalMemberCount;
                    member.MemberSummary.RechargeBalance = report.MemberSummary.RechargeBalance;
                    member.MemberCount = new HandoverMemberCountViewModel
                    {
                        TotalMemberCount = report.MemberCount.TotalMemberCount,
                        NewMemberCount = report.MemberCount.NewTotalMemberCount,
                        TotalRechargeMemberCount = report.MemberCount.RechargeMemberCount,
                        NewRechargeMemberCount = report.MemberCount.NewRechargeMemberCount
                    };
                    member.MemberBalance = new HandoverMemberRechargeViewModel { RechargeAmount = report.MemberBalance.RechargeAmount, SelfAmount = report.MemberBalance.SelfAmount, GiveAmount = report.MemberBalance.GiveAmount };
                }
                // All credit customers are read in one page, so the customer count covers every
                // customer, not only those with activity in the period.
                var customers = (await new CreditApi().GetCreditCustomerListAsync(new CreditCustomerListParamModel { SourceType = CreditCustomerSourceType.全部, Type = CreditCustomerType.全部, PageNum = 1, PageSize = int.MaxValue }))?.PagedList?.Items ?? new List<CreditCustomerListViewModel>();
                credit.CreditSummaryData.CreditCustomerCount = customers.Count;
                foreach (var row in credit.CreditOrderDataList)
                {
                    // Rows are matched to customers by name; a name with no match gets 0 remaining
                    // credit and the default source type.
                    var customer = customers.FirstOrDefault(t => t.Name == row.CreditCustomerName);
                    row.RemainingCreditAmount = customer?.RemainAmount ?? 0;
                    row.SourceType = (int)(customer?.SourceType ?? default);
                }
            }
            catch (Exception ex)
            {
                // Cloud failures are only logged, and the local figures filled above remain.
                LogUtil.Error("读取会员与挂账客户数据失败", ex);
            }
        }

        #endregion
    }
}
