/*
 * Payment handlers for the order screen. Most handlers build a parameter model from a dialog event
 * or a PayInteractive, pass it to the matching Service payment call (usually together with the
 * shared payment field), and then set the shared isSuccess flag. Handlers driven by dialog events
 * close the sending dialog only after the service call returns. The deposit methods work through
 * Service.OrderLogic and return it, so the caller receives the order figures as they stand after
 * the call. Scan-pay polling adds its cancellation source to the shared cancellationTokens list.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Shared;
using SqlSugar;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using EventArgs = System.EventArgs;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐交互逻辑类
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 扫码支付。
    /// </summary>
    /// <param name="pay">支付实例。</param>
    /// <returns></returns>
    public async Task Alipay(PayInteractive pay)
    {
        // The source cancels itself after five minutes, which bounds how long the scan-pay result
        // is awaited. It is stored in cancellationTokens so other code holding that list can reach
        // it.
        var cts = new CancellationTokenSource(TimeSpan.FromMinutes(5));
        cancellationTokens.Add(cts);
        var cancellationToken = cts.Token;
        var result = await Service.TryGetScanPayResult(pay, cancellationToken);
        // A result counts as a change only when it is non-null and its status differs from the
        // status pay already had. Only then are the consumption and dish data reloaded.
        if (result != null && result.PayStatus != pay.PayStatus)
        {
            await RefreshConsumptionService();
            await RefreshOrderDishes();
            // isSuccess is set for any changed status, but the success message, which shows the
            // paid amount, appears only when the new status is Success.
            if (result.PayStatus == BusinessLogicCommon.Enums.PayStatus.Success)
            {
                await Container.AlertDialog.ShowInfoMessage($"扫码支付成功{result.PaidAmount}元");
            }
            isSuccess = true;
        }
        else
        {
            // A non-null result with an unchanged status is reported with its PayFailMsg. A null
            // result is reported as a confirmation timeout.
            if (result != null)
            {
                await Container.AlertDialog.ShowErrorMessage("扫码支付失败:" + result.PayFailMsg);
            }
            else
            {
                await Container.AlertDialog.ShowErrorMessage("确认支付超时");
            }
        }
    }

    /// <summary>
    /// 少帐支付。
    /// </summary>
    /// <param name="pay">支付实例。</param>
    /// <returns></returns>
    internal async Task LessAmountPay(PayInteractive pay)
    {
        // The shortfall is recorded against the pay batch code with the remark and amount entered
        // on pay.
        await Service.LessPay(pay.PayBatchCode, pay.Remark, pay.PayAmount);
        isSuccess = true;
    }

    /// <summary>
    /// 免单
    /// </summary>
    /// <param name="pay"></param>
    /// <returns></returns>
    internal async Task FreeOfCharge(PayInteractive pay)
    {
        await Service.FreeOfCost(pay.Remark);
        isSuccess = true;
    }

    /// <summary>
    /// 会员积分支付
    /// </summary>
    /// <param name="ev"></param>
    /// <returns></returns>
    internal async Task MemberScorePay(MemberScorePayEventArgs ev)
    {
        // If MemberScorePay throws, isSuccess is left unchanged and the dialog stays open, because
        // both steps come after the call.
        await Service.MemberScorePay(new MemberScorePayParamVModel
        {
            Amount = ev.PayAmount,
            OperatorId = ev.OperatorId,
            OperatorName = ev.OperatorName,
            Card = ev.Card,
            UsedScore = ev.UsedScore
        }, payment);
        isSuccess = true;
        await ev.Sender.Close();
    }
    /// <summary>
    /// 刷新支付
    /// </summary>
    /// <param name="pay"></param>
    /// <returns></returns>
    internal ConsumptionLogic RefreshPay(PayInteractive pay)
    {
        // The pay argument is not used. The service's current OrderLogic is returned as it stands.
        return Service.OrderLogic;
    }

    /// <summary>
    /// 刷新订金
    /// </summary>
    /// <param name="pay"></param>
    /// <returns></returns>
    internal ConsumptionLogic RefreshDeposit(PayInteractive pay)
    {
        // The pay argument is not used, as in RefreshPay.
        return Service.OrderLogic;
    }

    /// <summary>
    /// 退订金
    /// </summary>
    /// <param name="deposit"></param>
    internal async Task<ConsumptionLogic> RefundDeposit(ConsumptionDepositData deposit)
    {
        // The amount is capped at what is still owed. For example, a balance of 300 with 120
        // outstanding sends 120, and a balance of 50 with 120 outstanding sends 50.
        await Service.DepositPay(new DepositPayParamVModel
        {
            Amount = Math.Min(deposit.BalanceAmount, Service.OrderLogic.TotalObligationAmount),
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            DepositOrderId = deposit.DepositId,
            DepositSerial = deposit.DepositSerial,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            ConsumptionDepositId = deposit.Id
        });
        // The returned OrderLogic reflects whatever state DepositPay left in the service.
        return Service.OrderLogic;
    }
    /// <summary>
    /// 订金预收付
    /// </summary>
    /// <param name="deposit">订金数据</param>
    /// <returns></returns>
    internal async Task<ConsumptionLogic> DepositAdvancePayLogic(DepositOrderListViewModel deposit)
    {
        // 1. 创建消费中订金实体
        await Service.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel()
        {
            CustomerName = deposit.CustomerName,
            CustomerPhone = deposit.CustomerPhone,
            DepositOrderId = deposit.Id,
            DepositType = deposit.Type,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            PaymentName = deposit.PaymentPatternName,
            RemainAmount = deposit.RemainAmount,
            SerialNumber = deposit.SerialNumber,
            TotalAmount = deposit.RemainAmount,
            DepositCreateTime = deposit.CreatedOn
        });

        // 2. 使用订金预收付
        // 2.1 更新消费支付业务详情
        var updateDetail =
            Service.OrderLogic.ConsumptionDeposits.FirstOrDefault(p => p.DepositId == deposit.Id);
        // The lookup relies on CreateConsumptionDeposit having put the new record into
        // OrderLogic.ConsumptionDeposits. If no record matches the deposit id, MessageException
        // stops the method before any deposit payment is made.
        if (updateDetail == null)
            throw new MessageException("订金数据不存在");
        // The amount is capped in the same way as in RefundDeposit, using the deposit's
        // RemainAmount, and it is linked to the consumption deposit record found above.
        await Service.DepositPay(new DepositPayParamVModel
        {
            Amount = Math.Min(deposit.RemainAmount, Service.OrderLogic.TotalObligationAmount),
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            DepositOrderId = deposit.Id,
            DepositSerial = deposit.SerialNumber,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            ConsumptionDepositId = updateDetail.Id
        });

        // 3. 刷新支付数据
        return Service.OrderLogic;
    }

    /// <summary>
    /// 现金支付
    /// </summary>
    /// <param name="ev"></param>
    /// <returns></returns>
    internal async Task CashPay(CashPayDialogEventArgs ev)
    {
        // Amount and PaidAmount are both taken from the cash dialog and passed separately,
        // together with the remark.
        await Service.CashPay(new CashPayParamVModel
        {
            Amount = ev.PayAmount,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            PaidAmount = ev.PaidAmount,
            Remark = ev.Remark
        }, payment);
        // No dialog is closed here, unlike the member score, gift card and credit card handlers.
        isSuccess = true;
    }

    /// <summary>
    /// 抵扣券支付
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    internal async Task DeductionCouponPay(DeductionCouponPayDialogResult result)
    {
        // 3.1 抵扣券支付
        await Service.DeductionCouponPay(new DeductionCouponPayParamVModel()
        {
            Amount = decimal.Zero,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            CouponInfo = result.PayCouponResult.CouponInfo,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            UsedCouponNum = result.PayCouponResult.UsedCouponNum
        }, payment);

        // Amount is sent as zero, so the coupon info and used count are the only payment figures
        // passed. The dish list is reloaded afterwards, which the other handlers here do not do.
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 礼品卡支付
    /// </summary>
    /// <param name="ev"></param>
    /// <returns></returns>
    internal async Task GiftCardPay(GiftCardPayEventArgs ev)
    {
        // The gift card object is passed through unchanged from the dialog event.
        await Service.GiftCardPay(new GiftCardPayParamVModel
        {
            Amount = ev.PayAmount,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            GiftCard = ev.GiftCard
        }, payment);
        isSuccess = true;
        // The dialog closes only once GiftCardPay has returned without throwing.
        await ev.Sender.Close();
    }

    /// <summary>
    /// 扫码支付
    /// </summary>
    /// <param name="ev"></param>
    /// <returns></returns>
    internal async Task ScanPay(ScanPayEventArgs ev)
    {
        // A failed scan dialog returns at once with isSuccess unchanged. The braces that follow
        // form an ordinary block, not an else branch.
        if (!ev.IsSuccess) return;
        {
            // PayAccount joins all gathered auth codes with '|' in the order the dictionary
            // returns its values. For example, two codes A and B become "A|B".
            await Service.ScanPay(new ScanPayParamVModel
            {
                Amount = ev.PayAmount,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                AuthId = ev.AuthStaffId,
                AuthName = ev.AuthStaffName,
                ScanPayStaffId = ev.ScanPayStaffId,
                PayAccount = string.Join('|', ev.GatherAuthCodes.Values.Select(p => p.AuthCode)),
                PayChannel = ev.PayChannel,
                PayPattern = ev.PayPattern
            }, payment);
            // isSuccess is set only when ScanPay returns without throwing.
            isSuccess = true;
        }
    }

    /// <summary>
    /// 信用卡支付
    /// </summary>
    /// <param name="ev"></param>
    /// <returns></returns>
    internal async Task CreditCardPay(CreditPayDialogEventArgs ev)
    {
        // Only the amount and operator are sent. No card details travel with this call.
        await Service.CreditCardPay(new CreditCardPayParamVModel
        {
            Amount = ev.PayAmount,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName
        }, payment);
        isSuccess = true;
        // The dialog closes after a successful payment, as in the gift card flow.
        await ev.Sender.Close();
    }
}
