/*
 * Handles the order page's payment events for vouchers, gift cards, points, deposits and group-buy
 * coupons, and also group-coupon revocation. Each Show method checks the operator's permission and
 * opens a dialog bound to the current order logic. The payment is then recorded in one of two
 * ways: from the dialog result after the dialog closes, or through callbacks the dialog invokes
 * while it is open. The order area is refreshed after a payment, and isSuccess is set for callers
 * that check it.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页操作事件（ExecuteOpeation）：抵用券、礼品卡、积分、订金、团购券支付，团购券撤销
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 支付

    /// <summary>
    /// 抵用券支付：选择抵用券与使用张数（在订单副本上试算），确定后按券与张数记一笔抵用券支付
    /// </summary>
    private async Task ShowDeductionCouponPayDialog(BiPaymentPatternInfo pay)
    {
        // A failed permission check ends the flow without any message from this method.
        if (!await Container.RightVerifyPower(Role.PosOperateType.Posorderdiscount_DeductionCoupon))
        {
            return;
        }
        var result = await Container.AlertDialog.ShowDialog<DeductionCouponPayDialog, DeductionCouponPayDialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "抵用券",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay
            }
        });
        // 关闭窗口（没有选券）时不支付
        if (result?.PayCouponResult != null)
        {
            // DeductionCouponPay receives the whole dialog result, including the coupon and the
            // count.
            await DeductionCouponPay(result);
        }
    }

    /// <summary>
    /// 礼品卡支付：查找礼品卡（卡号、扫码、读卡），选择其中一张消费（或切换礼品卡重新查找），输入金额后扣礼品卡余额
    /// </summary>
    private async Task ShowGiftCardPayDialog(BiPaymentPatternInfo pay)
    {
        if (!await Container.RightVerifyPower(Role.PosOperateType.Posorderdiscount_GiftCard))
        {
            return;
        }
        // Loops only for Action 2, which switches cards; every other path returns after one pass.
        while (true)
        {
            // Each pass starts with a fresh search, and the cards it finds are passed to the
            // selection dialog.
            var giftCards = await Container.AlertDialog.ShowDialog<SearchGiftCardDialog, List<GiftCardVModel>>(new DialogCompOption
            {
                Title = pay.PaymentPatternName ?? "礼品卡",
                Size = Size.Large
            });
            // 取消查找或没有选到礼品卡时不支付
            if (giftCards.IsNullOrEmpty())
            {
                // An empty or cancelled search ends the whole flow, not just the current pass.
                return;
            }

            var selectResult = await Container.AlertDialog.ShowDialog<SelectGiftCardDialog, SelectGiftCardDialogResult>(new DialogCompOption
            {
                Title = pay.PaymentPatternName ?? "礼品卡",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["GiftCards"] = giftCards,
                    // 按卡号查到的礼品卡，不属于某个会员的卡列表
                    ["MemberCard"] = null
                }
            });
            // Closing the selection dialog ends the flow without paying.
            if (selectResult == null)
            {
                return;
            }
            // Action 2：切换礼品卡，重新查找
            if (selectResult.Action == 2)
            {
                continue;
            }
            // Action 1：用选中的礼品卡消费
            if (selectResult.Action == 1 && selectResult.GiftCard != null)
            {
                // The payment happens inside OnSubmit while the dialog is open; the dialog's own
                // result is ignored.
                await Container.AlertDialog.ShowDialog<GiftCardPayDialog, GiftCardPayDialogResult>(new DialogCompOption
                {
                    Title = pay.PaymentPatternName ?? "礼品卡",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["GiftCard"] = selectResult.GiftCard,
                        ["OrderLogic"] = Service.OrderLogic,
                        ["OnSubmit"] = new Func<GiftCardPayEventArgs, Task>(async ev =>
                        {
                            // The order area is refreshed after each submitted payment.
                            await GiftCardPay(ev);
                            await RefreshOrderDishes();
                        })
                    }
                });
            }
            // Action 1 without a card, or any other action, also ends here without paying.
            return;
        }
    }

    /// <summary>
    /// 积分抵扣：需先登录会员，按会员等级的积分抵现规则输入积分，提交后扣积分记一笔积分支付，并刷新会员信息
    /// </summary>
    private async Task ShowMemberScorePayDialog(BiPaymentPatternInfo pay)
    {
        // The member check runs before the permission check, so a missing member raises
        // MessageException even for operators who lack the right.
        if (Service.OrderLogic.CardInfo == null)
        {
            throw new MessageException("请先登录会员!");
        }
        if (!await Container.RightVerifyPower(Role.PosOperateType.Posorderbasepay_MemberScore))
        {
            return;
        }
        // Points are deducted inside OnSubmit; the dialog result is not used.
        await Container.AlertDialog.ShowDialog<MemberScorePayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "积分",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Service"] = Service,
                ["CurrentPay"] = pay,
                ["OnSubmit"] = new Func<MemberScorePayEventArgs, Task>(async ev =>
                {
                    // The payment runs first, then the order refresh, then the member reload, each
                    // awaited in turn.
                    await MemberScorePay(ev);
                    await RefreshOrderDishes();
                    // 积分余额变化，重新读取会员信息
                    await RefreshMemberCardDetailInfo();
                })
            }
        });
    }

    /// <summary>
    /// 订金支付：使用本单已有的订金，或查找其他订金单绑定到本单后使用；关闭窗口后刷新订单
    /// </summary>
    private async Task ShowDepositPayDialog(BiPaymentPatternInfo pay)
    {
        // Checked before the dialog opens, so operators without the right never see existing
        // deposits.
        if (!await Container.RightVerifyPower(Role.PosOperateType.Posorderdiscount_Deposit))
        {
            return;
        }
        // Both callbacks pay while the dialog is open and return the updated order logic to it.
        await Container.AlertDialog.ShowDialog<DepositPayDialog, DialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "订金",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["OnUseCurrentOrderDeposit"] = new Func<ConsumptionDepositData, Task<ConsumptionLogic>>(async deposit =>
                {
                    var logic = await PayWithConsumptionDeposit(deposit);
                    // Set only after the payment call returns, so a failed payment does not mark
                    // success.
                    isSuccess = true;
                    return logic;
                }),
                ["OnUseOtherDeposit"] = new Func<DepositOrderListViewModel, Task<ConsumptionLogic>>(async deposit =>
                {
                    var logic = await BindDepositAndPay(deposit);
                    isSuccess = true;
                    return logic;
                })
            }
        });
        // The refresh after closing depends on isSuccess having been set by one of the callbacks.
        if (isSuccess)
        {
            await RefreshOrderDishes();
        }
    }

    /// <summary>
    /// 团购券支付：输入或扫描券码（按券码识别团购平台），验券后选择使用张数，向平台核销并记一笔团购券支付
    /// </summary>
    private async Task ShowThirdCouponPayDialog(BiPaymentPatternInfo pay)
    {
        if (!await Container.RightVerifyPower(Role.PosOperateType.Posorderdiscount_Coupon))
        {
            return;
        }
        // The dialog returns the verify and redeem results; the payment is recorded only after the
        // dialog closes.
        var result = await Container.AlertDialog.ShowDialog<ThirdCouponPayDialog, ThirdCouponPayDialogResult>(new DialogCompOption
        {
            Title = pay.PaymentPatternName ?? "团购券",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Settle"] = Service.OrderLogic,
                ["CurrentPay"] = pay
            }
        });
        // 关闭窗口（没有核销券）时不支付
        if (result?.PayCouponResult != null && result.PrepareResponseModel != null)
        {
            // Both the verify result and the redeem result are required, because
            // PayThirdGroupCoupon reads fields from each.
            await GroupPayThirdCoupon(result);
        }
    }

    /// <summary>
    /// 选择第三方团购券支付核心处理
    /// </summary>
    internal async Task GroupPayThirdCoupon(ThirdCouponPayDialogResult result)
    {
        // The payment pattern carried in the result is passed on, not the payment field of this
        // instance.
        await PayThirdGroupCoupon(result.PrepareResponseModel, result.PayCouponResult, result.CouponCode, result.PlatformType, result.Pay);
        // The refresh runs before the flag is set, so the order screen already shows the
        // coupon payment when a caller checks isSuccess.
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 记一笔团购券支付：验券（prepare）与核销结果、券码、平台
    /// </summary>
    private Task PayThirdGroupCoupon(ThirdCouponPrepareResponseModel prepare, ThirdGroupCouponPayExtraVModel payResult, string couponCode, ThirdPlatformType platformType, BiPaymentPatternInfo payment)
    {
        // Amount is sent as zero. The covered value travels in CouponInfo and UsedCouponNum,
        // together with the verify request from the prepare step.
        return Service.ThirdGroupCouponPay(new ThirdGroupCouponPayParamVModel
        {
            Amount = decimal.Zero,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            CouponInfo = payResult,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            UsedCouponNum = payResult.UsedCouponNum,
            CouponCodes = prepare.CouponCodes,
            AvailableNum = prepare.AvailableNum,
            CouponCode = couponCode,
            PlatformType = platformType,
            ThirdCouponItemId = prepare.ThirdCouponTemplateVModel.ThirdCouponItemId,
            VerifyRequestId = prepare.VerifyRequestId
        }, payment);
    }

    #endregion

    #region 撤销支付

    /// <summary>
    /// 团购券撤销：选择这笔支付中要撤销的券（未撤销的已核销券），取消时返回 null
    /// </summary>
    private async Task<List<GroupCouponVerfityDetailVModel>?> SelectRevokeGroupCoupons(ConsumptionPayVModel pay)
    {
        var result = await Container.AlertDialog.ShowDialog<ThirdGroupPayRevokeDialog, ThirdGroupPayRevokeDialogResult>(new DialogCompOption
        {
            Title = "撤销团购券",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Pay"] = pay
            }
        });
        // An empty selection is treated like cancelling: both return null, so callers need only a
        // null check.
        return result?.RevokeCodes.IsNullOrEmpty() == false ? result.RevokeCodes : null;
    }

    #endregion
}
