/*
 * Handles the payment and order-edit events of the order-dish screen. Each pay handler records a
 * payment, either directly through Service or through a modal dialog, then reloads the order with
 * RefreshOrderDishes and sets the shared isSuccess flag. The regular pay handlers run inside
 * Container's loading wrapper and call TriggerCashboxOpenTimes, while the two prepay handlers do
 * neither. Cash, bank and custom payments read the shared PayParam field, and member payments
 * first require isMemberVerified.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.DataVModels;
using DALLALIN.RMS.POS.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Shared;
using DALLALIN.RMS.POS.Shared.Cores;
using Web.Common;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        #region 交互层
        /// <summary>
        /// Builds a prepay request from PrepareAmount and the current staff, with IsForPreparePay
        /// set. If BankPay throws, the exception propagates, so the refresh and isSuccess are
        /// skipped.
        /// </summary>
        async Task BankPrepayEvent(PrepareAmountParam payParam, ConsumptionPaymentData payment)
        {
            await Service.BankPay(new BankPayParamVModel
            {
                Amount = payParam.PrepareAmount,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                IsForPreparePay = true
            }, payment);
            // Reloads the order only after the payment call completes, so the dishes shown include
            // the recorded prepayment.
            await RefreshOrderDishes();

            isSuccess = true;
        }

        /// <summary>
        /// Same flow as BankPrepayEvent, but sends the prepare amount through CustomPay.
        /// </summary>
        async Task CustomPrepayEvent(PrepareAmountParam payParam, ConsumptionPaymentData payment)
        {
            await Service.CustomPay(new CustomPayParamVModel
            {
                Amount = payParam.PrepareAmount,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                IsForPreparePay = true
            }, payment);
            await RefreshOrderDishes();

            isSuccess = true;
        }
        #endregion

        #region 交互层
        /// <summary>
        /// Shows the message and returns early when the member is not verified, so no dialog opens
        /// and isSuccess keeps its previous value.
        /// </summary>
        async Task MemberCardPayEvent(MemberCardPayEventArgs ev)
        {
            await Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                if (!isMemberVerified)
                {
                    await Container.AlertDialog.ShowInfoMessage("会员手机号未验证");
                    return;
                }

                // The first delegate receives the dialog's pay result and refreshes the order, and
                // the second delegate is a no-op. The two trailing numbers are fixed for this
                // dialog.
                await ShowCommonModal<MemberCardPay, object>("会员卡支付", async (DallalinPayResponseVModel? payResult) =>
                {
                    await RefreshOrderDishes();

                    isSuccess = true;
                    // Cashbox triggering happens after isSuccess is set and only on the dialog's
                    // success path.
                    TriggerCashboxOpenTimes();
                }, () => Task.CompletedTask, 830, 1076);
            }, "支付中...", null, null, 200);
        }

        async Task MemberScorePayEvent(MemberScorePayEventArgs ev)
        {
            await Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                if (!isMemberVerified)
                {
                    await Container.AlertDialog.ShowInfoMessage("会员手机号未验证");
                    return;
                }

                await ShowCommonModal<MemberScorePay, object>("会员积分支付", async (DallalinPayResponseVModel? payResult) =>
                {
                    await RefreshOrderDishes();

                    isSuccess = true;
                    TriggerCashboxOpenTimes();
                }, () => Task.CompletedTask, Container.IsPortrait ? 830 : 880, 850);
            }, "支付中...", null, null, 200);
        }

        async Task GiftCardPayEvent(GiftCardPayEventArgs ev)
        {
            // Unlike the member handlers, gift card payment opens its dialog without checking
            // isMemberVerified.
            await Container.InvokeInLoadingWithLoadingTimer(() => ShowCommonModal<GiftCardPay, object>("礼品卡支付", async (DallalinPayResponseVModel? payResult) =>
            {
                await RefreshOrderDishes();

                isSuccess = true;
                TriggerCashboxOpenTimes();
            }, () => Task.CompletedTask), "支付中...", null, null, 200);
        }

        /// <summary>
        /// Same pattern as GiftCardPayEvent, using the CreditPay dialog.
        /// </summary>
        async Task CreditPayEvent(CreditPayDialogEventArgs ev)
        {
            await Container.InvokeInLoadingWithLoadingTimer(() => ShowCommonModal<CreditPay, object>("信用卡支付", async (DallalinPayResponseVModel? payResult) =>
            {
                await RefreshOrderDishes();

                isSuccess = true;
                TriggerCashboxOpenTimes();
            }, () => Task.CompletedTask), "支付中...", null, null, 200);
        }

        #endregion

        #region 交互层
        async Task CashPayEvent(CashPayEventArgs ev)
        {
            await Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Uses the shared PayParam field rather than a value from ev, so PayParam must
                // already be set before this event fires.
                await Service.CashPay(PayParam);
                await RefreshOrderDishes();

                TriggerCashboxOpenTimes();

                isSuccess = true;
            }, "支付中...", null, null, 200);
        }
        #endregion

        #region 交互层
        async Task BankPayEvent(BankPayEventArgs ev)
        {
            await Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Same ordering as CashPayEvent: pay, refresh, cashbox, then isSuccess.
                await Service.BankPay(PayParam);
                await RefreshOrderDishes();

                TriggerCashboxOpenTimes();

                isSuccess = true;
            }, "支付中...", null, null, 200);
        }
        #endregion

        #region 交互层
        async Task CustomPayEvent(CustomPayEventArgs ev)
        {
            await Container.InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Same ordering as CashPayEvent, but the payment goes through CustomPay with
                // PayParam.
                await Service.CustomPay(PayParam);
                await RefreshOrderDishes();

                TriggerCashboxOpenTimes();

                isSuccess = true;
            }, "支付中...", null, null, 200);
        }
        #endregion


        #region 逻辑层
        public async Task ShowEditOrder(ShowOrderItemVModel dish, List<OrderItemData> listOrderDishes)
        {
            // The property pattern continues only when EditOrder returns a non-null result whose
            // IsSuccess is true. A null result or a failed edit does nothing.
            if (await EditOrder(dish, false) is { IsSuccess: true })
            {
                await Container.InvokeLoading(async () =>
                {
                    // Saves the edited list against dish.Id and shows the info message before
                    // reloading the order.
                    await Service.ChangeShopCartMultilInfo(dish.Id, listOrderDishes);
                    await Container.AlertDialog.ShowInfoMessage("修改成功");
                    await RefreshOrderDishes();
                });
            }
        }


        public async Task CancelAmountAdjust(ShowOrderItemVModel dish)
        {
            // Only a Yes result proceeds, and any other dialog result leaves the discount in
            // place. The width-like argument is 400 in portrait mode and 460 otherwise.
            if (await Container.ShowConfirmDialog(null, Container.IsPortrait ? 400 : 460, message: "取消手动折扣?") == DialogResult.Yes)
            {
                await Container.InvokeLoading(async () =>
                {
                    await Service.CancelManualItemDiscount(dish.Id);
                    await RefreshOrderDishes();
                    // isSuccess is set only after both the cancellation and the refresh finish
                    // without throwing.
                    isSuccess = true;
                });
            }
        }
        #endregion
    }
}
