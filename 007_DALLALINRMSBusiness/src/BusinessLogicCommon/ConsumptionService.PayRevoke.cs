/*
 * Reverses or refunds payments already recorded on the consumption order. RevokePayAsync is the
 * shared path: it checks the payment and order, runs an optional remote undo (card balance,
 * points, barcode refund, coupon cancel) before any database change, marks the payment reversed in
 * memory, recalculates the order, and then in one transaction saves the status, runs an optional
 * database callback, lowers the prepare amount for deposit payments, updates the paid amount and
 * logs. Each public revoke method only picks which callbacks to pass. Group coupon revocation can
 * cancel some of the coupons and scale the payment down in proportion. RefundPayAmount returns
 * part of a payment through barcode, card balance or deposit and records a refund.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：撤销支付（先撤回支付在云端/平台的扣款或核销，再把支付记录标记为已撤销并重算已付）与支付退款
    /// </summary>
    public partial class ConsumptionService
    {
        #region 撤销支付

        /// <summary>
        /// 撤销一笔成功的支付：执行撤回（云端退款、退余额等），支付记录标记为已撤销，
        /// 同一事务内执行附加的写入、扣回预付金额、更新消费单已付金额并记操作日志
        /// </summary>
        private async Task RevokePayAsync(RevokePayParamVModel param, Func<ConsumptionPayData, Task> undoRemote = null, Func<ISqlSugarClient, ConsumptionPayData, Task> undoDb = null)
        {
            if (param == null) throw new MessageException("参数错误");
            // The payment is looked up by id on the current order.
            var pay = GetPayById(param.PayId).Pay;
            if (!pay.IsSuccessPay) throw new MessageException("支付未成功，不能撤销");
            // A payment with any refund recorded cannot be revoked, and neither can any payment on
            // an order already fully settled.
            if (pay.RefundAmount > 0) throw new MessageException("支付已有退款，不能撤销");
            if (OrderLogic.Consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid) throw new MessageException("订单已结账，不能撤销支付");
            // Calls without callbacks (cash, bank, custom, credit, deduction coupon) are refused
            // for payments with effects outside the database, so those must go through their own
            // revoke methods.
            if (undoRemote == null && undoDb == null && HasRemoteEffect(pay))
            {
                throw new MessageException($"{pay.PaymentName}须按其支付方式撤销");
            }

            // The remote undo runs outside the transaction; if it throws, nothing in memory or in
            // the database has changed yet.
            if (undoRemote != null) await undoRemote(pay);

            var oldStatus = pay.PayStatus;
            var now = DateTime.Now;
            // The status is changed in memory before recalculating, so the order's amounts are
            // computed with this payment reversed.
            pay.PayStatus = PayStatus.Reversed;
            pay.ModifiedOn = now;
            OrderLogic.CalcConsumptionAmount();
            long payId = pay.Id;
            var status = pay.PayStatus;
            // Only deposit payments carry a prepare amount to take back, equal to the paid amount.
            decimal prepare = pay.IsForDeposit == 1 ? pay.PaidAmount : 0;
            var consumption = OrderLogic.Consumption;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosConsumptionPayInfo>()
                    .SetColumns(t => new PosConsumptionPayInfo { PayStatus = status, ModifiedOn = now })
                    .Where(t => t.Id == payId).ExecuteCommandAsync();
                // The caller's database work runs inside the same transaction, after the status
                // update.
                if (undoDb != null) await undoDb(db, pay);
                if (prepare > 0)
                {
                    long cid = consumption.Id;
                    // The decrement is done in SQL relative to the stored value rather than from
                    // the in-memory consumption.
                    await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.PrepareAmount == t.PrepareAmount - prepare).Where(t => t.Id == cid).ExecuteCommandAsync();
                }
                await UpdatePaidAmountAsync(db);
                await AddOperationLogAsync(db, consumption, LogOperationType.RefundAmount, "撤销支付", $"撤销{pay.PaymentName}支付{pay.PaidAmount:0.##}元",
                    param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            // On failure the in-memory status and amounts are restored; a remote undo already done
            // is not reversed here, only logged.
            if (!result.IsSuccess)
            {
                pay.PayStatus = oldStatus;
                OrderLogic.CalcConsumptionAmount();
                if (undoRemote != null)
                {
                    LogUtil.Error($"撤销支付保存失败，支付 {pay.Id}（{pay.PaymentName}）已在云端撤回：{result.ErrorMessage}");
                }
                throw new MessageException("撤销支付失败：" + result.ErrorMessage);
            }
        }

        /// <summary>
        /// 支付是否在云端或平台有扣款、核销或占用（付款码、会员卡/礼品卡余额、积分、订金、团购券）
        /// </summary>
        private static bool HasRemoteEffect(ConsumptionPayData pay)
        {
            // Any one of these marks a payment as remote: a barcode, used points, a deposit id, a
            // card balance payment with a PayNo, or coupons with a platform trade number. A card
            // payment without a PayNo counts as local.
            return !pay.PayBarcode.IsNullOrWhiteSpace()
                || pay.UsedScore > 0
                || pay.ConsumptionDepositId > 0
                || (pay.CardId > 0 && (pay.PrincipalPaidAmount > 0 || pay.GiftPaidAmount > 0) && !pay.PayNo.IsNullOrWhiteSpace())
                || (pay.CouponCounts > 0 && !pay.ThirdTradeNo.IsNullOrWhiteSpace());
        }

        /// <summary>
        /// 撤销现金支付
        /// </summary>
        public Task RevokeCashPay(RevokePayParamVModel param) => RevokePayAsync(param);

        /// <summary>
        /// 撤销银行卡支付
        /// </summary>
        public Task RevokeBankPay(RevokePayParamVModel param) => RevokePayAsync(param);

        /// <summary>
        /// 撤销自定义支付
        /// </summary>
        public Task RevokeCustomPay(RevokePayParamVModel param) => RevokePayAsync(param);

        /// <summary>
        /// 撤销挂账支付
        /// </summary>
        public Task RevokeCreditPay(RevokePayParamVModel param) => RevokePayAsync(param);

        /// <summary>
        /// 撤销抵扣券支付
        /// </summary>
        public Task RevokeDedecutionCouponPay(RevokePayParamVModel param) => RevokePayAsync(param);

        /// <summary>
        /// 撤销会员卡储值支付：本金与赠送余额退回会员卡
        /// </summary>
        public Task RevokeMemberCardPay(RevokePayParamVModel param)
        {
            return RevokePayAsync(param, async pay =>
            {
                // Principal and gift go back to the card with the stored-value business type; the
                // local card is updated only when the order's logged-in card is the one that paid.
                await new BalanceChangeService().BalanceChangeAsync(true, NewBalanceChange(pay.CardId, pay.PrincipalPaidAmount, pay.GiftPaidAmount, pay, BusinessType.Member_Balance_Stored, "撤销支付"));
                var card = OrderLogic.CardInfo;
                if (card != null && card.CardId == pay.CardId)
                {
                    card.Money += pay.PrincipalPaidAmount;
                    card.PresentMoney += pay.GiftPaidAmount;
                    card.TotalMoney += pay.PaidAmount;
                }
            });
        }

        /// <summary>
        /// 撤销礼品卡支付：本金与赠送余额退回礼品卡
        /// </summary>
        public Task RevokeGiftCardPay(RevokePayParamVModel param)
        {
            return RevokePayAsync(param, async pay =>
            {
                // Gift card balances are not kept in memory on the order, so only the cloud
                // balance is restored.
                await new BalanceChangeService().BalanceChangeAsync(true, NewBalanceChange(pay.CardId, pay.PrincipalPaidAmount, pay.GiftPaidAmount, pay, BusinessType.Member_Balance_Stored, "撤销礼品卡支付"));
            });
        }

        /// <summary>
        /// 撤销积分抵扣：使用的积分退回会员卡
        /// </summary>
        public Task RevokeMemberScorePay(RevokePayParamVModel param)
        {
            return RevokePayAsync(param, async pay =>
            {
                // The cloud call is skipped when no points were used.
                if (pay.UsedScore > 0)
                {
                    await new BalanceChangeService().ScoreChangeAsync(true, NewScoreChange(pay.CardId, pay.UsedScore, pay, "撤销积分抵扣"));
                }
                var card = OrderLogic.CardInfo;
                if (card != null && card.CardId == pay.CardId)
                {
                    card.Score += pay.UsedScore;
                }
            });
        }

        /// <summary>
        /// 撤销扫码支付：原路退回支付金额
        /// </summary>
        public Task RevokeScanPay(RevokePayParamVModel param)
        {
            // The full paid amount is refunded back to the original barcode payment.
            return RevokePayAsync(param, pay => RefundBarcodePayAsync(pay, pay.PaidAmount, "撤销支付"));
        }

        /// <summary>
        /// 撤销订金支付：金额退回消费单上的订金余额
        /// </summary>
        public Task RevokeDepositPay(RevokePayParamVModel param)
        {
            // Deposit payments have no remote undo; the deposit row is restored inside the revoke
            // transaction.
            return RevokePayAsync(param, null, async (db, pay) =>
            {
                long depositId = pay.ConsumptionDepositId;
                decimal amount = pay.PaidAmount;
                // Example: a deposit with balance 200 and paid 100, revoking a 100 payment, ends
                // with balance 300 and paid 0.
                await db.Updateable<PosConsumptionDepositInfo>()
                    .SetColumns(t => new PosConsumptionDepositInfo { BalanceAmount = t.BalanceAmount + amount, PaidAmount = t.PaidAmount - amount })
                    .Where(t => t.Id == depositId).ExecuteCommandAsync();
                var deposit = OrderLogic.ConsumptionDeposits.FirstOrDefault(t => t.Id == depositId);
                if (deposit != null)
                {
                    deposit.BalanceAmount += amount;
                    deposit.PaidAmount -= amount;
                }
            });
        }

        /// <summary>
        /// 撤销团购券支付：向平台撤销选中的券（不传时撤销全部未撤销的券），记入撤销记录；
        /// 全部券都撤销时整笔支付撤销，否则按撤销张数减少支付金额与收入
        /// </summary>
        public async Task RevokeGroupCouponPay(RevokePayParamVModel param, List<GroupCouponVerfityDetailVModel> couponCodes)
        {
            if (param == null) throw new MessageException("参数错误");
            var pay = GetPayById(param.PayId).Pay;
            if (!pay.IsSuccessPay) throw new MessageException("支付未成功，不能撤销");
            var bizExtra = pay.BizExtraInfo;
            // The payment's extra info holds use and cancel records; every detail id already in a
            // cancel record is collected.
            var cancelledIds = bizExtra.GroupCouponTradeExtraInfo.Where(t => t.BizType == (int)BizTypeEnum.Cancel)
                .SelectMany(t => t.Details).Select(t => t.VerifyRecordDetailId).ToHashSet();
            var useRecord = bizExtra.GroupCouponTradeExtraInfo.FirstOrDefault(t => t.BizType == (int)BizTypeEnum.Use);
            // Remaining coupons are the used details not yet cancelled.
            var remaining = bizExtra.GroupCouponTradeExtraInfo.Where(t => t.BizType == (int)BizTypeEnum.Use)
                .SelectMany(t => t.Details).Where(t => !cancelledIds.Contains(t.VerifyRecordDetailId)).ToList();
            // A null or empty selection means all remaining coupons; otherwise only remaining
            // coupons with a matching detail id are kept, so unknown or already cancelled ids are
            // dropped.
            var selected = couponCodes == null || couponCodes.Count == 0
                ? remaining
                : remaining.Where(t => couponCodes.Any(c => c.VerifyRecordDetailId == t.VerifyRecordDetailId)).ToList();
            if (selected.Count == 0) throw new MessageException("没有可撤销的券");
            // The platform comes from the first use record's channel, or 0 when there is none.
            var platformType = (ThirdPlatformType)(useRecord?.VerificationChannelId ?? 0);

            // The cancel record is added in memory now and saved only by the database writes
            // below.
            bizExtra.GroupCouponTradeExtraInfo.Add(new GroupCouponTradeExtraInfoVModel
            {
                BizType = (int)BizTypeEnum.Cancel,
                VerificationChannelId = useRecord?.VerificationChannelId ?? 0,
                TradeNo = pay.ThirdTradeNo,
                TradeTime = DateTime.Now,
                Details = selected
            });

            // When every remaining coupon is selected, the whole payment is revoked through
            // RevokePayAsync, which cancels the coupons at the platform and saves the updated
            // extra info in its transaction.
            if (selected.Count >= remaining.Count)
            {
                await RevokePayAsync(param, p => RevokeGroupCouponsAsync(p, platformType, selected), async (db, p) =>
                {
                    p.BusinessExtra = PayBizExtraInfoVModel.Write(p.BusinessExtra, bizExtra);
                    long id = p.Id;
                    string extra = p.BusinessExtra;
                    await db.Updateable<PosConsumptionPayInfo>().SetColumns(t => new PosConsumptionPayInfo { BusinessExtra = extra }).Where(t => t.Id == id).ExecuteCommandAsync();
                });
                return;
            }

            // The partial path skips RevokePayAsync, so the settled-order check is repeated here
            // before the platform call.
            if (OrderLogic.Consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid) throw new MessageException("订单已结账，不能撤销支付");
            await RevokeGroupCouponsAsync(pay, platformType, selected);
            int count = remaining.Count;
            // Amounts shrink in proportion to the coupons cancelled among those remaining.
            // Example: PaidAmount 90 with 3 remaining coupons and 1 selected gives 30 back,
            // leaving 60.
            decimal paidBack = ConsumptionLogic.Round(pay.PaidAmount * selected.Count / count);
            decimal incomeBack = ConsumptionLogic.Round(pay.PaidIncomeAmount * selected.Count / count);
            decimal faceBack = ConsumptionLogic.Round(pay.CouponFaceAmount * selected.Count / count);
            pay.PaidAmount -= paidBack;
            pay.TotalPaidAmount -= paidBack;
            pay.PaidIncomeAmount -= incomeBack;
            // Principal is kept equal to the reduced income.
            pay.PrincipalPaidAmount = pay.PaidIncomeAmount;
            pay.CouponFaceAmount -= faceBack;
            pay.CouponCounts -= selected.Count;
            pay.BusinessExtra = PayBizExtraInfoVModel.Write(pay.BusinessExtra, bizExtra);
            pay.ModifiedOn = DateTime.Now;
            OrderLogic.CalcConsumptionAmount();
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                // The whole payment entity is written, including the reduced amounts, coupon count
                // and extra info.
                await db.Updateable(pay).ExecuteCommandAsync();
                await UpdatePaidAmountAsync(db);
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.RefundAmount, "撤销支付", $"撤销{pay.PaymentName}{selected.Count}张券{paidBack:0.##}元",
                    param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            // The coupons are already cancelled at the platform, so the failure is logged and the
            // consumption reloaded before throwing.
            if (!result.IsSuccess)
            {
                LogUtil.Error($"团购券部分撤销保存失败，支付 {pay.Id} 的 {selected.Count} 张券已在平台撤销：{result.ErrorMessage}");
                await ThenRefreshConsumptionAsync();
                throw new MessageException("撤销支付失败：" + result.ErrorMessage);
            }
        }

        #endregion

        #region 支付退款

        /// <summary>
        /// 会员卡、礼品卡余额支付的退款退回卡上：先退未退的本金，其余退赠送余额；不是卡余额支付时不处理
        /// </summary>
        private async Task RefundCardBalanceAsync(ConsumptionPayData pay, decimal amount, string remark)
        {
            // Only card balance payments with a PayNo are credited, the same test as in
            // HasRemoteEffect; anything else returns without a call.
            if (pay.CardId <= 0 || (pay.PrincipalPaidAmount <= 0 && pay.GiftPaidAmount <= 0) || pay.PayNo.IsNullOrWhiteSpace()) return;
            // Principal not yet refunded goes back first, the rest as gift. Example: principal
            // paid 70, already refunded 50, refund 40 gives principal 20 and gift 20.
            decimal principal = Math.Min(amount, Math.Max(0, pay.PrincipalPaidAmount - pay.RefundPrincipalAmount));
            await new BalanceChangeService().BalanceChangeAsync(true, NewBalanceChange(pay.CardId, principal, amount - principal, pay, BusinessType.Member_Balance_Stored, remark));
        }

        /// <summary>
        /// 支付退款（超收退款）：退款金额不超过支付未退金额；会员卡、礼品卡退回余额，扫码支付原路退回，订金退回订金余额，
        /// 积分抵扣与团购券只能撤销；记退款记录并更新消费单已付金额
        /// </summary>
        public async Task RefundPayAmount(RefundPayAmountParam param)
        {
            if (param == null || param.RefundAmount <= 0) throw new MessageException("退款金额必须大于0");
            var pay = GetPayById(param.PayId).Pay;
            if (!pay.IsSuccessPay) throw new MessageException("支付未成功，不能退款");
            // The refund is capped at the payment's current PaidAmount.
            decimal left = pay.PaidAmount;
            if (param.RefundAmount > left) throw new MessageException($"{pay.PaymentName}最多可退{left:0.##}元");
            var type = pay.PaymentPatternType;
            // Score and group coupon payments can only be revoked, never partly refunded.
            if (type == PaymentPatternType.MemberScore || pay.UsedScore > 0) throw new MessageException("积分抵扣不能退款，请撤销支付");
            if (pay.CouponCounts > 0 && !pay.ThirdTradeNo.IsNullOrWhiteSpace()) throw new MessageException("团购券支付不能退款，请撤销支付");

            decimal amount = param.RefundAmount;
            // Barcode payments are refunded to the original route; other online payments are
            // refused; everything else goes to the card balance step, which does nothing for
            // non-card payments.
            if (!pay.PayBarcode.IsNullOrWhiteSpace())
            {
                await RefundBarcodePayAsync(pay, amount, "超收退款");
            }
            else if (pay.IsFromOnline == 1)
            {
                throw new MessageException($"{pay.PaymentName}是线上支付，请先撤销线上支付");
            }
            else
            {
                await RefundCardBalanceAsync(pay, amount, "超收退款");
            }

            var consumption = OrderLogic.Consumption;
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                // The refund record is dated with the order's business date.
                await RefundPayAsync(db, pay, amount, consumption.BusinessDate, now, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                // Deposit payments return the refunded amount to the deposit row in the same
                // transaction.
                if (pay.ConsumptionDepositId > 0)
                {
                    long depositId = pay.ConsumptionDepositId;
                    await db.Updateable<PosConsumptionDepositInfo>()
                        .SetColumns(t => new PosConsumptionDepositInfo { BalanceAmount = t.BalanceAmount + amount, PaidAmount = t.PaidAmount - amount })
                        .Where(t => t.Id == depositId).ExecuteCommandAsync();
                }
                // The order is recalculated before the paid amount is written.
                OrderLogic.CalcConsumptionAmount();
                await UpdatePaidAmountAsync(db);
                await AddOperationLogAsync(db, consumption, LogOperationType.RefundAmount, "支付退款", $"{pay.PaymentName}退款{amount:0.##}元",
                    param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            // The remote refund is already done, so the consumption is reloaded from storage
            // before reporting the failure.
            if (!result.IsSuccess)
            {
                await ThenRefreshConsumptionAsync();
                throw new MessageException("退款失败：" + result.ErrorMessage);
            }
            // The local deposit is adjusted only after commit, and only when a deposit with that
            // id is loaded on the order.
            var deposit = OrderLogic.ConsumptionDeposits.FirstOrDefault(t => t.Id == pay.ConsumptionDepositId);
            if (deposit != null)
            {
                deposit.BalanceAmount += amount;
                deposit.PaidAmount -= amount;
            }
        }

        #endregion
    }
}
