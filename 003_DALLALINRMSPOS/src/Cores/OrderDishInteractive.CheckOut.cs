/*
 * Runs the checkout-panel actions of the order screen by calling Service for each order change,
 * then updating the screen. Most methods await the Service call, then reload the dish list with
 * RefreshOrderDishes, and some also re-render the container or set the isSuccess flag. CheckOut
 * runs in a fixed order: refunds, checkout, message, cash drawer, invoice dialog, then clearing
 * Service and running AfterSettled. Every step that needs Service must come before Service is set
 * to null.
 */
using System.Runtime.InteropServices;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Order;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 补打菜品单
    /// </summary>
    /// <returns></returns>
    public async Task Reprint()
    {
        // The dish list is reloaded only after the reprint call and the message both finish, so it
        // shows the service's state after the reprint.
        await Service.RepairPrintTableBill();
        await Container.AlertDialog.ShowInfoMessage("补打成功");
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 结账：先按结算面板选中的支付退回超收金额；按“打印结账单”开关打印结账单，“结账后开发票”打开时结账后开发票
    /// </summary>
    /// <returns></returns>
    public async Task CheckOut(ConsumptionSettleArgVModel? settleArg = null)
    {
        // Each entry pairs a pay id with the amount to give back on that payment. A null settleArg
        // or dictionary becomes an empty one, so no refunds run. Refunds are awaited one at a
        // time, and an exception from any of them ends CheckOut before the checkout call.
        foreach (var (payId, refundAmount) in settleArg?.OverflowRefundAmounts ?? new Dictionary<long, decimal>())
        {
            await Service.RefundPayAmount(new RefundPayAmountParam
            {
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                PayId = payId,
                RefundAmount = refundAmount
            });
        }
        // PrintSettleBill takes the value of the PrintSetteBill switch.
        await Service.SnackCheckOut(new CheckoutParamVModel()
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            PrintSettleBill = PrintSetteBill,
        });
        await Container.AlertDialog.ShowInfoMessage("结账成功！");
        // The Select is lazy, so the pays are read only inside CanOpenCashBox. That still happens
        // while Service is set.
        var items = Service.OrderLogic.Pays.Select(p => p.PayData);
        if (ConsumptionLogic.CanOpenCashBox(items))
        {
            await LocalBusiness.Print.OpenCashBox();
        }
        // The invoice dialog must open before Service is cleared, because OpenInvoiceAfterSettle
        // reads Service.OrderLogic.
        if (InvoiceAfterSettle)
        {
            await OpenInvoiceAfterSettle();
        }
        //固定操作
        // Once Service is cleared, this instance can no longer make order calls, so checkout must
        // be the last action taken through it.
        Service = null;
        // Both flags are set before AfterSettled runs, so they hold their new values when it runs.
        IsExecuteFuncBusinessing = false;
        isSuccess = true;
        await AfterSettled();
    }

    /// <summary>
    /// 结账后开发票：按已结账的消费单打开开票对话框
    /// </summary>
    private async Task OpenInvoiceAfterSettle()
    {
        // Reads the order logic of the order just checked out. This depends on Service not having
        // been cleared yet.
        var logic = Service.OrderLogic;
        var consumption = logic.Consumption;
        // The dialog gets the request model plus a callback. The callback receives that request
        // and the result and forwards them to OrderService.OpenInvoice.
        await Container.AlertDialog.ShowDialog<OpenInvoiceDialog, ApplyInvoiceResultVModel>(new DialogCompOption()
        {
            Title = "开发票",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["InvoiceParam"] = new ApplyInvoiceRequestVModel()
                {
                    OrderType = InvoiceOrderType.PosOrder,
                    OrderId = consumption.Id,
                    OrderAmount = consumption.TotalActualAmount,
                    InvoiceAmount = logic.GetInvoiceAmount(PaymentPatternType.Cash),
                    WithOutCradInvoiceAmount = logic.GetInvoiceAmount(PaymentPatternType.YiCarte, true),
                    OrderSerial = consumption.SerialNumber,
                    CardId = consumption.CardId
                },
                ["OpenInvoiceCallBack"] = new Func<ApplyInvoiceRequestVModel, ApplyInvoiceResultVModel, Task>(OrderService.OpenInvoice),
            },
        });
    }

    /// <summary>
    /// 预览结算单
    /// </summary>
    /// <returns></returns>
    public async Task PreviewSettlementSheet()
    {
        // isSuccess is set only after the print call and the message both complete, so an
        // exception from either leaves it unchanged.
        await Service.PrintPreviewBill(new PrintPreviewBillParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName
        });
        await Container.AlertDialog.ShowInfoMessage("打印指令已发送");
        isSuccess = true;
    }

    /// <summary>
    /// 代金券退款
    /// </summary>
    /// <returns></returns>
    public async Task RefundCoupons()
    {
        // A coupon refund can change both the order and the member card, so both are reloaded.
        // Member info is refreshed with a null argument.
        await Service.RefundCoupons();
        await RefreshOrderDishes();
        await RefreshMemberCardDetailInfo(null);
        isSuccess = true;
    }

    /// <summary>
    /// 取消自动抹零优惠
    /// </summary>
    /// <returns></returns>
    public async Task CancelAutoRoundOffPromo()
    {
        await Service.ClearAutoRoundOffPromo();
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 取消优惠。
    /// </summary>
    public async Task CancelPromo(ConsumptionPromoData data)
    {
        // The promo is removed by its ActivityId. The container is re-rendered after the dish list
        // reloads.
        await Service.ClearPromoByActivityId(data.ActivityId);
        await RefreshOrderDishes();
        DishInteractive.ContainerStateHasChanged();
        isSuccess = true;
    }

    /// <summary>
    /// 手动输入折扣数值。
    /// </summary>
    public async Task ManualInput(ManualOrderDiscountEventArgs ev)
    {
        await Container.Invoke(async () =>
        {
            // The task from SetOrderManualDiscount goes to a discard and is not awaited, so Invoke
            // can finish before the discount is set.
            _ = Service.SetOrderManualDiscount(ev.Data);
        }, null, null);
    }

    /// <summary>
    /// 结账执行。
    /// </summary>
    public async Task ExecuteOrder(CustomPayEventArgs ev)
    {
        // The amount and operator come from the event. The payment field is passed along, and
        // IsForPreparePay is false. The sender's dialog closes only after CustomPay returns
        // without an exception.
        await Service.CustomPay(new CustomPayParamVModel()
        {
            Amount = ev.PayAmount,
            OperatorId = ev.OperatorId,
            OperatorName = ev.OperatorName,
            IsForPreparePay = false,
        }, payment);
        isSuccess = true;
        await ev.Sender.Close();
    }

    /// <summary>
    /// 创建服务费。
    /// </summary>
    public async Task CreatePrepareAmountServiceFee(BusinessLogicCommon.OrderAmountLogic.OrderFeeData fee)
    {
        // The order is reloaded after the fee is created, and the container is then re-rendered.
        await Service.CreatePrepareAmountServiceFee(fee);
        await RefreshOrderDishes();
        isSuccess = true;
        DishInteractive.ContainerStateHasChanged();
    }

    /// <summary>
    /// 取消服务费。
    /// </summary>
    public async Task ClearOrderServiceFee(long feeId)
    {
        // The fee is removed by its id. Here isSuccess is set to false, while
        // CreatePrepareAmountServiceFee sets it to true.
        await Service.RemoveOrderServiceFee(feeId);
        await RefreshOrderDishes();
        isSuccess = false;
        DishInteractive.ContainerStateHasChanged();
    }
}
