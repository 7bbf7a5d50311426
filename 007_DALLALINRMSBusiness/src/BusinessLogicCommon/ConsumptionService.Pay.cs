/*
 * Records non-cash payments on the current consumption: credit to a customer account, short
 * payment and free of charge. Each public method validates its input, builds a record with
 * NewPayData, adjusts the amount fields and hands the record to SavePayAsync. SavePayAsync adds
 * the pay to OrderLogic.Pays and recalculates. In one transaction it then inserts the pay row,
 * writes an operation log, runs any extra writes and updates the consumption's paid totals. If the
 * transaction fails, the pay is taken back out of memory and amounts are recalculated, so
 * OrderLogic matches the database. CheckPayAmount must run before a pay is built because it
 * refreshes TotalObligationAmount.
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
    /// 消费单服务：支付（挂账、少账、免单）与支付记录的公共读写
    /// </summary>
    public partial class ConsumptionService
    {
        #region 支付记录

        /// <summary>
        /// 新建一笔成功的支付记录（未保存）：金额全额计入已付与收入，支付方式为空时用默认类型与名称
        /// </summary>
        private ConsumptionPayData NewPayData(BiPaymentPatternInfo payment, PaymentPatternType defaultType, string defaultName,
            decimal amount, long operatorId, string operatorName)
        {
            // Shop, date and serial fields are copied from the loaded consumption, so OrderLogic
            // must already hold the order.
            var consumption = OrderLogic.Consumption;
            var terminal = ServiceContext.Current?.RequestTerminal;
            var now = DateTime.Now;
            // Every record starts as a successful pay with exchange rate 1 and the same amount in
            // total paid, paid, income and principal; callers overwrite the fields that differ.
            // With a null payment, the pattern Id is 0 and the type and name come from the
            // defaults, e.g. LessPay gets type None named 少账.
            return new ConsumptionPayData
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
                PaymentPatternId = payment?.PaymentPatternId ?? 0,
                PaymentPatternType = (PaymentPatternType)(payment?.PaymentPatternType ?? (int)defaultType),
                PaymentPatternSerial = payment?.PaymentPatternSerial,
                PaymentName = payment?.PaymentPatternName ?? defaultName,
                ExchangeRate = 1,
                TotalPaidAmount = amount,
                PaidAmount = amount,
                PaidIncomeAmount = amount,
                PrincipalPaidAmount = amount,
                PayStatus = PayStatus.Success,
                SuccessTime = now,
                CreatedBy = operatorId,
                CreatedName = operatorName,
                CreatedOn = now,
                ModifiedOn = now,
                TerminalId = terminal?.DeviceId ?? 0
            };
        }

        /// <summary>
        /// 启用的某类支付方式（没有配置时为 null）
        /// </summary>
        private static BiPaymentPatternInfo FindPayment(PaymentPatternType type)
        {
            // Returns the first enabled cached pattern of that type; callers pass the result to
            // NewPayData, which falls back to defaults when it is null.
            return DataCache.Instance.PaymentTypes.FirstOrDefault(t => t.PaymentPatternType == (int)type && t.IsEnable == 1);
        }

        /// <summary>
        /// 重算金额并检查支付金额：大于 0，且（不允许超付时）不超过待付金额
        /// </summary>
        private void CheckPayAmount(decimal amount, bool allowOverPay = false)
        {
            if (amount <= 0) throw new MessageException("支付金额必须大于0");
            // The recalculation must come before the comparison so that TotalObligationAmount is
            // current. Example: with 80 owed, an amount of 100 fails unless allowOverPay is set.
            OrderLogic.CalcConsumptionAmount();
            if (!allowOverPay && amount > OrderLogic.TotalObligationAmount)
            {
                throw new MessageException("支付金额不能大于待付金额");
            }
        }

        /// <summary>
        /// 保存一笔新支付：支付记录加入金额逻辑并重算，同一事务内写入支付记录、执行附加的写入、更新消费单已付金额
        /// （预付另计入预付金额）；失败时从金额逻辑中移除
        /// </summary>
        private async Task SavePayAsync(ConsumptionPayData pay, bool isForPreparePay = false, Func<ISqlSugarClient, Task> extra = null)
        {
            // IsForDeposit marks the pay as a prepayment; CreateOrUpdatePrepareAmount and
            // StandartRefundPrepareAmount sum only pays with this flag.
            if (isForPreparePay) pay.IsForDeposit = 1;
            // 支付子方式：已收明细、退单按它显示支付名称
            ModelHelper.SetPaymentAccountTypeName(pay);
            var vm = new ConsumptionPayVModel { Pay = pay };
            // The pay joins the in-memory list and amounts are recalculated before the
            // transaction, so UpdatePaidAmountAsync writes totals that already include it.
            OrderLogic.Pays.Add(vm);
            OrderLogic.CalcConsumptionAmount();
            pay.HandoverId = await DALLALIN.RMS.Business.Services.Handover.HandoverService.GetCurrentHandoverIdAsync();
            // The same db instance is used inside the lambda, so every write goes through the
            // transaction that UseTranAsync opens on it.
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Insertable(pay).ExecuteCommandAsync();
                await AddPayLogAsync(db, pay);
                if (extra != null) await extra(db);
                if (isForPreparePay)
                {
                    long cid = OrderLogic.Consumption.Id;
                    decimal prepare = pay.PaidAmount;
                    // PrepareAmount is incremented in SQL rather than assigned, so it adds to
                    // whatever value is already stored.
                    await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.PrepareAmount == t.PrepareAmount + prepare).Where(t => t.Id == cid).ExecuteCommandAsync();
                }
                await UpdatePaidAmountAsync(db);
            });
            // Removing the pay and recalculating keeps OrderLogic in step with the database; the
            // error message is prefixed with the payment name.
            if (!result.IsSuccess)
            {
                OrderLogic.Pays.Remove(vm);
                OrderLogic.CalcConsumptionAmount();
                throw new MessageException($"{pay.PaymentName}支付失败：" + result.ErrorMessage);
            }
        }

        /// <summary>
        /// 记录一笔成功支付的操作日志（付款）
        /// </summary>
        private async Task AddPayLogAsync(ISqlSugarClient db, PosConsumptionPayInfo pay)
        {
            await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.Pay, "付款", $"{pay.PaymentName}支付{pay.PaidAmount:0.##}元", pay.CreatedBy, pay.CreatedName, 0, null);
        }

        /// <summary>
        /// 消费单的已付金额、支付优惠与收入按金额逻辑写回
        /// </summary>
        private async Task UpdatePaidAmountAsync(ISqlSugarClient db)
        {
            // Writes the totals produced by the most recent CalcConsumptionAmount, so callers
            // recalculate first, as SavePayAsync does.
            var consumption = OrderLogic.Consumption;
            long cid = consumption.Id;
            decimal paid = consumption.PaidAmount;
            decimal paidPromo = consumption.PaidPromoAmount;
            decimal income = consumption.TotalIncomeAmount;
            var now = DateTime.Now;
            await db.Updateable<PosConsumptionInfo>()
                .SetColumns(t => new PosConsumptionInfo { PaidAmount = paid, PaidPromoAmount = paidPromo, PaidIncomeAmount = income, ModifiedOn = now })
                .Where(t => t.Id == cid).ExecuteCommandAsync();
        }

        /// <summary>
        /// 按支付记录Id找本单的支付
        /// </summary>
        private ConsumptionPayVModel GetPayById(long payId)
        {
            // Entries with a null Pay are skipped, and an unknown Id throws instead of returning
            // null.
            return OrderLogic.Pays.FirstOrDefault(t => t.Pay != null && t.Pay.Id == payId)
                ?? throw new MessageException("支付记录不存在");
        }

        #endregion

        #region 挂账

        /// <summary>
        /// 挂账支付：记一笔挂到挂账客户名下的支付（客户待还款加本次挂账不能超过挂账额度；额度为 0 时不限）。
        /// 挂账记录随消费单上传，由云端计入客户的挂账流水
        /// </summary>
        public async Task CreditPay(CreditPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param == null) throw new MessageException("参数错误");
            if (param.CreditorId <= 0) throw new MessageException("请选择挂账客户");
            // IsGiveChange allows the amount to exceed what is owed; the excess is recorded as
            // change.
            CheckPayAmount(param.Amount, param.IsGiveChange);
            // Limit check example: limit 500, pending 450 and amount 80 give 530, which is over
            // 500, so the call fails and reports 50 available. A limit of 0 skips the check.
            if (param.CreditLimitAmount > 0 && param.PendingRepaymentAmount + param.Amount > param.CreditLimitAmount)
            {
                throw new MessageException($"超出挂账额度，当前可挂账{Math.Max(0, param.CreditLimitAmount - param.PendingRepaymentAmount):0.##}元");
            }
            // Only the owed part is booked as paid: an amount of 100 with 80 owed gives paid 80,
            // TotalPaidAmount 100 and ChangeAmount 20.
            decimal paid = Math.Min(param.Amount, OrderLogic.TotalObligationAmount);
            var pay = NewPayData(payment ?? FindPayment(PaymentPatternType.CreditPay), PaymentPatternType.CreditPay, "挂账", paid, param.OperatorId, param.OperatorName);
            pay.TotalPaidAmount = param.Amount;
            pay.ChangeAmount = param.Amount - paid;
            pay.CreditorId = param.CreditorId;
            pay.CreditorName = param.CreditorName;
            pay.CreditorPhone = param.CreditorPhone;
            pay.Remark = param.Remark;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;
            pay.PaymentAccountType = (long)OnlinePaymentAccountType.BUSINESSCREDITPayPatternBalancePay;
            await SavePayAsync(pay);
        }

        #endregion

        #region 少账与免单

        /// <summary>
        /// 少账：少收的金额记为一笔支付优惠（不计已收与收入），待付金额相应减少
        /// </summary>
        /// <param name="payBatchCode">支付批次号</param>
        /// <param name="remark">备注（少账原因）</param>
        /// <param name="amount">少收金额</param>
        public async Task LessPay(string payBatchCode, string remark, decimal amount)
        {
            CheckPayAmount(amount);
            var operatorUser = ServiceContext.Current?.User;
            // Passing 0 makes NewPayData set paid, income and principal to 0. Only PaidPromoAmount
            // carries the short amount, so it lowers what is owed without counting as money
            // received.
            var pay = NewPayData(null, PaymentPatternType.None, "少账", 0, operatorUser?.StaffId ?? 0, operatorUser?.DisplayName);
            pay.TotalPaidAmount = 0;
            pay.PrincipalPaidAmount = 0;
            pay.PaidPromoAmount = amount;
            pay.PayNo = payBatchCode;
            pay.Remark = remark;
            await SavePayAsync(pay);
        }

        /// <summary>
        /// 免单：剩余待付金额全部记为一笔免单支付优惠（不计已收与收入）
        /// </summary>
        public async Task FreeOfCost(string remark)
        {
            // The amount is the whole remaining obligation after a fresh recalculation; e.g. 80
            // owed yields a free pay with PaidPromoAmount 80. When nothing is owed, the method
            // throws.
            OrderLogic.CalcConsumptionAmount();
            decimal amount = OrderLogic.TotalObligationAmount;
            if (amount <= 0) throw new MessageException("订单没有待付金额");
            var operatorUser = ServiceContext.Current?.User;
            var pay = NewPayData(FindPayment(PaymentPatternType.Free), PaymentPatternType.Free, "免单", 0, operatorUser?.StaffId ?? 0, operatorUser?.DisplayName);
            pay.TotalPaidAmount = 0;
            pay.PrincipalPaidAmount = 0;
            pay.PaidPromoAmount = amount;
            pay.Remark = remark;
            await SavePayAsync(pay);
        }

        #endregion
    }
}
