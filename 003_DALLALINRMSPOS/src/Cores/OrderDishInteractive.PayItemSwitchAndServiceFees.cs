/*
 * Handles the payment and order-adjustment steps of the checkout screen: cash payment, gift card
 * payment through a chain of dialogs, moving one dish to another order, and adding, removing or
 * pausing order service fees. Each completed operation follows the same order: call the matching
 * amwf.Service method, await amwf.RefreshOrderDishes, then set the shared isSuccess flag. The
 * service-fee methods also repaint the dish container afterwards. Because every step is awaited,
 * an exception from the service or the refresh leaves isSuccess untouched. Gift card payment moves
 * from a search dialog to a selection dialog to a pay dialog, and choosing re-select restarts the
 * flow from the search dialog.
 */
using DALLALIN.RMS.BusinessLogicCommon.Dtos;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Filters;
using DALLALIN.RMS.BusinessLogicCommon.GoodsLogic;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.Printer;
using DALLALIN.RMS.BusinessLogicCommon.Stores;
using DALLALIN.RMS.BusinessLogicCommon.VModels;
using DALLALIN.RMS.BusinessLogicCommon.WxPayExt.TradingDtos;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Controllers;
using DALLALIN.RMS.POS.Infrastructures;
using DALLALIN.RMS.POS.Pages.OperationalStatistics;
using DALLALIN.RMS.POS.Pages.POSPages.OrderToReplenish;
using DALLALIN.RMS.POS.Pages.POSPages.Remind;
using DALLALIN.RMS.POS.Pages.Shared.Components;
using DALLALIN.RMS.POS.Pages.SharePages.ConsumptionOption;
using DALLALIN.RMS.POS.Pages.SharePages.GiftCards;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Pages.SharePages.ReturnDishes;
using DALLALIN.RMS.POS.Pages.SharePages.Tables;
using DALLALIN.RMS.POS.Printers;
using DALLALIN.RMS.POS.Printers.PrintTemplate;
using static DALLALIN.RMS.BusinessLogicCommon.Consts.ConsumptionOptionConsts;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 结算点单页交互类
    /// </summary>
    public sealed partial class OrderDishInteractive(AppMainWindowForms amwf) : BaseOrderDishInteractive(amwf), IAsyncDisposable
    {
        #region Pay 现金支付，礼品卡支付

        /// <summary>
        /// 现金支付缴费
        /// </summary>
        /// <param name="payment">支付方式（现金）</param>
        /// <returns></returns>
        public async Task CashPay(Payment payment)
        {
            // Cash always settles the whole outstanding amount (TotalObligationAmount) in one go,
            // so this path has no partial cash payment; IsForPreparePay false marks it as a real
            // payment.
            BusinessParams.CashPayParamVModel payPara = new()
            {
                Amount = amwf.Service.OrderLogic.TotalObligationAmount,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                IsForPreparePay = false
            };
            // 现金支付
            await amwf.Service.CashPay(payPara, payment);

            // The order is reloaded before the flags are set, so anything that reacts to
            // forceAutoCheckout or isSuccess sees the post-payment amounts.
            await amwf.RefreshOrderDishes();
            // This flag is set only on the cash path, and only after both the payment and the
            // refresh have finished without throwing.
            forceAutoCheckout = true;

            isSuccess = true;
        }

        /// <summary>
        /// 礼品卡支付缴费
        /// </summary>
        /// <param name="payment">支付方式（礼品卡）</param>
        /// <returns></returns>
        public async Task GiftCardPay(Payment payment)
        {
            // This dialog gets no component parameters and only has to return the gift cards the
            // user found.
            DialogCompOption option = new()
            {
                Title = payment.PaymentPatternName ?? "",
                Size = BootstrapBlazor.Components.Size.Large
            };

            var giftCards = await amwf.Container.AlertDialog.ShowDialog<SearchGiftCardDialog, List<GiftCardVModel>>(option);
            // The flow stops quietly when nothing was selected or the dialog returned null, so no
            // further dialog opens.
            if (giftCards.IsNullOrEmpty())
                return;

            // No member card is passed here, so memberCard keeps its null default in the selection
            // dialog.
            await GiftCardPayWithLogic(payment, giftCards);
        }

        /// <summary>
        /// 礼品卡支付缴费（带逻辑处理）
        /// </summary>
        /// <param name="payment">支付方式（礼品卡）</param>
        /// <param name="giftCards">礼品卡列表</param>
        /// <param name="memberCard">会员卡</param>
        /// <returns></returns>
        private async Task GiftCardPayWithLogic(Payment payment, List<GiftCardVModel> giftCards, CardDetailVModel? memberCard = null)
        {
            // The found cards and the optional member card go to the selection dialog under the
            // keys "GiftCards" and "MemberCard".
            DialogCompOption option = new()
            {
                Title = payment.PaymentPatternName ?? "",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { "GiftCards", giftCards },
                    { "MemberCard", memberCard }
                }
            };

            // The returned result carries both the user's action and the chosen card.
            var resultType = await amwf.Container.AlertDialog
                .ShowDialog<SelectGiftCardDialog, SelectGiftCardDialogResult>(option);

            // A null result ends the flow without paying or reselecting.
            if (resultType == null) return;

            // Pay_Out continues to the pay dialog; Re_Select restarts from the search dialog; any
            // other action does nothing.
            if (resultType.Action == SelectGiftCardDialogAction.Pay_Out)
            {

                // The pay dialog gets the chosen card, the live OrderLogic, and
                // GiftCardPayWithLogicOnSubmit as its submit callback.
                var paraments = new DialogCompOption
                {
                    Title = payment.PaymentPatternName ?? "",
                    Size = BootstrapBlazor.Components.Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                        {
                            { "GiftCard", resultType.GiftCard },
                            { "OrderLogic", amwf.Service.OrderLogic },
                            { "OnSubmit",new Func<GiftCardPayEventArgs,Task>(GiftCardPayWithLogicOnSubmit) }
                        }
                };

                // The dialog's return value is ignored, and success is judged only by isSuccess
                // afterwards.
                await amwf.Container.AlertDialog.ShowDialog<GiftCardPayDialog, GiftCardPayDialogResult>(paraments);

                // This method never sets isSuccess itself, so its value here comes from whatever
                // ran while the pay dialog was open.
                if (isSuccess)
                {
                    await amwf.RefreshOrderDishes();
                    // The list scrolls to the first item in payParam.OrderItems; FirstOrDefault
                    // yields null when that list is empty.
                    await amwf.DishInteractive.ViewList_ScrollToItemAsync(payParam.OrderItems.FirstOrDefault());
                }
            }
            else if (resultType.Action == SelectGiftCardDialogAction.Re_Select)
            {
                // 重新选择礼品卡
                await GiftCardPay(payment);
            }
        }
        #endregion

        #region OrderItem 转单

        /// <summary>
        /// 将菜品转到指定订单(POS端)
        /// </summary>
        /// <param name="item">菜品</param>
        /// <param name="orderId">目标订单Id</param>
        /// <param name="selectedTable">目标桌台</param>
        /// <returns></returns>
        public async Task ItemSwitchOrder(ShowOrderItemVModel item, long orderId, TableOrderVModel selectedTable)
        {
            // Only the Id of the item's FirstOriginItem is sent, so exactly one order item id
            // moves to AimOrderId/AimTableId; the authorizing staff and the operating staff are
            // recorded separately.
            BusinessParams.ItemSwitchOrderParam switchPara = new()
            {
                AimOrderId = orderId,
                AuthId = LocalData.AuthStaffId,
                AuthName = LocalData.AuthStaffName,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                OrderItemIds = [item.FirstOriginItem.Id],
                AimTableId = selectedTable.TableId
            };

            // The refresh and isSuccess below run only after the transfer call returns.
            await amwf.Service.ItemSwitchOrder(switchPara);

            // The dish list is reloaded after the transfer.
            await amwf.RefreshOrderDishes();

            isSuccess = true;
        }
        #endregion

        #region OrderService
        /// <summary>
        /// 统计订单服务费(POS端)
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        public async Task AddServiceFeeOfToOrder(ServiceFeePlanVModel plan)
        {
            // The fee always goes on the order currently loaded in OrderLogic; no order id is
            // passed in.
            var orderId = amwf.Service.OrderLogic.OrderId;

            // The service creates the fee from the chosen plan.
            await amwf.Service.CreateOrderServiceFee(orderId, plan);

            await amwf.RefreshOrderDishes();

            // The flag is set only once the fee exists and the list has been reloaded.
            isSuccess = true;

            // The container is repainted after the reload so the new fee appears on screen.
            amwf.DishInteractive.ContainerStateHasChanged();
        }

        /// <summary>
        /// 删除订单服务费(POS端)
        /// </summary>
        /// <param name="feeId">订单的附加单项费用Id</param>
        /// <returns></returns>
        public async Task RemoveServiceFeeOfToOrder(long feeId)
        {
            // The id identifies a single extra-fee entry on the order, not the order itself.
            await amwf.Service.RemoveOrderServiceFee(feeId);
            await amwf.RefreshOrderDishes();

            isSuccess = true;

            amwf.DishInteractive.ContainerStateHasChanged();
        }

        /// <summary>
        /// 改变服务费状态(POS端)
        /// </summary>
        /// <param name="feeId">订单的附加单项费用Id</param>
        /// <param name="status">状态</param>
        /// <returns></returns>
        public async Task ChangeTimeServiceFeeStatusOfToOrder(long feeId, ServiceFeeTimeStatus status)
        {
            //挂起/启用时间费状态
            await amwf.Service.ChangeTimeServiceFeeStatus([feeId], status);

            // The reload after the status change lets the time-based fee show its new paused or
            // resumed state.
            await amwf.RefreshOrderDishes();

            isSuccess = true;

            // The container is repainted after the reload so the new fee state is shown.
            amwf.DishInteractive.ContainerStateHasChanged();
        }

        /// <summary>
        /// 时间费挂起/启用的时间(POS端)
        /// </summary>
        /// <param name="feeId">订单的附加单项费用Id</param>
        /// <param name="stopDuration">挂起/启用的时间</param>
        /// <returns></returns>
        public async Task UpdateTimeServiceFeeStopStatusOfToOrder(long feeId, int stopDuration)
        {
            await Task.CompletedTask;
        }
        #endregion
    }
}
