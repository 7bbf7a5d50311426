/*
 * Tracks cashier shifts: it finds the open shift, opens a new one inside a transaction with a
 * per-business-date sequence number and a reserve-fee log, lets the reserve fee change while the
 * shift is open, and closes the shift with a conditional update that can succeed only once. All
 * figures come from GetResultViewByHandoverAsync, which collects the shift's successful payments
 * by HandoverId and the bills created up to the shift end, then totals cash and business takings
 * minus configurable exclusions and can break them down per business date. CloseHandoverAsync
 * computes that result itself when none is passed, and GetHandoverOverview reuses it to fill live
 * totals for open shifts. An open shift is always a row with IsClose 0 and StatusCode 1. The
 * internal static bill and exclusion helpers are shared with the daily closing.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Handover;
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.Handover
{
    /// <summary>
    /// 交接班服务：开班、交班、备用金、交班数据统计
    /// </summary>
    public partial class HandoverService : CommonBusiness
    {
        /// <summary>
        /// 已结账的账单状态（与调用方判断的 99 一致）
        /// </summary>
        private const int SettledConsumptionStatus = 99;

        /// <summary>
        /// 已结账单（交班与日结共用）：已结账（99），及结账后清台的已离台（100）
        /// </summary>
        internal static bool IsSettledBill(PosConsumptionInfo t) =>
            t.ConsumptionStatus == SettledConsumptionStatus || t.ConsumptionStatus == (int)DiningOrderStatus.LeftTable;

        /// <summary>
        /// 未结账单（交班与日结共用）：未到已结账、未取消；取消（101）、退单（102）已完结，等待下一位顾客的空快餐单（待点单）也不算
        /// </summary>
        internal static bool IsNotSettledBill(PosConsumptionInfo t) =>
            t.ConsumptionStatus < SettledConsumptionStatus
            && t.ConsumptionStatus > 0
            && !(t.OrderProperty == (int)OrderPropertyType.Snack && t.ConsumptionStatus == (int)DiningOrderStatus.TakeOrder)
            && t.CancelTime == default;

        /// <summary>
        /// 支付记录状态：正常（与下单引擎写入、读回支付记录所用的值一致）
        /// </summary>
        private const int PayStatusNormal = 1;

        /// <summary>
        /// 现金支付方式类型
        /// </summary>
        private const int CashPaymentPatternType = 10;

        /// <summary>
        /// 开班来源：从收银员处触发
        /// </summary>
        private const int HandoverTypeByCashier = 2;

        #region 查询

        /// <summary>
        /// 获取当前未交班的班次，没有时返回 null
        /// </summary>
        public static async Task<PosHandoverInfo> GetCurrentHandoverAsync()
        {
            // The static methods have no instance of their own, so a new CommonBusiness supplies
            // the database connection.
            var db = new CommonBusiness().GetDb();
            // If several open rows exist, the most recently opened one wins; FirstAsync yields
            // null when there is none.
            return await db.Queryable<PosHandoverInfo>()
                .Where(t => t.IsClose == 0 && t.StatusCode == 1)
                .OrderBy(t => t.OpenHandoverTime, OrderByType.Desc)
                .FirstAsync();
        }

        /// <summary>
        /// 获取当前班次Id，未开班时为 0
        /// </summary>
        public static async Task<long> GetCurrentHandoverIdAsync()
        {
            var handover = await GetCurrentHandoverAsync();
            // Returns 0 for "no open shift", which IsNeedOpenHandoverAsync tests with <= 0.
            return handover?.Id ?? 0;
        }

        /// <summary>
        /// 是否需要开班：启用了交接班且当前没有未交班的班次
        /// </summary>
        public static async Task<bool> IsNeedOpenHandoverAsync()
        {
            // When handover is switched off in the online config, opening is never required,
            // whatever shift rows exist.
            if (DataCache.Instance.OnlineConfig.IsOpenHandover != 1)
            {
                return false;
            }
            return await GetCurrentHandoverIdAsync() <= 0;
        }

        /// <summary>
        /// 按Id查询班次
        /// </summary>
        public async Task<PosHandoverInfo> FindHandoverByIdAsync(long handoverId)
        {
            // InSingleAsync looks the row up by primary key. A missing row becomes a
            // MessageException instead of a null return.
            var handover = await GetDb().Queryable<PosHandoverInfo>().InSingleAsync(handoverId);
            if (handover == null)
            {
                throw new MessageException("交班记录不存在");
            }
            return handover;
        }

        /// <summary>
        /// 查询同一营业日的班次
        /// </summary>
        public static async Task<List<PosHandoverInfo>> FindHandoverByBusinessDateAsync(DateTime businessDate)
        {
            // Drops the time part so the equality matches BusinessDate, which OpenHandoverAsync
            // stores as a bare date.
            var date = businessDate.Date;
            var db = new CommonBusiness().GetDb();
            return await db.Queryable<PosHandoverInfo>()
                .Where(t => t.BusinessDate == date && t.StatusCode == 1)
                .OrderBy(t => t.OpenHandoverTime)
                .ToListAsync();
        }

        /// <summary>
        /// 查询交班记录
        /// </summary>
        /// <param name="isClosed">true 已交班（按交班人查询）；false 未交班（按开班人查询）</param>
        /// <param name="staffId">员工Id，小于等于 0 为全部</param>
        /// <param name="beginDate">开始营业日期</param>
        /// <param name="endDate">结束营业日期（含当天）</param>
        public static async Task<List<PosHandoverInfo>> FindHandoverLogAsync(bool isClosed, long staffId, DateTime beginDate, DateTime endDate)
        {
            var begin = beginDate.Date;
            // The end bound is the exclusive midnight after endDate, so the whole last day is
            // included: endDate 7th 15:00 gives the range [begin, 8th 00:00).
            var end = endDate.Date.AddDays(1);
            var db = new CommonBusiness().GetDb();
            // Closed shifts are filtered and sorted by the closing operator and close time. Open
            // shifts use the opening operator and open time.
            if (isClosed)
            {
                return await db.Queryable<PosHandoverInfo>()
                    .Where(t => t.IsClose == 1 && t.StatusCode == 1)
                    .Where(t => t.BusinessDate >= begin && t.BusinessDate < end)
                    .WhereIF(staffId > 0, t => t.CloseHandoverOperatorId == staffId)
                    .OrderBy(t => t.CloseHandoverTime, OrderByType.Desc)
                    .ToListAsync();
            }
            return await db.Queryable<PosHandoverInfo>()
                .Where(t => t.IsClose == 0 && t.StatusCode == 1)
                .Where(t => t.BusinessDate >= begin && t.BusinessDate < end)
                .WhereIF(staffId > 0, t => t.OpenHandoverOperatorId == staffId)
                .OrderBy(t => t.OpenHandoverTime, OrderByType.Desc)
                .ToListAsync();
        }

        #endregion

        #region 开班、交班、备用金

        /// <summary>
        /// 开班
        /// </summary>
        /// <param name="reserveFee">备用金</param>
        /// <param name="shiftId">班次Id（0 为不关联班次）</param>
        public async Task OpenHandoverAsync(decimal reserveFee, long shiftId)
        {
            // A logged-in user is required because the opener's staff id, login name and name are
            // written into the row and the reserve log.
            var user = ServiceContext.Current.User;
            if (user == null)
            {
                throw new MessageException("您还未登陆，不能进行此操作！");
            }
            // A reserve fee of zero is allowed. Only negative amounts are rejected.
            if (reserveFee < 0)
            {
                throw new MessageException("备用金不能小于0");
            }

            var db = GetDb();
            BiHandoverShiftInfo shift = null;
            // A shiftId of 0 or less opens without a shift template, and the shift id, serial and
            // name are stored as 0 or empty.
            if (shiftId > 0)
            {
                shift = await db.Queryable<BiHandoverShiftInfo>().InSingleAsync(shiftId);
                if (shift == null)
                {
                    throw new MessageException("班次不存在，请重新选择");
                }
            }

            // Captured once before the transaction, so the open time, the first log entry and the
            // audit columns carry the same timestamp.
            var now = DateTime.Now;
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            var shop = ShopConfig.Instance;
            var handoverMode = DataCache.Instance.OnlineConfig.HandoverMode;
            // The duplicate check, the numbering and the insert run in one transaction. An
            // exception thrown inside does not escape here; it is returned in result and handled
            // below.
            var result = await db.UseTranAsync(async () =>
            {
                // Enforces at most one open shift at a time.
                if (await db.Queryable<PosHandoverInfo>().AnyAsync(t => t.IsClose == 0 && t.StatusCode == 1))
                {
                    throw new MessageException("当前已开班，请勿重复开班");
                }

                // Numbers shifts within the business date by counting every row on that date,
                // including rows whose StatusCode is not 1. Two earlier shifts today give
                // HandoverNo 3.
                var handoverNo = await db.Queryable<PosHandoverInfo>().CountAsync(t => t.BusinessDate == businessDate) + 1;
                var handover = new PosHandoverInfo
                {
                    Id = SnowFlakeUtil.GetId(),
                    BrandId = shop.BrandId,
                    OrgId = shop.OrgId,
                    ShopCode = shop.ShopCode,
                    ShopName = shop.ShopName,
                    BusinessDate = businessDate,
                    HandoverNo = handoverNo,
                    HandoverType = HandoverTypeByCashier,
                    HandoverMode = handoverMode,
                    IsClose = 0,
                    ShiftId = shift?.Id ?? 0,
                    ShiftSerial = shift?.ShiftSerial ?? string.Empty,
                    ShiftName = shift?.ShiftName ?? string.Empty,
                    OpenHandoverTime = now,
                    OpenHandoverOperatorId = user.StaffId,
                    OpenHandoverOperatorSerial = user.LoginName,
                    OpenHandoverOperatorName = user.UserName,
                    ShiftUserList = JsonConvert.SerializeObject(new List<long> { user.StaffId }),
                    ShiftUserNum = 1,
                    ReserveFee = reserveFee,
                    ReserveFeeLog = JsonConvert.SerializeObject(new List<ReserveFeeLogViewModel>
                    {
                        new ReserveFeeLogViewModel
                        {
                            // The reserve log starts with the opening entry. ModifyReserveFeeAsync
                            // appends to this same JSON list.
                            OperatorId = user.StaffId,
                            OperatorName = user.UserName,
                            OpenHandoverOperatorName = user.UserName,
                            OperationContent = $"开班，备用金：{reserveFee:0.##}",
                            OperationTime = now
                        }
                    }),
                    HandoverResult = string.Empty,
                    Remark = string.Empty,
                    CreatedOrg = shop.OrgId,
                    CreatedBy = user.StaffId,
                    CreatedOn = now,
                    ModifiedBy = user.StaffId,
                    ModifiedOn = now,
                    StatusCode = 1,
                    SyncStatus = 0
                };
                await db.Insertable(handover).ExecuteCommandAsync();
            });
            // A MessageException from inside, such as the already-open check, is rethrown
            // unchanged. Any other failure is logged and wrapped with the error message.
            if (!result.IsSuccess)
            {
                if (result.ErrorException is MessageException)
                {
                    throw result.ErrorException;
                }
                LogUtil.Error("开班失败", result.ErrorException);
                throw new MessageException("开班失败：" + result.ErrorMessage);
            }
        }

        /// <summary>
        /// 修改备用金，并记录修改日志
        /// </summary>
        public async Task ModifyReserveFeeAsync(PosHandoverInfo handoverInfo, decimal reserveFee)
        {
            // The id is checked before touching the database, so a null or unsaved record fails
            // fast.
            if (handoverInfo == null || handoverInfo.Id <= 0)
            {
                throw new MessageException("交班记录不存在");
            }
            if (reserveFee < 0)
            {
                throw new MessageException("备用金不能小于0");
            }

            var db = GetDb();
            // Reloads the row so the closed flag and existing log are current rather than taken
            // from the caller's copy.
            var handover = await db.Queryable<PosHandoverInfo>().InSingleAsync(handoverInfo.Id);
            if (handover == null)
            {
                throw new MessageException("交班记录不存在");
            }
            if (handover.IsClose == 1)
            {
                throw new MessageException("已经交班!");
            }

            var user = ServiceContext.Current.User;
            var now = DateTime.Now;
            // A null or blank log starts a new list. The appended entry formats old and new values
            // with 0.##, so 100.00 changed to 150.50 reads as 100 and 150.5.
            var logs = handover.ReserveFeeLog.IsNullOrWhiteSpace()
                ? new List<ReserveFeeLogViewModel>()
                : JsonConvert.DeserializeObject<List<ReserveFeeLogViewModel>>(handover.ReserveFeeLog) ?? new List<ReserveFeeLogViewModel>();
            logs.Add(new ReserveFeeLogViewModel
            {
                OperatorId = user?.StaffId ?? 0,
                OperatorName = user?.UserName ?? string.Empty,
                OpenHandoverOperatorName = handover.OpenHandoverOperatorName,
                OperationContent = $"备用金由 {handover.ReserveFee:0.##} 修改为 {reserveFee:0.##}",
                OperationTime = now
            });
            var logJson = JsonConvert.SerializeObject(logs);
            // Without a logged-in user the operator fields fall back to 0 and empty.
            var modifiedBy = user?.StaffId ?? 0;

            // Writes only the reserve fee, the log, the audit columns and SyncStatus 0 (the same
            // value used on insert), filtered by Id.
            await db.Updateable<PosHandoverInfo>()
                .SetColumns(t => new PosHandoverInfo
                {
                    ReserveFee = reserveFee,
                    ReserveFeeLog = logJson,
                    ModifiedBy = modifiedBy,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => t.Id == handover.Id)
                .ExecuteCommandAsync();

            // Mirrors the written values onto the caller's object so it matches the database
            // without a reload.
            handoverInfo.ReserveFee = reserveFee;
            handoverInfo.ReserveFeeLog = logJson;
            handoverInfo.ModifiedOn = now;
        }

        /// <summary>
        /// 交班：保存交班结果并关闭班次
        /// </summary>
        public async Task CloseHandoverAsync(PosHandoverInfo handoverInfo, HandoverResultViewModel resultView)
        {
            if (handoverInfo == null || handoverInfo.Id <= 0)
            {
                throw new MessageException("交班记录不存在");
            }
            // With no result passed, it is computed here with isNetOk false, so cloud records are
            // not loaded and the result is flagged IsOffline, while per-day detail is still
            // calculated.
            resultView ??= await GetResultViewByHandoverAsync(handoverInfo, false, true);

            var user = ServiceContext.Current.User;
            var now = DateTime.Now;
            // A result without an end time closes the shift at the current time.
            var closeTime = resultView.EndTime == default ? now : resultView.EndTime;
            var operatorId = user?.StaffId ?? 0;
            var operatorSerial = user?.LoginName ?? string.Empty;
            var operatorName = user?.UserName ?? string.Empty;
            // operatorIds is the same list as resultView.OperatorIds when that list is set, so
            // adding the closer here also changes resultJson serialized below. The closer is added
            // only once, and only when the staff id is positive.
            var operatorIds = resultView.OperatorIds ?? new List<long>();
            if (operatorId > 0 && !operatorIds.Contains(operatorId))
            {
                operatorIds.Add(operatorId);
            }
            var shiftUserList = JsonConvert.SerializeObject(operatorIds);
            var shiftUserNum = operatorIds.Count;
            var resultJson = JsonConvert.SerializeObject(resultView);
            // The counted cash and the remark come from the caller's handoverInfo, not from
            // resultView.
            var realTurnInCashFee = handoverInfo.RealTurnInCashFee;
            var remark = handoverInfo.Remark ?? string.Empty;

            var db = GetDb();
            // The IsClose == 0 filter makes closing a one-time step: a repeated or concurrent
            // close updates 0 rows and fails below. TotalTurnInCashFee adds the reserve to the
            // cash: cash 500 and reserve 200 give 700.
            var changed = await db.Updateable<PosHandoverInfo>()
                .SetColumns(t => new PosHandoverInfo
                {
                    IsClose = 1,
                    CloseHandoverTime = closeTime,
                    CloseHandoverOperatorId = operatorId,
                    CloseHandoverOperatorSerial = operatorSerial,
                    CloseHandoverOperatorName = operatorName,
                    ShiftUserList = shiftUserList,
                    ShiftUserNum = shiftUserNum,
                    TotalHandoverFee = resultView.TotalHandoverFee,
                    TotalOperatorFee = resultView.TotalOperatorFee,
                    TotalNotOperatorFee = resultView.TotalNotOperatorFee,
                    CashFee = resultView.TotalCashFee,
                    TotalTurnInCashFee = resultView.TotalCashFee + resultView.ReserveFee,
                    RealTurnInCashFee = realTurnInCashFee,
                    HandoverResult = resultJson,
                    Remark = remark,
                    ModifiedBy = operatorId,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => t.Id == handoverInfo.Id && t.IsClose == 0)
                .ExecuteCommandAsync();
            if (changed <= 0)
            {
                throw new MessageException("已经交班!");
            }

            // Copies the closing fields onto the caller's object after the update succeeds.
            handoverInfo.IsClose = 1;
            handoverInfo.CloseHandoverTime = closeTime;
            handoverInfo.CloseHandoverOperatorId = operatorId;
            handoverInfo.CloseHandoverOperatorSerial = operatorSerial;
            handoverInfo.CloseHandoverOperatorName = operatorName;
            handoverInfo.TotalHandoverFee = resultView.TotalHandoverFee;
            handoverInfo.TotalOperatorFee = resultView.TotalOperatorFee;
            handoverInfo.TotalNotOperatorFee = resultView.TotalNotOperatorFee;
            handoverInfo.CashFee = resultView.TotalCashFee;
            handoverInfo.HandoverResult = resultJson;
            // The system operation log is written only after the row is closed.
            await BaseService.AddSystemOperationLog(LogOperationType.Handover, "交班：" + operatorName);
        }

        #endregion

        #region 交班数据

        /// <summary>
        /// 统计班次的交班数据：班次期间的收款（按营业日、支付方式汇总）、账单数
        /// </summary>
        /// <param name="handoverInfo">班次</param>
        /// <param name="isNetOk">网络是否正常（离线时结果标记 IsOffline）</param>
        /// <param name="isCalcDetail">是否统计营业日明细</param>
        public async Task<HandoverResultViewModel> GetResultViewByHandoverAsync(PosHandoverInfo handoverInfo, bool isNetOk, bool isCalcDetail)
        {
            if (handoverInfo == null)
            {
                throw new MessageException("交班记录不存在");
            }

            var beginTime = handoverInfo.OpenHandoverTime;
            // A closed shift ends at its close time. An open shift with a close time later than
            // its open time also uses that time. Otherwise the shift is still running and ends
            // now.
            var endTime = handoverInfo.IsClose == 1 || handoverInfo.CloseHandoverTime > beginTime
                ? handoverInfo.CloseHandoverTime
                : DateTime.Now;
            var result = new HandoverResultViewModel
            {
                BeginTime = beginTime,
                EndTime = endTime,
                ReserveFee = handoverInfo.ReserveFee,
                IsOffline = !isNetOk,
                OperatorIds = new List<long>()
            };

            var db = GetDb();
            var handoverId = handoverInfo.Id;
            // Payments are tied to the shift by HandoverId, not by time. Normal status and
            // non-test rows are filtered in SQL, and IsSuccessPay is applied in memory.
            var pays = await db.Queryable<PosConsumptionPayInfo>()
                .Where(t => t.HandoverId == handoverId && t.StatusCode == PayStatusNormal && t.IsTest == 0)
                .ToListAsync();
            pays = pays.Where(t => t.IsSuccessPay).ToList();
            // 用别处收的钱支付的（储值、挂账、订金、礼品卡支付）按设置不计收款；已交班的按交班时的设置
            result.ExcludePayAccountType = handoverInfo.IsClose == 1 && !handoverInfo.HandoverResult.IsNullOrWhiteSpace()
                ? JsonConvert.DeserializeObject<HandoverResultViewModel>(handoverInfo.HandoverResult).ExcludePayAccountType
                : GetExcludePayAccountTypes();
            // Payments of excluded types are left out only of the operator and non-operator
            // totals. They still appear in LocalPayDatas, in the cash total and in the per-day
            // summaries.
            var businessPays = pays.Where(t => !result.ExcludePayAccountType.Contains(t.PaymentAccountType)).ToList();

            // 班次期间结账、未结账的账单
            var consumptions = await db.Queryable<PosConsumptionInfo>()
                .Where(t => t.StatusCode == 1 && t.IsTest == 0 && t.BusinessDate >= handoverInfo.BusinessDate)
                .Where(t => t.CreatedOn <= endTime)
                .ToListAsync();
            // A bill counts as settled only if it has a settled status and at least one payment in
            // this shift. Unsettled bills are counted among all bills created up to the end time
            // on or after the shift's business date, whether or not this shift took payments for
            // them.
            var paidConsumptionIds = pays.Select(t => t.ConsumptionId).Where(t => t > 0).ToHashSet();
            var settled = consumptions.Where(t => IsSettledBill(t) && paidConsumptionIds.Contains(t.Id)).ToList();
            result.SettledOrderNum = settled.Count;
            result.NotSettledOrderNum = consumptions.Count(IsNotSettledBill);

            // Adds one entry per payment. OriginAmount is paid plus refunded, so paid 80 and
            // refund 20 gives origin 100 with IsRefund true. The distinct non-zero creators become
            // the shift's operators.
            foreach (var pay in pays)
            {
                var incomeAmount = pay.PaidAmount;
                result.LocalPayDatas.Add(new HandoverPayRecordViewModel
                {
                    BusinessType = pay.IsForDeposit == 1 ? BusinessType.Deposit : BusinessType.Cost,
                    OperatorId = pay.CreatedBy,
                    CreatedDate = pay.CreatedOn,
                    IsRefund = pay.RefundAmount > 0,
                    OriginAmount = pay.PaidAmount + pay.RefundAmount,
                    IncomeAmount = incomeAmount,
                    PromoAmount = pay.PaidPromoAmount,
                    PaymentAccountType = pay.PaymentAccountType,
                    PaymentAccountTypeName = pay.PaymentName,
                    PaymentSubName = pay.PaymentSubName,
                    CouponName = pay.CouponName,
                    OrderCount = 1,
                    AuthId = pay.AuthId,
                    AuthName = pay.AuthName
                });
                if (pay.CreatedBy > 0 && !result.OperatorIds.Contains(pay.CreatedBy))
                {
                    result.OperatorIds.Add(pay.CreatedBy);
                }
            }

            // Cash sums PaidAmount of every pattern-10 payment, including excluded types. For a
            // business payment with income 90, refund 10 and promo 5, the operator fee is 80, the
            // non-operator fee is 5 and the handover total is 85.
            result.TotalCashFee = pays.Where(t => (int)t.PaymentPatternType == CashPaymentPatternType).Sum(t => t.PaidAmount);
            result.TotalOperatorFee = businessPays.Sum(t => t.PaidIncomeAmount - t.RefundAmount);
            result.TotalNotOperatorFee = businessPays.Sum(t => t.PaidPromoAmount);
            result.TotalHandoverFee = result.TotalOperatorFee + result.TotalNotOperatorFee;

            if (isCalcDetail)
            {
                // Lets each day's payments be matched back to the settled bills of this shift by
                // consumption id.
                var settledById = settled.ToDictionary(t => t.Id);
                // Days follow the payment's own business date in ascending order, so a shift that
                // spans midnight produces one entry per date.
                foreach (var dayGroup in pays.GroupBy(t => t.BusinessDate.Date).OrderBy(t => t.Key))
                {
                    var dayData = new BusinessDateDataViewModel { DataDate = dayGroup.Key };
                    // Groups by account type and name. OrderCount counts distinct bills, so two
                    // payments on one bill count as one order.
                    dayData.PayData.PayRecordSummarys = dayGroup
                        .GroupBy(t => new { t.PaymentAccountType, t.PaymentName })
                        .Select(g => new HandoverPayRecordSummaryViewModel
                        {
                            PaymentAccountType = g.Key.PaymentAccountType,
                            PaymentAccountTypeName = g.Key.PaymentName,
                            OriginAmount = g.Sum(t => t.PaidAmount + t.RefundAmount),
                            IncomeAmount = g.Sum(t => t.PaidIncomeAmount - t.RefundAmount),
                            PromoAmount = g.Sum(t => t.PaidPromoAmount),
                            OrderCount = g.Select(t => t.ConsumptionId).Distinct().Count()
                        })
                        .ToList();
                    var dayBusinessPays = dayGroup.Where(t => !result.ExcludePayAccountType.Contains(t.PaymentAccountType)).ToList();
                    // The per-day totals use the same formulas as the shift totals. BusinessFee
                    // additionally sums PaidAmount of the non-excluded payments.
                    dayData.PayData.TotalPay = new HandoverTotalPayViewModel
                    {
                        TotalCashFee = dayGroup.Where(t => (int)t.PaymentPatternType == CashPaymentPatternType).Sum(t => t.PaidAmount),
                        TotalOperatorFee = dayBusinessPays.Sum(t => t.PaidIncomeAmount - t.RefundAmount),
                        TotalNotOperatorFee = dayBusinessPays.Sum(t => t.PaidPromoAmount),
                        BusinessFee = dayBusinessPays.Sum(t => t.PaidAmount)
                    };
                    // Each payment is passed as one order carrying its PaidAmount.
                    FillExcludePays(dayGroup.Select(t => (t.PaymentAccountType, 1, t.PaidAmount)), result.ExcludePayAccountType,
                        dayData.PayData.ExcludeBusinessPayPaymentAmounts, dayData.PayData.ExcludePayRecordSummarys);
                    // A day's bills are the settled bills paid on that day. A bill paid on two
                    // business dates is counted in both days.
                    var dayConsumptions = dayGroup.Select(t => t.ConsumptionId).Distinct()
                        .Where(settledById.ContainsKey)
                        .Select(t => settledById[t])
                        .ToList();
                    dayData.BusinessData.Summary = new HandoverBusinessSummaryViewModel
                    {
                        OriginAmount = dayConsumptions.Sum(t => t.TotalOriginAmount),
                        PromoAmount = dayConsumptions.Sum(t => t.TotalPromoAmount),
                        IncomeAmount = dayConsumptions.Sum(t => t.TotalIncomeAmount),
                        OrderCount = dayConsumptions.Count,
                        PeopleCount = dayConsumptions.Sum(t => t.PeopleNum)
                    };
                    // Dish sales are taken only from that day's settled bills.
                    dayData.SaleDishData = GetSaleData(await LoadDishRecordsAsync(db, dayConsumptions.Select(t => t.Id).ToList()));
                    result.BusinessDayPayDatas.Add(dayData);
                }
            }

            // 本班次在云端收取的款项（订金、充值、挂账还款等）
            if (isNetOk)
            {
                // Cloud records are fetched only when the network is up. AddOnlinePays runs in
                // either case.
                result.OnlineDataRecords = await LoadOnlineDataAsync(handoverId);
            }
            AddOnlinePays(result, handoverInfo.BusinessDate, isCalcDetail);
            if (isCalcDetail)
            {
                // 会员、挂账、团购、外卖：按营业日（云端单据的营业日不早于班次的营业日，与收款汇总一致）
                foreach (var day in result.BusinessDayPayDatas)
                {
                    // Cloud entries keyed before the shift's business date are folded into that
                    // date: for a shift dated the 5th, an entry keyed the 4th is counted on the
                    // 5th.
                    var dayPays = pays.Where(t => t.BusinessDate.Date == day.DataDate).ToList();
                    var dayConsumptionIds = dayPays.Select(t => t.ConsumptionId).ToHashSet();
                    var dayOnlines = result.OnlineDataRecords.HandoverBusinessDataDic
                        .Where(t => (t.Key < handoverInfo.BusinessDate.Date ? handoverInfo.BusinessDate.Date : t.Key) == day.DataDate).Select(t => t.Value);
                    // Only the settled bills that have a payment on this day are passed, matching
                    // the business summary above.
                    await FillOtherDataAsync(db, day, dayPays, settled.Where(t => dayConsumptionIds.Contains(t.Id)).ToList(), dayOnlines, beginTime, endTime, isNetOk);
                }
            }

            return result;
        }

        /// <summary>
        /// 账单中用别处收的钱支付的方式（储值、挂账、订金、礼品卡支付），及门店是否将其计入营业收款（1 是）；交班、日结详情中可切换
        /// </summary>
        private static readonly (OnlinePaymentAccountType PaymentAccountType, Func<ShopSystemConfigVModel, int> IsIncluded)[] ExcludablePays =
        {
            (OnlinePaymentAccountType.储值支付, t => t.IsHandoverCardPayInCludeBusinessPay),
            (OnlinePaymentAccountType.挂账消费, t => t.IsHandoverCreditPayInCludeBusinessPay),
            (OnlinePaymentAccountType.订金支付, t => t.IsHandoverDepositPayInCludeBusinessPay),
            (OnlinePaymentAccountType.礼品卡支付, t => t.IsHandoverGiftCardPayInCludeBusinessPay)
        };

        /// <summary>
        /// 不计入营业收款的支付方式（交班与日结共用）
        /// </summary>
        internal static List<long> GetExcludePayAccountTypes()
        {
            var config = DataCache.Instance.OnlineConfig;
            // A type is excluded when its config flag is anything but 1. For example,
            // IsHandoverCardPayInCludeBusinessPay 0 excludes 储值支付.
            return ExcludablePays.Where(t => t.IsIncluded(config) != 1).Select(t => (long)t.PaymentAccountType).ToList();
        }

        /// <summary>
        /// 账单支付中储值、挂账、订金、礼品卡支付的金额（按支付方式），及其中未计入营业收款的统计（交班与日结共用）
        /// </summary>
        internal static void FillExcludePays(IEnumerable<(long PaymentAccountType, int OrderCount, decimal Amount)> pays, List<long> excludePayAccountTypes,
            Dictionary<OnlinePaymentAccountType, decimal> amounts, List<HandoverExcludePayRecordSummarys> summarys)
        {
            // Only the four excludable types are looked at. Their amounts are filled whether or
            // not they are excluded, and each call overwrites existing keys in the dictionary.
            var excludable = pays.Where(t => ExcludablePays.Any(e => (long)e.PaymentAccountType == t.PaymentAccountType)).ToList();
            foreach (var group in excludable.GroupBy(t => t.PaymentAccountType))
            {
                amounts[(OnlinePaymentAccountType)group.Key] = group.Sum(t => t.Amount);
            }
            var excluded = excludable.Where(t => excludePayAccountTypes.Contains(t.PaymentAccountType)).ToList();
            // When nothing is excluded, no summary is added to the list.
            if (excluded.Count == 0)
            {
                return;
            }
            var summary = new HandoverExcludePayRecordSummarys();
            foreach (var pay in excluded)
            {
                // Picks the summary bucket by type. Any type other than the first three falls into
                // GiftCardPay, and among the excludable types that can only be 礼品卡支付.
                Count((OnlinePaymentAccountType)pay.PaymentAccountType switch
                {
                    OnlinePaymentAccountType.储值支付 => summary.MemberPay,
                    OnlinePaymentAccountType.挂账消费 => summary.CreditPay,
                    OnlinePaymentAccountType.订金支付 => summary.DepositPay,
                    _ => summary.GiftCardPay
                }, pay.OrderCount, pay.Amount);
            }
            // Each call adds at most one summary, covering all excluded payments passed in.
            summarys.Add(summary);
        }

        /// <summary>
        /// 班次列表赋值：未交班的班次按当前数据统计交班金额
        /// </summary>
        public async Task GetHandoverOverview(List<PosHandoverInfo> handoverInfos)
        {
            // A null or empty list is a no-op.
            if (handoverInfos == null || handoverInfos.Count == 0)
            {
                return;
            }
            // Closed shifts keep their stored totals. Each open shift is recomputed without
            // per-day detail, and each one runs its own queries.
            foreach (var handover in handoverInfos.Where(t => t.IsClose == 0))
            {
                var result = await GetResultViewByHandoverAsync(handover, true, false);
                handover.TotalHandoverFee = result.TotalHandoverFee;
                handover.TotalOperatorFee = result.TotalOperatorFee;
                handover.TotalNotOperatorFee = result.TotalNotOperatorFee;
                handover.CashFee = result.TotalCashFee;
                handover.TotalTurnInCashFee = result.TotalCashFee + result.ReserveFee;
                // For an open shift, the user count is the number of distinct operators who took
                // payments.
                handover.ShiftUserNum = result.OperatorIds.Count;
            }
        }

        #endregion
    }
}
