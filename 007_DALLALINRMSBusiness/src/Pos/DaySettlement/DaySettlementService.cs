/*
 * Builds the day-end settlement for a business day. It reads the day's bills and successful
 * payments from the local database, plus cloud deposit, member, gift card and credit repayment
 * takings when online, and condenses them into a DataRecord of pay, order and dish rows. It then
 * derives the pay, business and sale views from that record alone. Because the views are derived
 * only from DataRecord, a saved settlement can be viewed again by passing its stored result back:
 * loading is skipped and the views are recomputed. SubmitDaySettlement stores the whole result as
 * JSON with a per-day sequence number and clears the cached settlement list. Records can also be
 * listed per day and printed.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.DaySettlement;
using DALLALIN.RMS.Models.ViewModels.DaySettlement;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Handover;
using DALLALIN.RMS.Print;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.DaySettlement
{
    /// <summary>
    /// 日结服务：按营业日（或手动时间段）汇总账单与收款，保存日结记录（营业日期由最后一次日结推进），查询日结记录与打印日结单
    /// </summary>
    public class DaySettlementService : CommonBusiness
    {
        /// <summary>
        /// 已结账的账单状态
        /// </summary>
        private const int SettledConsumptionStatus = (int)DiningOrderStatus.ClearPaid;

        /// <summary>
        /// 支付记录状态：正常（与下单引擎写入、读回支付记录所用的值一致）
        /// </summary>
        private const int PayStatusNormal = 1;

        /// <summary>
        /// 日结记录状态：正常
        /// </summary>
        private const int DaySettlementStatusNormal = 1;

        /// <summary>
        /// 创建日结服务
        /// </summary>
        public static DaySettlementService CreateService()
        {
            return new DaySettlementService();
        }

        #region 统计

        /// <summary>
        /// 统计营业日的日结数据
        /// </summary>
        /// <param name="businessDate">营业日期</param>
        /// <param name="timeRange">手动日结时间段（自动日结为空：按营业日切换时间取一整天）</param>
        /// <param name="isNetOk">网络是否正常（否则为离线数据）</param>
        /// <param name="settledResult">已保存的日结结果（查看已日结的记录时传入，沿用其时间段、方式、操作人与日结时间）</param>
        public async Task<DaySettlementResultViewModel> GetResultByBusinessDateAsync(DateTime businessDate, DateTimeRange timeRange, bool isNetOk, DaySettlementResultViewModel settledResult = null)
        {
            // 已日结的记录按其保存的营业日
            businessDate = (settledResult?.BusinessDate ?? businessDate).Date;
            // The time range is chosen in this order: a saved settlement's own range, then a
            // manual range, otherwise the whole business day. A range whose end is not after its
            // begin is ignored and falls through to the next choice.
            DateTime beginTime;
            DateTime endTime;
            if (settledResult != null && settledResult.EndTime > settledResult.BeginTime)
            {
                beginTime = settledResult.BeginTime;
                endTime = settledResult.EndTime;
            }
            else if (timeRange != null && timeRange.EndTime > timeRange.BeginTime)
            {
                beginTime = timeRange.BeginTime;
                endTime = timeRange.EndTime;
            }
            else
            {
                // Whole-day window: with a day start time of 06:00, it runs from 06:00 on the
                // business date to 05:59:59 the next day, and the filters include both ends.
                beginTime = businessDate + DataCache.Instance.BusinessDayStartTime;
                endTime = beginTime.AddDays(1).AddSeconds(-1);
            }

            // Mode falls back to ByBusinessDate only when no manual range object was passed, and
            // to ByNaturalDay otherwise, even if that range was discarded above for being empty.
            // Operator fields prefer the saved result, then the signed-in user. DaySettlementTime
            // stays default for a fresh result, and SubmitDaySettlement later stamps it with the
            // current time.
            var result = new DaySettlementResultViewModel
            {
                BusinessDate = businessDate,
                BeginTime = beginTime,
                EndTime = endTime,
                IsOffline = !isNetOk,
                DaySettlementMode = settledResult?.DaySettlementMode > 0
                    ? settledResult.DaySettlementMode
                    : (int)(timeRange == null ? DaySettlementMode.ByBusinessDate : DaySettlementMode.ByNaturalDay),
                OperatorId = settledResult?.OperatorId ?? ServiceContext.Current?.User?.StaffId ?? 0,
                OperatorSerial = settledResult?.OperatorSerial ?? ServiceContext.Current?.User?.WorkCode,
                OperatorName = settledResult?.OperatorName ?? ServiceContext.Current?.User?.UserName,
                DaySettlementTime = settledResult?.DaySettlementTime ?? default
            };

            // A saved result supplies its own counts and record, so nothing is read from the
            // database; a missing record becomes an empty one so the fill steps below can still
            // run.
            if (settledResult != null)
            {
                // 已日结：按保存的流水记录重新汇总
                result.SettledOrderNum = settledResult.SettledOrderNum;
                result.NotSettledOrderNum = settledResult.NotSettledOrderNum;
                result.DataRecord = settledResult.DataRecord ?? new DaySettlementDataRecord();
            }
            else
            {
                await LoadDataRecordAsync(result, businessDate, timeRange, beginTime, endTime);
            }

            // All three steps read only DataRecord, so it must be filled before they run. Each
            // step overwrites its own section, so the views stored in a saved result are rebuilt
            // rather than reused.
            FillPayData(result);
            FillBusinessData(result);
            FillSaleData(result);
            // These sections are copied directly from the record without any recomputation.
            result.MemberData = result.DataRecord.OnlineRecord.MemberData;
            result.CreditData = result.DataRecord.OnlineRecord.CreditData;
            result.GroupCouponDatas = result.DataRecord.GroupCouponReocrds;
            result.ThirdTakeoutOrderDatas = result.DataRecord.ThirdTakeoutOrderReocrds;
            return result;
        }

        /// <summary>
        /// 从数据库读取营业日（手动时间段内）的账单与收款，生成日结流水记录和账单数
        /// </summary>
        private async Task LoadDataRecordAsync(DaySettlementResultViewModel result, DateTime businessDate, DateTimeRange timeRange, DateTime beginTime, DateTime endTime)
        {
            // Bills and payments are selected by business date in the query, and narrowed by
            // creation time only when a manual range is given. A whole-day settlement therefore
            // counts everything stamped with the date, whatever its clock time.
            var db = GetDb();
            // 营业日内的账单；手动时间段时按开单时间再取时间段内的
            var consumptions = await db.Queryable<PosConsumptionInfo>()
                .Where(t => t.StatusCode == 1 && t.IsTest == 0 && t.BusinessDate == businessDate)
                .ToListAsync();
            if (timeRange != null)
            {
                consumptions = consumptions.Where(t => t.CreatedOn >= beginTime && t.CreatedOn <= endTime).ToList();
            }
            // Both counts use the handover rules, so a bill that matches neither rule appears in
            // neither count.
            var settled = consumptions.Where(HandoverService.IsSettledBill).ToList();
            result.SettledOrderNum = settled.Count;
            result.NotSettledOrderNum = consumptions.Count(HandoverService.IsNotSettledBill);

            var pays = await db.Queryable<PosConsumptionPayInfo>()
                .Where(t => t.StatusCode == PayStatusNormal && t.IsTest == 0 && t.BusinessDate == businessDate)
                .ToListAsync();
            // Success and time filtering run in memory on the loaded rows. The rows are then
            // grouped by bill, payment type, name, deposit flag and refund flag, and each group
            // counts as one order. For example, a group with 100 paid and 100 paid income gives
            // origin 100 and income 100, while a refund row with 30 refunded and nothing paid
            // gives origin 30 and income -30.
            pays = pays.Where(t => t.IsSuccessPay).ToList();
            if (timeRange != null)
            {
                pays = pays.Where(t => t.CreatedOn >= beginTime && t.CreatedOn <= endTime).ToList();
            }

            // 收款流水：同一账单同一支付方式合为一条（计一单）
            result.DataRecord.LocalPayDataRecords = pays
                .GroupBy(t => new { t.ConsumptionId, t.PaymentAccountType, t.PaymentName, t.IsForDeposit, IsRefund = t.RefundAmount > 0 })
                .Select(g => new DaySettlementPayRecord
                {
                    BusinessType = g.Key.IsForDeposit == 1 ? BusinessType.Deposit : BusinessType.Cost,
                    IsRefund = g.Key.IsRefund,
                    OriginAmount = g.Sum(t => t.PaidAmount + t.RefundAmount),
                    IncomeAmount = g.Sum(t => t.PaidIncomeAmount - t.RefundAmount),
                    PromoAmount = g.Sum(t => t.PaidPromoAmount),
                    PaymentAccountType = g.Key.PaymentAccountType,
                    PaymentAccountTypeName = g.Key.PaymentName,
                    OrderCount = 1
                })
                .ToList();

            // This stays empty when offline, so member balance changes and the online inputs to
            // FillOtherDataAsync are empty as well.
            IEnumerable<HandoverOnlineBusinessDataViewModel> onlineDatas = new List<HandoverOnlineBusinessDataViewModel>();
            // 订金收款在云端：联网时取营业日收取的订金单（按订金单计一笔）
            if (!result.IsOffline)
            {
                // Deposits are read for the calendar day of the business date, 00:00 to 23:59:59,
                // and not for the settlement window that the other cloud data below uses.
                result.DataRecord.OnlineRecord.DepositPays = await LoadDepositPaysAsync(businessDate, businessDate.AddDays(1).AddSeconds(-1));
                // 会员充值、礼品卡、挂账还款、付费权益卡、付费券包也在云端收取：取时间段内的
                var online = await HandoverService.LoadOnlineDataAsync(0, beginTime, endTime);
                // Cloud rows keep only business type, amounts, name and order count; DayPays
                // leaves PaymentAccountType unset.
                result.DataRecord.OnlineRecord.RechargePays = DayPays(online.RechargePays);
                result.DataRecord.OnlineRecord.GiftCardPays = DayPays(online.GiftCardPays);
                result.DataRecord.OnlineRecord.CreditRepaymentPays = DayPays(online.CreditRepaymentPays);
                result.DataRecord.OnlineRecord.EquitiesCardPays = DayPays(online.EquitiesCardPays);
                result.DataRecord.OnlineRecord.CouponPackagePays = DayPays(online.CouponPackagePays);
                onlineDatas = online.HandoverBusinessDataDic.Values;
            }

            // 会员、挂账、团购、外卖（与交班同一算法；会员数、卡余额、挂账客户为日结时云端的数据，随日结保存）
            var other = new BusinessDateDataViewModel { DataDate = businessDate };
            // The already filtered payments and settled bills are passed in, so the shared
            // handover calculation works on the same window and bill set as this settlement.
            await HandoverService.FillOtherDataAsync(db, other, pays, settled, onlineDatas, beginTime, endTime, !result.IsOffline);
            // Copy round-trips each value through JSON, so only properties whose names match the
            // target type carry over into the record.
            result.DataRecord.OnlineRecord.MemberData = Copy<DaySettlementOnlineRecord.DaySettlementMemberDataRecord>(other.MemberData);
            result.DataRecord.OnlineRecord.CreditData = Copy<DaySettlementOnlineRecord.DaySettlementCreditDataRecord>(other.CreditData);
            result.DataRecord.OnlineRecord.MemberBalanceChange = Copy<List<DaySettlementMemberBalanceChangeRecord>>(onlineDatas.SelectMany(t => t.MemberBalanceChange));
            result.DataRecord.GroupCouponReocrds = Copy<List<DaySettlementGroupCouponRecord>>(other.GroupCouponDatas);
            result.DataRecord.ThirdTakeoutOrderReocrds = Copy<List<DaySettlementThirdTakeoutOrderReocrd>>(other.ThirdTakeoutOrderDatas);

            // 已结账单的菜品：按菜品、规格、类别、出品部门合并
            result.DataRecord.DishRecords = await HandoverService.LoadDishRecordsAsync(db, settled.Select(t => t.Id).ToList());

            // 已结账单：按订单类型与来源汇总
            result.DataRecord.OrderRecords = settled
                .GroupBy(t => new { t.OrderType, t.OrderSource })
                .Select(g => new DaySettlementOrderRecord
                {
                    OrderStatus = SettledConsumptionStatus,
                    OrderType = (OrderType)g.Key.OrderType,
                    OrderSource = (OrderSourceType)g.Key.OrderSource,
                    OrderCount = g.Count(),
                    OriginAmount = g.Sum(t => t.TotalOriginAmount),
                    PromoAmount = g.Sum(t => t.TotalPromoAmount),
                    IncomeAmount = g.Sum(t => t.TotalIncomeAmount),
                    PeopleCount = g.Sum(t => t.PeopleNum),
                    TableCount = g.Count(t => !t.TableIds.IsNullOrWhiteSpace()),
                    TotalMinutes = g.Sum(t => t.TotalMinutes),
                    ServiceIncomeAmount = g.Sum(t => t.ServiceIncomeAmount)
                })
                .ToList();
        }

        /// <summary>
        /// 交班的统计转为日结的记录（两者的模型字段同名）
        /// </summary>
        private static T Copy<T>(object value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        /// <summary>
        /// 云端收款单据转为日结收款流水（如订金收款流水，按支付方式名称与账单收款合为一行）
        /// </summary>
        private static List<DaySettlementPayRecord> DayPays(List<HandoverPayRecordViewModel> pays) => pays.Select(t => new DaySettlementPayRecord
        {
            BusinessType = t.BusinessType,
            OriginAmount = t.OriginAmount,
            IncomeAmount = t.IncomeAmount,
            PromoAmount = t.PromoAmount,
            PaymentAccountTypeName = t.PaymentAccountTypeName,
            OrderCount = t.OrderCount
        }).ToList();

        /// <summary>
        /// 云端时间段内收取的订金单（未支付的除外），转为订金收款流水
        /// </summary>
        private static async Task<List<DaySettlementPayRecord>> LoadDepositPaysAsync(DateTime beginTime, DateTime endTime)
        {
            // Any failure, including the API call itself, is logged and yields an empty list, so
            // the settlement continues with no deposit takings instead of failing.
            try
            {
                // PageSize int.MaxValue requests every order in one page. A null response or page
                // becomes an empty list, and orders whose status is 全部 are dropped.
                var deposits = await new DepositApi().GetDepositOrderListAsync(new DepositOrderListParamModel { BeginTime = beginTime, EndTime = endTime, PageSize = int.MaxValue });
                return (deposits?.PagedList?.Items ?? new List<DepositOrderListViewModel>())
                    .Where(t => t.Status != DepositOrderStatus.全部)
                    .Select(t => new DaySettlementPayRecord
                    {
                        BusinessType = BusinessType.Deposit,
                        OriginAmount = t.ReceiveAmount,
                        IncomeAmount = t.ReceiveAmount,
                        PaymentAccountTypeName = t.PaymentPatternName,
                        OrderCount = 1
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                LogUtil.Error("日结读取订金收款失败", ex);
                return new List<DaySettlementPayRecord>();
            }
        }

        /// <summary>
        /// 收款数据（由收款流水与云端收款汇总）：按支付方式汇总、收款合计（营业收款、订金、会员、挂账还款、礼品卡分开）。
        /// 账单的储值、挂账、订金、礼品卡支付用的是别处收的钱（如订金计在订金收款里），未设置计入营业收款的不计收款
        /// </summary>
        private static void FillPayData(DaySettlementResultViewModel result)
        {
            // Local rows whose payment type is in the exclusion list are summarised separately by
            // FillExcludePays and kept out of every total below.
            var localRecords = result.DataRecord.LocalPayDataRecords ?? new List<DaySettlementPayRecord>();
            var excludeRules = result.PayData.ExcludeBusinessPayPaymentRules = HandoverService.GetExcludePayAccountTypes();
            HandoverService.FillExcludePays(localRecords.Select(t => (t.PaymentAccountType, t.OrderCount, t.IncomeAmount)), excludeRules,
                result.PayData.ExcludeBusinessPayPaymentAmounts, result.PayData.ExcludePayRecordSummarys);
            var online = result.DataRecord.OnlineRecord ?? new DaySettlementOnlineRecord();
            // The member total is made of recharge, equities card and coupon package takings.
            var memberPays = online.RechargePays.Concat(online.EquitiesCardPays).Concat(online.CouponPackagePays).ToList();
            // records holds the takings that count: local rows that are not excluded, plus all
            // cloud rows. Summary rows group on type and name together, and cloud rows carry no
            // type, so a cloud row and a local row with the same name fall into separate rows
            // unless the local type equals the default. The summary is sorted by income, highest
            // first.
            var records = localRecords.Where(t => !excludeRules.Contains(t.PaymentAccountType))
                .Concat(online.DepositPays).Concat(memberPays).Concat(online.CreditRepaymentPays).Concat(online.GiftCardPays).ToList();
            result.PayData.PayRecordSummarys = records
                .GroupBy(t => new { t.PaymentAccountType, t.PaymentAccountTypeName })
                .Select(g => new DaySettlementPayRecordSummaryViewModel
                {
                    PaymentAccountType = g.Key.PaymentAccountType,
                    PaymentAccountTypeName = g.Key.PaymentAccountTypeName,
                    OriginAmount = g.Sum(t => t.OriginAmount),
                    IncomeAmount = g.Sum(t => t.IncomeAmount),
                    PromoAmount = g.Sum(t => t.PromoAmount),
                    OrderCount = g.Sum(t => t.OrderCount)
                })
                .OrderByDescending(t => t.IncomeAmount)
                .ToList();

            // BusinessAmount and DepositAmount filter records by business type, so local payments
            // flagged IsForDeposit add to DepositAmount alongside cloud deposits. TotalAmount sums
            // every record: for example, business 500, deposit 100 and member 200 give 800 when
            // credit repayment and gift card are zero.
            result.PayData.TotalPay = new DaySettlementTotalPayViewModel
            {
                BusinessAmount = records.Where(t => t.BusinessType == BusinessType.Cost).Sum(t => t.IncomeAmount),
                DepositAmount = records.Where(t => t.BusinessType == BusinessType.Deposit).Sum(t => t.IncomeAmount),
                MemberAmount = memberPays.Sum(t => t.IncomeAmount),
                CreditRepaymentAmount = online.CreditRepaymentPays.Sum(t => t.IncomeAmount),
                GiftCardAmount = online.GiftCardPays.Sum(t => t.IncomeAmount),
                TotalAmount = records.Sum(t => t.IncomeAmount)
            };

            // 收款场景统计（营业收款为计入营业收款的账单收款）与会员收款组成：每个结算方式名称一行
            var scenes = new (IEnumerable<DaySettlementPayRecord> Pays, Func<DaySettlementPaySceneStatisticsViewModel, DaySettlementOrderCountAndAmountViewModel> Scene, Func<DaySettlementMemberPayComposeViewModel, DaySettlementOrderCountAndAmountViewModel> Compose)[]
            {
                (records.Where(t => t.BusinessType == BusinessType.Cost), t => t.BusinessPay, null),
                (online.DepositPays, t => t.DepositPay, null),
                (online.CreditRepaymentPays, t => t.CreditRepayment, null),
                (online.GiftCardPays, t => t.GiftCardPay, null),
                (online.RechargePays, t => t.MemberPay, t => t.MemberRecharge),
                (online.EquitiesCardPays, t => t.MemberPay, t => t.EquitiesCard),
                (online.CouponPackagePays, t => t.MemberPay, t => t.CouponPackage)
            };
            // Rows are matched by payment name only, so the same name from different scenes shares
            // one row, and that row's PaymentAccountType comes from the first pay seen. For
            // example, one name used by both bills and recharges adds to BusinessPay and MemberPay
            // of a single row, and the recharge also adds to MemberRecharge of a single compose
            // row.
            foreach (var (pays, scene, compose) in scenes)
            {
                foreach (var pay in pays)
                {
                    var row = result.PayData.PaySceneStatistics.FirstOrDefault(t => t.PaymentAccountTypeName == pay.PaymentAccountTypeName);
                    if (row == null)
                    {
                        row = new DaySettlementPaySceneStatisticsViewModel { PaymentAccountType = pay.PaymentAccountType, PaymentAccountTypeName = pay.PaymentAccountTypeName };
                        result.PayData.PaySceneStatistics.Add(row);
                    }
                    Count(scene(row), pay);
                    if (compose != null)
                    {
                        var composeRow = result.PayData.MemberPayComposes.FirstOrDefault(t => t.PaymentAccountTypeName == pay.PaymentAccountTypeName);
                        if (composeRow == null)
                        {
                            // New compose rows start with all three parts as empty objects, so
                            // whichever selector runs has a part to add into.
                            composeRow = new DaySettlementMemberPayComposeViewModel { PaymentAccountType = pay.PaymentAccountType, PaymentAccountTypeName = pay.PaymentAccountTypeName, MemberRecharge = new(), EquitiesCard = new(), CouponPackage = new() };
                            result.PayData.MemberPayComposes.Add(composeRow);
                        }
                        Count(compose(composeRow), pay);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one pay record's order count and income into a scene or compose cell; origin and
        /// promo amounts are not accumulated here.
        /// </summary>
        private static void Count(DaySettlementOrderCountAndAmountViewModel item, DaySettlementPayRecord pay)
        {
            item.OrderCount += pay.OrderCount;
            item.IncomeAmount += pay.IncomeAmount;
        }

        /// <summary>
        /// 营业数据（由已结账单记录汇总）：营业额、优惠、实收、单数，按订单来源统计
        /// </summary>
        private static void FillBusinessData(DaySettlementResultViewModel result)
        {
            // Only rows with the settled status are summed; a null list gives zero totals and no
            // source rows.
            var orders = (result.DataRecord.OrderRecords ?? new List<DaySettlementOrderRecord>())
                .Where(t => t.OrderStatus == SettledConsumptionStatus).ToList();
            result.BusinessData.Summary = new DaySettlementBusinessSummaryViewModel
            {
                OriginAmount = orders.Sum(t => t.OriginAmount),
                PromoAmount = orders.Sum(t => t.PromoAmount),
                IncomeAmount = orders.Sum(t => t.IncomeAmount),
                OrderCount = orders.Sum(t => t.OrderCount)
            };
            // Source rows are ordered by ascending OrderSource value.
            result.BusinessData.OrderSourceStatistics = orders
                .GroupBy(t => t.OrderSource)
                .OrderBy(g => g.Key)
                .Select(g => new DaySettlementOrderSourceStatistics
                {
                    OrderSource = g.Key,
                    OrderCount = g.Sum(t => t.OrderCount),
                    OriginAmount = g.Sum(t => t.OriginAmount),
                    PromoAmount = g.Sum(t => t.PromoAmount),
                    IncomeAmount = g.Sum(t => t.IncomeAmount),
                    PeopleCount = g.Sum(t => t.PeopleCount)
                })
                .ToList();
        }

        /// <summary>
        /// 菜品统计（由菜品记录汇总，与交班同一算法）：按大类、小类、出品部门、菜品、规格汇总销售，及退菜、赠菜
        /// </summary>
        private static void FillSaleData(DaySettlementResultViewModel result)
        {
            // Dish records are aggregated by the handover calculation, and each summary is then
            // projected field by field into the settlement view types.
            var sale = HandoverService.GetSaleData(result.DataRecord.DishRecords);
            static List<DaySettlementDishStatisticsViewModel> Summary(List<HandoverDishStatisticsViewModel> list) => list
                .Select(t => new DaySettlementDishStatisticsViewModel { Name = t.Name, SaleNum = t.SaleNum, SaleAmount = t.SaleAmount, PromoAmount = t.PromoAmount, SaleIncome = t.SaleIncome })
                .ToList();
            result.SaleDishData = new DaySettlementSaleDataViewModel
            {
                DishBigTypeSummary = Summary(sale.DishBigTypeSummary),
                DishTypeSummary = Summary(sale.DishTypeSummary),
                DepartmentSummary = Summary(sale.DepartmentSummary),
                DishSummary = Summary(sale.DishSummary),
                DishSpecSummary = Summary(sale.DishSpecSummary),
                DishReturnSummary = sale.DishReturnSummary.Select(t => new DaySettlementDishReturnSummaryViewModel { DishName = t.DishName, ReturnNum = t.ReturnNum, ReturnAmount = t.ReturnAmount }).ToList(),
                DishGiveSummary = sale.DishGiveSummary.Select(t => new DaySettlementDishGiveSummaryViewModel { DishName = t.DishName, GiveNum = t.GiveNum, GiveAmount = t.GiveAmount }).ToList()
            };
        }

        #endregion

        #region 日结记录

        /// <summary>
        /// 读取已保存的日结结果
        /// </summary>
        /// <param name="daySettlementId">日结Id</param>
        public async Task<DaySettlementResultViewModel> GetResultByDaySettlementIdAsync(long daySettlementId)
        {
            // A missing row throws, but an unreadable JSON payload is only logged.
            var info = await GetDb().Queryable<PosDaySettlementInfo>().InSingleAsync(daySettlementId);
            if (info == null)
            {
                throw new MessageException("日结记录不存在");
            }
            DaySettlementResultViewModel result = null;
            if (!info.DaySettlementResult.IsNullOrWhiteSpace())
            {
                try
                {
                    result = JsonConvert.DeserializeObject<DaySettlementResultViewModel>(info.DaySettlementResult);
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"日结[{daySettlementId}]数据解析失败", ex);
                }
            }
            // When the payload is missing or cannot be parsed, an empty result is used. In every
            // case the header fields below come from the table columns and override whatever the
            // JSON held.
            result ??= new DaySettlementResultViewModel();
            result.BusinessDate = info.BusinessDate.Date;
            result.BeginTime = info.BeginTime;
            result.EndTime = info.EndTime;
            result.DaySettlementMode = info.DaySettlementMode;
            result.OperatorId = info.DaySettlementOperatorId;
            result.OperatorSerial = info.DaySettlementOperatorSerial;
            result.OperatorName = info.DaySettlementOperatorName;
            result.DaySettlementTime = info.CreatedOn;
            return result;
        }

        /// <summary>
        /// 提交日结：保存日结记录（含日结数据），营业日期随之推进到下一天
        /// </summary>
        /// <param name="businessDate">营业日期</param>
        /// <param name="result">日结数据</param>
        public async Task SubmitDaySettlement(DateTime businessDate, DaySettlementResultViewModel result)
        {
            if (result == null)
            {
                throw new MessageException("日结数据为空");
            }
            // The time part is stripped so the count below covers exactly that date.
            businessDate = businessDate.Date;
            var db = GetDb();
            var nextDate = businessDate.AddDays(1);
            // Counting the rows already saved for the day gives the sequence. With two already
            // saved, DaySettlementNo is the date's yyyyMMdd value times 100 plus 3, so the last
            // two digits number the settlements within that day.
            var count = await db.Queryable<PosDaySettlementInfo>()
                .Where(t => t.BusinessDate >= businessDate && t.BusinessDate < nextDate)
                .CountAsync();
            // The signed-in user takes precedence; the operator stored in the result is used only
            // when no user is in context.
            var user = ServiceContext.Current?.User;
            // A fresh result has a default DaySettlementTime and is stamped with the current time;
            // a result that already carries a time keeps it.
            var now = result.DaySettlementTime == default ? RMSDateTime.Now : result.DaySettlementTime;
            var info = new PosDaySettlementInfo
            {
                Id = SnowFlakeUtil.GetId(),
                BrandId = ShopConfig.Instance.BrandId,
                OrgId = ShopConfig.Instance.OrgId,
                ShopCode = ShopConfig.Instance.ShopCode,
                ShopName = ShopConfig.Instance.ShopName,
                BusinessDate = businessDate,
                DaySettlementNo = long.Parse(businessDate.ToString("yyyyMMdd")) * 100 + count + 1,
                DaySettlementMode = result.DaySettlementMode,
                DaySettlementOperatorId = user?.StaffId ?? result.OperatorId,
                DaySettlementOperatorSerial = user?.WorkCode ?? result.OperatorSerial,
                DaySettlementOperatorName = user?.UserName ?? result.OperatorName,
                BeginTime = result.BeginTime,
                EndTime = result.EndTime,
                BusinessPay = result.PayData?.TotalPay?.TotalAmount ?? 0,
                BusinessIncome = result.BusinessData?.Summary?.IncomeAmount ?? 0,
                DaySettlementResult = JsonConvert.SerializeObject(result),
                CreatedOn = now,
                CreatedBy = user?.StaffId ?? result.OperatorId,
                StatusCode = DaySettlementStatusNormal,
                SyncStatus = 0
            };
            // The insert happens before the cache removal, so the cached settlement list is
            // reloaded with the new record included.
            await db.Insertable(info).ExecuteCommandAsync();
            // 当前营业日期由最后一次日结决定
            DataCache.Instance.RemoveCache<PosDaySettlementInfo>(false);
            LogUtil.Info($"日结完成：营业日期 {businessDate:yyyy-MM-dd}，日结号 {info.DaySettlementNo}");
        }

        /// <summary>
        /// 查询营业日期范围内的日结记录（同一营业日的后续日结挂在第一次日结下）
        /// </summary>
        /// <param name="beginDate">开始营业日期</param>
        /// <param name="endDate">结束营业日期</param>
        public async Task<List<DaySettlementRecordViewModel>> GetDaySettlementRecord(DateTime beginDate, DateTime endDate)
        {
            // The end bound is the day after endDate with an exclusive comparison, so the whole
            // end date is included whatever its time part.
            var begin = beginDate.Date;
            var end = endDate.Date.AddDays(1);
            var list = await GetDb().Queryable<PosDaySettlementInfo>()
                .Where(t => t.BusinessDate >= begin && t.BusinessDate < end)
                .OrderBy(t => t.DaySettlementNo)
                .ToListAsync();
            var records = new List<DaySettlementRecordViewModel>();
            // Days are listed newest first, and settlements within a day in ascending number. The
            // first settlement of a day gets ParentDaySettlementId 0 and every later one gets the
            // first one's Id: numbers ending 01, 02 and 03 get parents 0, the Id of 01, and the Id
            // of 01.
            foreach (var day in list.GroupBy(t => t.BusinessDate.Date).OrderByDescending(t => t.Key))
            {
                long parentId = 0;
                foreach (var item in day.OrderBy(t => t.DaySettlementNo))
                {
                    // Mode values not defined in DaySettlementMode are shown as an empty string
                    // rather than as a number.
                    records.Add(new DaySettlementRecordViewModel
                    {
                        DaySettlementId = item.Id,
                        DaySettlementNo = item.DaySettlementNo,
                        OperatorName = item.DaySettlementOperatorName,
                        DaySettlementTime = item.CreatedOn,
                        BusinessDate = item.BusinessDate.Date,
                        BusinessIncome = item.BusinessIncome,
                        BusinessPay = item.BusinessPay,
                        BeginTime = item.BeginTime,
                        EndTime = item.EndTime,
                        Remark = item.Remark,
                        DaySettlementMode = Enum.IsDefined(typeof(DaySettlementMode), item.DaySettlementMode)
                            ? ((DaySettlementMode)item.DaySettlementMode).GetDescription()
                            : string.Empty,
                        ParentDaySettlementId = parentId
                    });
                    if (parentId == 0)
                    {
                        parentId = item.Id;
                    }
                }
            }
            return records;
        }

        #endregion

        #region 打印

        /// <summary>
        /// 打印日结单（营业日期、时间段、账单数、营业汇总、各支付方式收款）
        /// </summary>
        public async Task Print(DaySettlementResultViewModel result)
        {
            // A null result prints nothing.
            if (result == null)
            {
                return;
            }
            // Fields print in the order they are added: header information, bill counts, business
            // totals and pay totals, followed by one line per payment summary, already sorted by
            // income descending.
            var model = new FieldsPrintModel
            {
                TicketName = PrintTicketType.DailyChange.GetDescription()
            }
            .Add("营业日期", result.BusinessDate.ToString("yyyy-MM-dd"))
            .Add("开始时间", result.BeginTime.ToString("yyyy-MM-dd HH:mm:ss"))
            .Add("结束时间", result.EndTime.ToString("yyyy-MM-dd HH:mm:ss"))
            .Add("日结人", result.OperatorName)
            .Add("已结账单数", result.SettledOrderNum.ToString())
            .Add("未结账单数", result.NotSettledOrderNum.ToString())
            .Add("营业额", result.BusinessData.Summary.OriginAmount.ToFixedStr())
            .Add("优惠金额", result.BusinessData.Summary.PromoAmount.ToFixedStr())
            .Add("营业实收", result.BusinessData.Summary.IncomeAmount.ToFixedStr())
            .Add("营业收款", result.PayData.TotalPay.BusinessAmount.ToFixedStr())
            .Add("订金收款", result.PayData.TotalPay.DepositAmount.ToFixedStr())
            .Add("会员收款", result.PayData.TotalPay.MemberAmount.ToFixedStr())
            .Add("挂账还款收款", result.PayData.TotalPay.CreditRepaymentAmount.ToFixedStr())
            .Add("礼品卡收款", result.PayData.TotalPay.GiftCardAmount.ToFixedStr())
            .Add("收款合计", result.PayData.TotalPay.TotalAmount.ToFixedStr());
            foreach (var pay in result.PayData.PayRecordSummarys)
            {
                // Each line shows the income formatted by ToFixedStr followed by the order count,
                // for example income 120 over 3 orders shows the fixed string of 120 and then
                // （3单）.
                model.Add(pay.PaymentAccountTypeName, $"{pay.IncomeAmount.ToFixedStr()}（{pay.OrderCount}单）");
            }

            var printService = new PrintService();
            // BatchSaveRecord is awaited only after the ticket task has been added, so it runs
            // with this ticket already queued.
            await printService.AddTicketPrintTask(model, PrintTicketType.DailyChange);
            await printService.BatchSaveRecord();
        }

        #endregion
    }
}
