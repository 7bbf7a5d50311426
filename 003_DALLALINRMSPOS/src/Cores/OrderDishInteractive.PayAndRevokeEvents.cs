/*
 * Drives payment and payment reversal for the current consumption. OnPayEvent picks a route from
 * the chosen pattern and from the optional PayOpeationTagVModel tag: a deposit prepayment, instant
 * cash for quick pay when cash flash payment is on, or a dialog for each payment pattern. Each
 * dialog gets an OnSubmit callback that calls the matching Service pay method, sets the shared
 * isSuccess flag, closes itself and reloads. OnPayEvent clears isSuccess first and reads it again
 * after the dialog returns, to decide on automatic checkout and on the caller's AfterExecute.
 * OnRevokePayEvent maps a recorded payment's pattern to the matching Service revoke method in the
 * same way.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页操作事件（ExecuteOpeation）：支付、撤销支付
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 支付

    /// <summary>
    /// 结账界面选择支付方式：按支付方式类型打开对应的支付窗口，提交后完成支付并刷新订单；
    /// 押金模式（IsPrepareAmountPay）不弹窗，直接按押金金额预付；
    /// 快捷支付（IsQuicklyPay，快餐页左下角的支付方式）付清后自动结账，开启现金闪付（CashFlashPayment）时现金不弹窗，直接收待付金额
    /// </summary>
    private async Task OnPayEvent(OrderOpeationEventArg opeationEventArg)
    {
        // Arg must be the chosen payment pattern, and anything else is treated as no selection.
        var pay = opeationEventArg.Arg as BiPaymentPatternInfo;
        if (pay == null)
        {
            throw new MessageException("请选择支付方式!");
        }
        // Tag is optional, and null means an ordinary payment through a dialog.
        var payParam = opeationEventArg.Tag as PayOpeationTagVModel;
        // payment and isSuccess are shared fields; isSuccess is cleared here so that only a
        // payment made during this call can set it.
        payment = pay;
        isSuccess = false;
        // The stored int is cast to the enum so the switch below can use named patterns.
        var patternType = (PaymentPatternType)pay.PaymentPatternType;

        if (payParam != null && payParam.IsPrepareAmountPay)
        {
            // A deposit prepayment opens no dialog at all and always takes the tag's
            // PrepareAmount.
            await PrepareAmountPay(patternType, payParam.PrepareAmount, pay);
        }
        else if (payParam?.IsQuicklyPay == true && patternType == PaymentPatternType.现金支付 && DataCache.Instance.OnlineConfig.CashFlashPayment == 1)
        {
            // Quick cash with flash payment pays exactly the outstanding amount and gives no
            // change. For example, 86.50 owed records both PayAmount and PaidAmount as 86.50.
            var obligation = Service.OrderLogic.TotalObligationAmount;
            await CashPay(new CashPayDialogEventArgs { PayAmount = obligation, PaidAmount = obligation });
        }
        else
        {
            // Each case opens one dialog, and closing it without submitting leaves isSuccess
            // false.
            switch (patternType)
            {
                case PaymentPatternType.现金支付:
                    await ShowCashPayDialog(pay);
                    break;
                case PaymentPatternType.银行卡支付:
                    await ShowBankPayDialog(pay);
                    break;
                case PaymentPatternType.自定义支付:
                    await ShowCustomPayDialog(pay);
                    break;
                case PaymentPatternType.扫码支付:
                    await ShowScanPayDialog(pay);
                    break;
                case PaymentPatternType.储值支付:
                    await ShowMemberCardPayDialog(pay);
                    break;
                case PaymentPatternType.信用支付:
                    await ShowCreditPayDialog(pay);
                    break;
                case PaymentPatternType.折扣券支付:
                    await ShowDeductionCouponPayDialog(pay);
                    break;
                case PaymentPatternType.礼品卡:
                    await ShowGiftCardPayDialog(pay);
                    break;
                case PaymentPatternType.积分支付:
                    await ShowMemberScorePayDialog(pay);
                    break;
                case PaymentPatternType.会员预存:
                    await ShowDepositPayDialog(pay);
                    break;
                case PaymentPatternType.团购券:
                case PaymentPatternType.MeiTuan:
                case PaymentPatternType.Douyin:
                case PaymentPatternType.DaZhongDianPin:
                case PaymentPatternType.DianZiXiaoPiao:
                case PaymentPatternType.CouponSelf:
                // Besides the listed coupon types, any pattern that IsGroupPay accepts is sent to
                // the third-party coupon dialog; this guard applies only to values that no earlier
                // case matched.
                case var _ when DataCache.IsGroupPay(pay.PaymentPatternType):
                    await ShowThirdCouponPayDialog(pay);
                    break;
                default:
                    // Unknown patterns throw before any payment is attempted.
                    throw new MessageException($"暂不支持{pay.PaymentPatternName}支付!");
            }
        }

        // Automatic checkout happens only for quick pay and only when nothing is left owing, so a
        // partial quick payment leaves the order open. For example, paying 60 of 100 leaves 40 and
        // no checkout.
        if (isSuccess && payParam?.IsQuicklyPay == true && Service.OrderLogic.TotalObligationAmount == 0)
        {
            await CheckOut();
        }
        // The caller's follow-up runs only after a successful payment, and after any checkout.
        if (isSuccess && opeationEventArg.AfterExecute != null)
        {
            await opeationEventArg.AfterExecute("");
        }
    }

    /// <summary>
    /// 现金支付：输入实收金额，抵扣账单的金额不超过剩余应收，多出部分为找零
    /// </summary>
    private async Task ShowCashPayDialog(BiPaymentPatternInfo pay)
    {
        await Container.AlertDialog.ShowDialog<CashPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "现金",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay,
                ["OnSubmit"] = new Func<CashPayEventArgs, Task>(async ev =>
                {
                    // Cash beyond the amount owed is change: the bill is credited with at most the
                    // outstanding amount, while the full tendered amount is recorded as paid. For
                    // example, 86.50 owed and 100 tendered give PayAmount 86.50 and PaidAmount
                    // 100.
                    var obligation = Service.OrderLogic.TotalObligationAmount;
                    await CashPay(new CashPayDialogEventArgs
                    {
                        OperatorId = ev.OperatorId,
                        OperatorName = ev.OperatorName,
                        PayAmount = Math.Min(ev.PayAmount, obligation),
                        PaidAmount = ev.PayAmount
                    });
                    // The dialog closes only after the payment call returns, so a payment that
                    // throws keeps the dialog open.
                    await ev.Sender.Close();
                    await RefreshOrderDishes();
                })
            }
        });
    }

    /// <summary>
    /// 银行卡记账支付
    /// </summary>
    private async Task ShowBankPayDialog(BiPaymentPatternInfo pay)
    {
        await Container.AlertDialog.ShowDialog<BankPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "银行卡",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay,
                ["OnSubmit"] = new Func<BankPayEventArgs, Task>(async ev =>
                {
                    // Bank and custom payments record the current staff from LocalData as
                    // operator, not an operator taken from the dialog.
                    await Service.BankPay(new BankPayParamVModel
                    {
                        Amount = ev.PayAmount,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName
                    }, pay);
                    isSuccess = true;
                    await ev.Sender.Close();
                    await RefreshOrderDishes();
                })
            }
        });
    }

    /// <summary>
    /// 自定义支付方式支付
    /// </summary>
    private async Task ShowCustomPayDialog(BiPaymentPatternInfo pay)
    {
        await Container.AlertDialog.ShowDialog<CustomPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "自定义支付",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay,
                ["OnSubmit"] = new Func<CustomPayEventArgs, Task>(async ev =>
                {
                    await Service.CustomPay(new CustomPayParamVModel
                    {
                        Amount = ev.PayAmount,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName
                    }, pay);
                    isSuccess = true;
                    await ev.Sender.Close();
                    await RefreshOrderDishes();
                })
            }
        });
    }

    /// <summary>
    /// 扫码支付：扫码窗口自行完成收款，成功（Yes）后刷新订单；扫到会员码时登录会员
    /// </summary>
    private async Task ShowScanPayDialog(BiPaymentPatternInfo pay)
    {
        // Unlike the other dialogs, the scan dialog gets no submit callback and takes the payment
        // itself; MemberLogin is passed in for a scanned member code.
        var result = await Container.AlertDialog.ShowDialog<SettleScanPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "扫码支付",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay,
                ["UseMemberCard"] = new Func<CardDetailVModel, Task<ConsumptionLogic>>(MemberLogin)
            }
        });
        // Only Yes counts as paid, and any other result leaves isSuccess false and the order not
        // reloaded.
        if (result == DialogResult.Yes)
        {
            isSuccess = true;
            // 扫码窗口用自己的消费单服务收款，本页的消费单重新加载后才有这笔支付
            await Service.Refresh(false);
            await RefreshOrderDishes();
        }
    }

    /// <summary>
    /// 会员卡余额支付：需先登录会员，提交后按输入金额扣会员卡余额
    /// </summary>
    private async Task ShowMemberCardPayDialog(BiPaymentPatternInfo pay)
    {
        // A member card must already be on the order, otherwise the action throws before the
        // dialog opens.
        if (Service.OrderLogic.CardInfo == null)
        {
            throw new MessageException("请先登录会员!");
        }
        await Container.AlertDialog.ShowDialog<MemberCardPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "会员卡支付",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Service"] = Service,
                ["CurrentPay"] = pay,
                ["OnSubmit"] = new Func<MemberCardPayEventArgs, Task>(async ev =>
                {
                    // Operator and card come from the dialog's event args rather than from
                    // LocalData.
                    await Service.MemberPay(new MemberCardPayParamVModel
                    {
                        Amount = ev.PayAmount,
                        OperatorId = ev.OperatorId,
                        OperatorName = ev.OperatorName,
                        Card = ev.Card
                    }, pay);
                    isSuccess = true;
                    await ev.Sender.Close();
                    await RefreshOrderDishes();
                })
            }
        });
    }

    /// <summary>
    /// 挂账支付：先查找挂账客户，再输入挂账金额，按客户的额度与待还款记一笔挂账
    /// </summary>
    private async Task ShowCreditPayDialog(BiPaymentPatternInfo pay)
    {
        // The customer search runs first, and a null result, or a result without a customer, ends
        // the action without paying.
        var customerResult = await Container.AlertDialog.ShowDialog<CreditPaySearchCustomerDialog, CreditPaySearchCustomerDialogResult>(new DialogCompOption
        {
            Title = "选择挂账客户"
        });
        if (customerResult?.Customer == null)
        {
            return;
        }
        await Container.AlertDialog.ShowDialog<CreditPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "挂账",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay,
                ["Customer"] = customerResult.Customer,
                ["OnSubmit"] = new Func<CreditPayDialogEventArgs, Task>(async ev =>
                {
                    // The customer's id, name, phone, credit limit and pending repayment are
                    // copied from the chosen customer into the request, together with the
                    // authoriser from LocalData.
                    await Service.CreditPay(new CreditPayParamVModel
                    {
                        Amount = ev.PayAmount,
                        OperatorId = ev.OperatorId,
                        OperatorName = ev.OperatorName,
                        AuthId = LocalData.AuthStaffId,
                        AuthName = LocalData.AuthStaffName,
                        CreditLimitAmount = ev.Customer.CreditLimitAmount,
                        CreditorId = ev.Customer.Id,
                        CreditorName = ev.Customer.Name,
                        CreditorPhone = ev.Customer.Phone,
                        PendingRepaymentAmount = ev.Customer.PendingRepaymentAmount,
                        Remark = ev.Remark
                    }, pay);
                    isSuccess = true;
                    await ev.Sender.Close();
                    await RefreshOrderDishes();
                })
            }
        });
    }

    /// <summary>
    /// 押金预付：按押金金额记一笔预付（IsForPreparePay），不弹支付窗口
    /// </summary>
    private async Task PrepareAmountPay(PaymentPatternType patternType, decimal prepareAmount, BiPaymentPatternInfo pay)
    {
        // Only cash, bank and custom patterns can take a deposit. Each records the deposit amount
        // with IsForPreparePay set, and cash records PaidAmount equal to Amount, so there is no
        // change.
        switch (patternType)
        {
            case PaymentPatternType.现金支付:
                await Service.CashPay(new CashPayParamVModel
                {
                    Amount = prepareAmount,
                    PaidAmount = prepareAmount,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    IsForPreparePay = true
                }, pay);
                break;
            case PaymentPatternType.银行卡支付:
                await Service.BankPay(new BankPayParamVModel
                {
                    Amount = prepareAmount,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    IsForPreparePay = true
                }, pay);
                break;
            case PaymentPatternType.自定义支付:
                await Service.CustomPay(new CustomPayParamVModel
                {
                    Amount = prepareAmount,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    IsForPreparePay = true
                }, pay);
                break;
            default:
                // Any other pattern throws, and isSuccess stays false.
                throw new MessageException($"押金不支持{pay.PaymentPatternName}支付!");
        }
        await RefreshOrderDishes();
        // isSuccess is set only after the pay call and the reload return, so if either one throws,
        // the flag stays false.
        isSuccess = true;
    }

    #endregion

    #region 撤销支付

    /// <summary>
    /// 撤销一笔已成功的支付：按支付方式类型调用对应的撤销，提示后刷新订单；堂食订单同时通知刷新桌台
    /// </summary>
    private async Task OnRevokePayEvent(OrderOpeationEventArg opeationEventArg)
    {
        // Arg must be a recorded payment with its Pay entity, otherwise the action throws.
        var pay = opeationEventArg.Arg as ConsumptionPayVModel;
        if (pay?.Pay == null)
        {
            throw new MessageException("请选择要撤销的支付!");
        }
        // One parameter object serves every revoke call: PayId names the payment to reverse, and
        // the operator and authoriser come from LocalData.
        var param = new RevokePayParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PayId = pay.Pay.Id
        };
        // The pattern of the recorded payment, not the pattern currently selected, chooses the
        // revoke method.
        switch ((PaymentPatternType)pay.Pay.PaymentPatternType)
        {
            case PaymentPatternType.现金支付:
                await Service.RevokeCashPay(param);
                break;
            case PaymentPatternType.银行卡支付:
                await Service.RevokeBankPay(param);
                break;
            case PaymentPatternType.自定义支付:
                await Service.RevokeCustomPay(param);
                break;
            case PaymentPatternType.信用支付:
                await Service.RevokeCreditPay(param);
                break;
            case PaymentPatternType.储值支付:
                await Service.RevokeMemberCardPay(param);
                break;
            case PaymentPatternType.积分支付:
                await Service.RevokeMemberScorePay(param);
                break;
            case PaymentPatternType.礼品卡:
                await Service.RevokeGiftCardPay(param);
                break;
            case PaymentPatternType.扫码支付:
                await Service.RevokeScanPay(param);
                break;
            case PaymentPatternType.会员预存:
                // 储值撤销需要网络
                if (!LocalData.IsNetOk)
                {
                    // The deposit revoke is refused before the service is called when LocalData
                    // reports no network.
                    throw new MessageException("当前网络异常，请检查！");
                }
                await Service.RevokeDepositPay(param);
                break;
            case PaymentPatternType.折扣券支付:
                await Service.RevokeDedecutionCouponPay(param);
                break;
            case PaymentPatternType.团购券:
            case PaymentPatternType.代金券_团购券:
            case PaymentPatternType.优惠券_团购券:
            case PaymentPatternType.卡券核销_团购券:
            case PaymentPatternType.MeiTuan:
            case PaymentPatternType.Douyin:
            case PaymentPatternType.DaZhongDianPin:
            case PaymentPatternType.DianZiXiaoPiao:
            case PaymentPatternType.CouponSelf:
            // Any pattern that IsGroupPay accepts and that is not listed above also goes to the
            // coupon reversal.
            case var _ when DataCache.IsGroupPay(pay.Pay.PaymentPatternType):
                // 团购券：选择要撤销的券，向平台撤销核销；取消选择时不撤销
                var revokeCodes = await SelectRevokeGroupCoupons(pay);
                if (revokeCodes == null)
                {
                    // Returns before the success message and the reload, so a cancelled coupon
                    // selection changes nothing.
                    return;
                }
                await Service.RevokeGroupCouponPay(param, revokeCodes);
                break;
            default:
                throw new MessageException($"暂不支持撤销{pay.Pay.PaymentSubName}支付!");
        }
        // This is reached only when the matched revoke call returned without throwing, and the
        // message shows before the reload.
        await Container.AlertDialog.ShowInfoMessage("撤销支付成功！");
        // isSuccess is set for code that reads the shared flag after a revoke, in the same way a
        // payment sets it.
        isSuccess = true;
        await RefreshOrderDishes();
        // Only dine-in orders send the table refresh message; other order types skip it.
        if (Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂食)
            LocalData.LocalMessage.SendTableRefreshMsg();
    }

    #endregion
}
