/*
 * Handles money attached to a consumption in advance: booking deposits (订金) and a prepaid security
 * deposit (押金). CreateConsumptionDeposit attaches a deposit record. DepositPay spends that
 * record's balance through SavePayAsync, with an extra write that lowers the balance, and
 * ChangeDepositConsumption moves the record to another open consumption. For the prepaid deposit,
 * CreateOrUpdatePrepareAmount sets a PrepareAmount fee on the main order, and pays flagged
 * IsForDeposit collect it. StandartRefundPrepareAmount refunds those pays in order, reducing the
 * fee and the consumption's PrepareAmount in one transaction.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：订金（预订/开台订金）的使用，押金（预付款）的收取与退还
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 订金操作类型：使用订金
        /// </summary>
        private const int DepositOperationUse = 1;

        #region 订金

        /// <summary>
        /// 消费单添加订金（pos_consumption_deposit，余额为订金单剩余金额）；同一订金单已添加时不再添加。
        /// 传入 db 时在调用方的事务内写入
        /// </summary>
        public async Task CreateConsumptionDeposit(CreateConsumptionDepositParamVModel param, SqlSugarClient db = null)
        {
            if (param == null || param.DepositOrderId <= 0) throw new MessageException("参数错误");
            if (param.RemainAmount <= 0) throw new MessageException("订金余额必须大于0");
            // A deposit order that is already on the consumption is ignored, so repeated calls add
            // at most one record per deposit order.
            if (OrderLogic.ConsumptionDeposits.Any(t => t.DepositId == param.DepositOrderId))
            {
                return;
            }
            var consumption = OrderLogic.Consumption;
            var terminal = ServiceContext.Current?.RequestTerminal;
            // OriginAmount falls back to the remaining amount when no total is given, and a
            // default create time is replaced with the current time.
            var entity = new PosConsumptionDepositInfo
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                StatusCode = 1,
                BrandId = consumption.BrandId,
                OrgId = consumption.OrgId,
                ShopCode = consumption.ShopCode,
                ShopName = consumption.ShopName,
                ConsumptionId = consumption.Id,
                ConsumptionSerialNumber = consumption.SerialNumber,
                BusinessDate = consumption.BusinessDate,
                DepositId = param.DepositOrderId,
                DepositSerial = param.SerialNumber,
                DepositType = (int)param.DepositType,
                OriginAmount = param.TotalAmount > 0 ? param.TotalAmount : param.RemainAmount,
                BalanceAmount = param.RemainAmount,
                PaymentName = param.PaymentName,
                DepositCreateTime = param.DepositCreateTime == default ? DateTime.Now : param.DepositCreateTime,
                CustomerName = param.CustomerName,
                CustomerPhone = param.CustomerPhone,
                OperationType = DepositOperationUse,
                CreatedBy = param.OperatorId,
                CreatedName = param.OperatorName,
                CreatedOn = DateTime.Now,
                TerminalId = terminal?.DeviceId ?? 0
            };
            // A client passed in joins the caller's transaction; otherwise the service's own Db is
            // used and the insert stands on its own.
            ISqlSugarClient client = (ISqlSugarClient)db ?? Db;
            await client.Insertable(entity).ExecuteCommandAsync();
            // The in-memory list changes only after the insert returns, so an exception from the
            // insert leaves OrderLogic unchanged.
            OrderLogic.ConsumptionDeposits.Add(ConsumptionDbMapper.Map<ConsumptionDepositData>(entity));
        }

        /// <summary>
        /// 订金支付：用消费单上的订金抵付（不超过订金余额与待付金额），记一笔订金支付，订金余额相应减少
        /// </summary>
        public async Task DepositPay(DepositPayParamVModel param)
        {
            if (param == null) throw new MessageException("参数错误");
            // The lookup uses the consumption-deposit record Id, not the deposit order Id.
            var deposit = OrderLogic.ConsumptionDeposits.FirstOrDefault(t => t.Id == param.ConsumptionDepositId)
                ?? throw new MessageException("订金数据不存在");
            // The amount must be positive, no more than what is owed and no more than the deposit
            // balance; e.g. with balance 200 and 150 owed, 150 passes and 180 fails.
            CheckPayAmount(param.Amount);
            if (param.Amount > deposit.BalanceAmount) throw new MessageException("支付金额不能大于订金余额");

            var pay = NewPayData(FindPayment(PaymentPatternType.DepositPay), PaymentPatternType.DepositPay, "订金", param.Amount, param.OperatorId, param.OperatorName);
            pay.ConsumptionDepositId = deposit.Id;
            // PayNo prefers the serial from the request and falls back to the stored deposit
            // serial.
            pay.PayNo = param.DepositSerial ?? deposit.DepositSerial;
            pay.PaymentAccountType = (long)OnlinePaymentAccountType.BUSINESSDEPOSITPayPatternBalancePay;
            pay.Remark = $"订金单{pay.PayNo}";
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;
            decimal amount = param.Amount;
            long depositId = deposit.Id;
            // The balance update runs as SavePayAsync's extra step, inside the same transaction as
            // the pay insert.
            await SavePayAsync(pay, false, async db =>
            {
                await db.Updateable<PosConsumptionDepositInfo>()
                    .SetColumns(t => new PosConsumptionDepositInfo { BalanceAmount = t.BalanceAmount - amount, PaidAmount = t.PaidAmount + amount })
                    .Where(t => t.Id == depositId).ExecuteCommandAsync();
            });
            // SavePayAsync throws on failure, so the in-memory balance changes only after a
            // successful save.
            deposit.BalanceAmount -= amount;
            deposit.PaidAmount += amount;
        }

        /// <summary>
        /// 订金换桌：消费单上的一条订金转到目标订单所在的消费单（未结账、未取消），云端订金单改绑到目标消费单
        /// </summary>
        public async Task ChangeDepositConsumption(long consumptionDepositId, long aimOrderId)
        {
            var db = Db;
            long consumptionId = OrderLogic.Consumption.Id;
            // The deposit must have StatusCode 1 and belong to the current consumption.
            var deposit = await db.Queryable<PosConsumptionDepositInfo>().InSingleAsync(consumptionDepositId);
            if (deposit == null || deposit.StatusCode != 1 || deposit.ConsumptionId != consumptionId)
                throw new MessageException("押金数据不存在");
            var aimOrder = await db.Queryable<PosOrderInfo>().InSingleAsync(aimOrderId);
            if (aimOrder == null || aimOrder.StatusCode != 1)
                throw new MessageException("目标订单不存在");
            if (aimOrder.ConsumptionId == consumptionId)
                throw new MessageException("目标订单与当前订单相同");

            long aimConsumptionId = aimOrder.ConsumptionId;
            var aimConsumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(aimConsumptionId);
            // The target consumption must have StatusCode 1 and a status below ClearPaid, meaning
            // it is not yet settled.
            if (aimConsumption == null || aimConsumption.StatusCode != 1 || aimConsumption.ConsumptionStatus >= (int)DiningOrderStatus.ClearPaid)
                throw new MessageException("目标订单已结账或已取消，无法转入押金");

            // 云端订金单改绑到目标消费单（使用时关联，不锁定订金单）
            if (deposit.DepositId > 0)
            {
                // Deposits without a cloud deposit order Id skip this call and are moved locally
                // only.
                await new Booking.DepositService().DepositBindConsumption(new DALLALIN.RMS.Models.ViewModels.Deposit.DepositBindConsumptionParamModel
                {
                    DepositOrderId = deposit.DepositId,
                    DepositSerial = deposit.DepositSerial,
                    ConsumptionId = aimConsumption.Id,
                    ConsumptionSerialNumber = aimConsumption.SerialNumber,
                    IsBindConsumption = 0
                });
            }

            var aimSerialNumber = aimConsumption.SerialNumber;
            // The local row is rebound to the target only after the cloud rebind call completes.
            await db.Updateable<PosConsumptionDepositInfo>()
                .SetColumns(t => new PosConsumptionDepositInfo { ConsumptionId = aimConsumptionId, ConsumptionSerialNumber = aimSerialNumber })
                .Where(t => t.Id == consumptionDepositId)
                .ExecuteCommandAsync();
            // The deposit leaves the current order's in-memory list; amounts are not recalculated
            // here.
            OrderLogic.ConsumptionDeposits.RemoveAll(t => t.Id == consumptionDepositId);
        }

        #endregion

        #region 押金（预付款）

        /// <summary>
        /// 主订单上有效的押金费用（未退）
        /// </summary>
        private OrderFeeData GetPrepareAmountFee()
        {
            // Only a PrepareAmount fee with StatusCode 1 that has not been refunded counts, so
            // after a full refund the next collection creates a new fee.
            return OrderLogic.MainOrder?.OrderFees?.FirstOrDefault(t => t.FeeType == OrderFeeType.PrepareAmount && t.StatusCode == 1 && t.IsPrepareAmountRefund == 0);
        }

        /// <summary>
        /// 收取押金：主订单上新增押金费用，已有时改为新的金额；押金金额不能小于已收的押金
        /// </summary>
        public async Task CreateOrUpdatePrepareAmount(decimal amount, ChangeServiceFeeParamVModel param)
        {
            if (amount <= 0) throw new MessageException("押金金额必须大于0");
            var main = OrderLogic.MainOrder ?? throw new MessageException("订单不存在");
            var fee = GetPrepareAmountFee();
            // Setting the same amount again returns without saving anything.
            if (fee != null && fee.OriginAmount == amount)
            {
                return;
            }
            // received sums the successful IsForDeposit pays, so the deposit cannot be set below
            // money already taken; e.g. with 300 collected, an amount of 200 fails.
            decimal received = OrderLogic.Pays.Where(t => t.Pay.IsSuccessPay && t.Pay.IsForDeposit == 1).Sum(t => t.Pay.PaidAmount);
            if (amount < received) throw new MessageException($"押金金额不能小于已收押金{received:0.##}元");
            var now = DateTime.Now;
            if (fee == null)
            {
                var consumption = OrderLogic.Consumption;
                fee = new OrderFeeData
                {
                    Id = ConsumptionLogic.GetSnowFlakeId(),
                    BrandId = consumption.BrandId,
                    OrgId = consumption.OrgId,
                    ShopCode = consumption.ShopCode,
                    ShopName = consumption.ShopName,
                    BusinessDate = consumption.BusinessDate,
                    OrderId = main.Order.Id,
                    ConsumptionId = consumption.Id,
                    ConsumptionSerialNumber = consumption.SerialNumber,
                    FeeType = OrderFeeType.PrepareAmount,
                    FeeTypeName = OrderFeeType.PrepareAmount.GetDescription(),
                    StatusCode = 1,
                    CreatedBy = param?.OperatorId ?? 0,
                    CreatedName = param?.OperatorName,
                    CreatedOn = now
                };
                // The new fee goes into the main order's fee list and is persisted together with
                // the rest of the logic by ConsumptionDbMapper.SaveAsync.
                main.OrderFees.Add(fee);
            }
            else
            {
                // An existing fee is flagged as changed before its amounts are overwritten.
                fee.IsChangedAmount = 1;
            }
            fee.OriginAmount = amount;
            fee.ActualAmount = amount;
            fee.ModifiedOn = now;
            var db = Db;
            // Saving the logic and writing the log share one transaction.
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param?.OperatorId ?? 0, param?.OperatorName);
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.ChangeDepositOriginAmount, "收取押金", $"押金{amount:0.##}元",
                    param?.OperatorId ?? 0, param?.OperatorName, param?.AuthId ?? 0, param?.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("保存押金失败：" + result.ErrorMessage);
        }

        /// <summary>
        /// 正餐退押金：按已收押金的支付逐笔退款（线上支付须先撤销），押金费用与消费单预付金额相应减少，全部退完时押金费用标记为已退
        /// </summary>
        public async Task StandartRefundPrepareAmount(decimal refundAmount)
        {
            if (refundAmount <= 0) throw new MessageException("退款金额必须大于0");
            var fee = GetPrepareAmountFee() ?? throw new MessageException("订单没有押金");
            // Only successful deposit pays with a positive paid amount are refundable, taken in
            // list order.
            var pays = OrderLogic.Pays.Select(t => t.Pay)
                .Where(t => t.IsSuccessPay && t.IsForDeposit == 1 && t.PaidAmount > 0)
                .ToList();
            decimal refundable = pays.Sum(t => t.PaidAmount);
            if (refundAmount > refundable) throw new MessageException($"退款金额不能大于已收押金{refundable:0.##}元");

            var plan = new List<(ConsumptionPayData pay, decimal amount)>();
            decimal left = refundAmount;
            // The plan spreads refundAmount across the pays in order: pays of 100 and 50 with a
            // refund of 120 yield 100, then 20. Any online pay reached while planning aborts
            // before anything is written.
            foreach (var pay in pays)
            {
                if (left <= 0) break;
                decimal amount = Math.Min(left, pay.PaidAmount);
                if (pay.IsFromOnline == 1 || !pay.ThirdTradeNo.IsNullOrWhiteSpace()) throw new MessageException($"{pay.PaymentName}是线上支付，请先撤销线上支付");
                plan.Add((pay, amount));
                left -= amount;
            }

            var user = ServiceContext.Current?.User;
            long operatorId = user?.StaffId ?? 0;
            string operatorName = user?.DisplayName;
            var consumption = OrderLogic.Consumption;
            var now = DateTime.Now;
            // The refund reduces the fee; reaching 0 or below clamps it to 0 and marks it
            // refunded, so GetPrepareAmountFee no longer finds it.
            fee.OriginAmount -= refundAmount;
            fee.ActualAmount = fee.OriginAmount;
            if (fee.OriginAmount <= 0)
            {
                fee.OriginAmount = 0;
                fee.ActualAmount = 0;
                fee.IsPrepareAmountRefund = 1;
            }
            fee.ModifiedOn = now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                foreach (var (pay, amount) in plan)
                {
                    // Each planned refund goes through RefundPayAsync in the same transaction as
                    // the fee save, the PrepareAmount decrement, the paid-total update and the
                    // log.
                    await RefundPayAsync(db, pay, amount, consumption.BusinessDate, now, operatorId, operatorName, operatorId, operatorName);
                }
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, operatorId, operatorName);
                long cid = consumption.Id;
                decimal refund = refundAmount;
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { PrepareAmount = t.PrepareAmount - refund, ModifiedOn = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // Writes the consumption totals that OrderLogic holds at this point.
                await UpdatePaidAmountAsync(db);
                await AddOperationLogAsync(db, consumption, LogOperationType.RefundAmount, "退押金", $"退押金{refundAmount:0.##}元", operatorId, operatorName, operatorId, operatorName);
            });
            if (!result.IsSuccess)
            {
                // The fee was already changed in memory before the transaction, and
                // ThenRefreshConsumptionAsync is awaited before the error is thrown.
                await ThenRefreshConsumptionAsync();
                throw new MessageException("退押金失败：" + result.ErrorMessage);
            }
            // Amounts are recalculated only after a successful commit.
            OrderLogic.CalcConsumptionAmount();
        }

        #endregion
    }
}
