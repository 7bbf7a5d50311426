/*
 * A Blazor dialog that takes a scanned payment authorization code and checks it against the
 * order's outstanding amount. It then submits a barcode payment through a consumption service and
 * polls the stored payment record every 250 ms until it reaches a final state. ScanBarcode runs
 * after the first render, guarded by an interlocked flag, and starts a threading timer whose
 * callback calls GetPayStatus. The render tree, the timer callback and the buttons all share
 * isPaying, tipMsg, showCancel and showClose. Close refuses to close while isPaying is true, so
 * the paths that close the dialog clear isPaying first.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Tasks;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Print.UsbHid;
using SqlSugar;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public class BeginScanPayDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Status text shown in the body; it gets the pending colour while isPaying is true and the
    /// error colour otherwise.
    /// </summary>
    private string tipMsg = "支付中...";
    private bool isPaying = false;
    /// <summary>
    /// Polling period in milliseconds, used as the timer's first delay and as its repeat period.
    /// </summary>
    private readonly int queryTimerInterval = 250;
    /// <summary>
    /// Flag set from 0 to 1 with Interlocked.Exchange, so the body of ScanBarcode runs at most once
    /// even if it is called again.
    /// </summary>
    private int scanBarcodeStarted = 0;
    /// <summary>
    /// Created with a 60-second timeout for each submission, passed to ScanBarcdePay, and cancelled
    /// by CancelPay.
    /// </summary>
    private CancellationSourceWithReason cancellationToken;
    /// <summary>
    /// Set 8 seconds after submission starts; the cancel button renders only while both this and
    /// isPaying are true.
    /// </summary>
    private bool showCancel = false;
    private bool showClose = false;
    private System.Threading.Timer queryTimer;
    /// <summary>
    /// Record returned by the submission; each poll reads the stored record back by its Id, and
    /// null makes the poll report an error and stop.
    /// </summary>
    private PosConsumptionPayInfo currentPayInfo;

    [Parameter]
    public ConsumptionLogic Settle { get; set; }

    [Parameter]
    public decimal PayAmount { get; set; }

    [Parameter]
    public string BarCode { get; set; }
    
    [Parameter]
    public bool IsForPreparePay { get; set; }
    
    protected override bool EnabledShortcutKey => false;

    /// <summary>
    /// Disposes the base dialog first, then stops polling and releases the cancellation source.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
        DisposeTimer();
    }

    /// <summary>
    /// Change(-1, -1) disables the timer before it is disposed. Setting the field to null makes a
    /// callback already running skip its re-arm step. Errors are swallowed because this runs both
    /// on final payment states and on disposal, so it can run more than once.
    /// </summary>
    private void DisposeTimer()
    {
        try
        {
            if (queryTimer != null)
            {
                queryTimer.Change(-1, -1);
                queryTimer.Dispose();
                queryTimer = null;
            }

            cancellationToken?.Dispose();
        }
        catch
        {
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Submission starts only after the first render. The component re-renders once ScanBarcode
    /// returns.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await ScanBarcode();
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal b-scan-pay-tip-modal");
        builder.AddAttribute(2, "data-flag", "BeginScanPayDialog");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__body b-scan-pay-tip-modal__body");
        if (isPaying)
        {
            builder.AddMarkupContent(5, "<div class=\"pay-loading\"><div class=\"pay-loading__container\"><i class=\"iconfont icon-spin pay-loading__icon\"></i></div></div>");
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "b-scan-pay-tip-modal__text " + (isPaying ? "b-scan-pay-tip-modal__text--color-pedding" : "b-scan-pay-tip-modal__text--color-err"));
        builder.OpenElement(8, "span");
        builder.AddContent(9, tipMsg);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // && binds tighter than ||, so the footer renders when the cancel button is allowed
        // (showCancel and isPaying) or when showClose is set.
        if (showCancel && isPaying || showClose)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__footer");
            if (showCancel && isPaying)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "b-scan-pay-tip-modal__btns");
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "class", "b-scan-pay-tip-modal__btn");
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CancelPay)));
                builder.AddMarkupContent(17, "撤销支付");
                builder.CloseElement();
                builder.CloseElement();
            }

            if (showClose)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "b-scan-pay-tip-modal__btns");
                builder.OpenElement(20, "button");
                builder.AddAttribute(21, "class", "b-scan-pay-tip-modal__btn");
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
                builder.AddMarkupContent(23, "关闭");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
    
    private async Task ScanBarcode()
    {
        // A second call sees the flag already at 1 and returns without submitting again.
        if (Interlocked.Exchange(ref scanBarcodeStarted, 1) == 1)
        {
            return;
        }

        await Invoke(async () =>
        {
            try
            {
                var barcodeNo = BarCode;
                // Each validation failure throws a MessageException; the catch below shows its
                // message, clears isPaying and closes the dialog.
                if (string.IsNullOrWhiteSpace(barcodeNo))
                {
                    throw new MessageException("请输入支付授权码");
                }

                if (this.Settle.TotalObligationAmount <= 0M)
                {
                    throw new MessageException("待收金额为0，不需要支付！");
                }

                OnlinePaymentAccountType tmpPayType = BusinessLogicBiz.GetBarcodeType(barcodeNo);

                // GetBarcodeType returning 0 means the code matched no known payment type.
                if (tmpPayType == 0)
                {
                    throw new MessageException("支付码输入错误");
                }

                var amount = this.PayAmount;

                if (amount <= 0)
                {
                    throw new MessageException("支付金额必需大于0");
                }

                // The amount may be partial but cannot exceed the outstanding amount; for example,
                // 50 against an outstanding 30 is rejected.
                if (amount > this.Settle.TotalObligationAmount)
                {
                    throw new MessageException($"支付金额不能大于待收金额￥{this.Settle.TotalObligationAmount}");
                }

                if (this.isPaying)
                {
                    throw new MessageException("正在支付中....");
                }

                this.isPaying = true;
                // Only the three barcode types change the message; any other nonzero type keeps
                // the default text.
                if (tmpPayType == OnlinePaymentAccountType.BarCodeWeChatPay)
                {
                    this.tipMsg = "微信付款中...";
                }
                else if (tmpPayType == OnlinePaymentAccountType.BarCodeAliPay)
                {
                    this.tipMsg = "支付宝付款中...";
                }
                else if (tmpPayType == OnlinePaymentAccountType.BarCodeYunPay)
                {
                    this.tipMsg = "云闪付付款中...";
                }

                // Renders the spinner and message before the payment call starts.
                await this.InvokeAsync(StateHasChanged);
                await Task.Delay(10);
                if (amount > 0)
                {
                    this.cancellationToken = new CancellationSourceWithReason(TimeSpan.FromSeconds(60));

                    ConsumptionService service = null;
                    // Snack orders get a POS snack settlement service; other orders build the
                    // service from the shop cart of the current consumption Id.
                    if (this.Settle.Consumption.OrderProperty == OrderPropertyType.SnackOrder)
                    {
                        service = await OrderService.CreatePOSSnackSettle(SecurityUtil.ClientId, LocalData.TerminalId);
                    }
                    else
                    {
                        service = await ConsumptionService.CreateConsumptionServiceFromShopCart(this.Settle.Consumption.Id);
                    }


                    // Not awaited, so it runs alongside the submission and only reveals the cancel
                    // button if payment is still in progress 8 seconds later.
                    this.SetShowCancel();
                    this.currentPayInfo = await service.ScanBarcdePay(new ScanPayParamVModel()
                    {
                        Amount = amount,
                        BarCode = barcodeNo,
                        AuthId = 0,
                        AuthName = string.Empty,
                        BarcodeType = tmpPayType,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        IsForPreparePay = IsForPreparePay
                    }, this.cancellationToken);

                    // Polling starts only after the submission has returned a record.
                    this.StartQueryResult();
                }
                else
                {
                    this.isPaying = false;
                    await this.Close();
                }

                await InvokeAsync(this.StateHasChanged);
            }
            catch (Exception ex)
            {
                // A TaskCanceledException from the submission is reported as a timeout; any other
                // exception shows its own message.
                if (ex is System.Threading.Tasks.TaskCanceledException)
                {
                    this.tipMsg = "支付超时";
                }
                else
                {
                    this.tipMsg = ex.Message;
                }

                // isPaying must be false before Close, or Close would only show the "paying" error
                // and keep the dialog open.
                this.isPaying = false;
                await AlertDialog.ShowErrorMessage(ex.Message);
                await this.Close();
            }
        });
    }

    /// <summary>
    /// Any earlier timer is disposed before a new one is created. Each tick first pauses the timer,
    /// then awaits GetPayStatus, and in finally re-arms it unless DisposeTimer has set the field to
    /// null. Ticks therefore never overlap: if one query takes 1 second, the next starts 250 ms
    /// after it ends. Exceptions are swallowed so that polling continues.
    /// </summary>
    private void StartQueryResult()
    {
        this.queryTimer?.Dispose();
        this.queryTimer = null;
        this.queryTimer = new System.Threading.Timer(
            async stateInfo =>
            {
                try
                {
                    if (this.queryTimer == null)
                    {
                        return;
                    }

                    this.queryTimer.Change(-1, -1);
                    await this.GetPayStatus();
                }
                catch
                {
                }
                finally
                {
                    if (this.queryTimer != null)
                    {
                        try
                        {
                            this.queryTimer.Change(queryTimerInterval, queryTimerInterval);
                        }
                        catch
                        {
                        }
                    }
                }
            },
            new AutoResetEvent(false),
            queryTimerInterval,
            queryTimerInterval);
    }

    /// <summary>
    /// Hides the cancel button, waits 8 seconds, and shows it only if the payment is still in
    /// progress.
    /// </summary>
    private async Task SetShowCancel()
    {
        showCancel = false;
        await Task.Delay(8000);
        if (isPaying)
        {
            showCancel = true;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Reads the payment record by Id and maps its status. Success closes the dialog with Yes.
    /// Paying only updates the message and leaves the timer running. Fail, UserCanceled and
    /// RevocationFail stop polling and show the Close button. Any other status changes nothing, so
    /// polling continues.
    /// </summary>
    private async Task GetPayStatus()
    {
        var model = this.currentPayInfo;
        if (model == null)
        {
            this.isPaying = false;
            this.showClose = true;
            this.tipMsg = "支付异常";
            DisposeTimer();
            await InvokeAsync(StateHasChanged);
            return;
        }

        var orderPayBusiness = new OrderPayBusiness();
        try
        {
            PosConsumptionPayInfo payInfo = null;
            try
            {
                // A read error only updates the message and returns; the timer re-arms in its
                // finally block and retries on the next tick.
                payInfo = await orderPayBusiness.GetById(model.Id);
            }
            catch (Exception ex)
            {
                LogUtil.Error("获取支付状态数据错误", ex);
                tipMsg = $"数据库或服务连接失败，正在重试...";
                await InvokeAsync(this.StateHasChanged);
                return;
            }

            // An empty read counts as a failure with a generic network message, which stops the
            // polling; a read error returns above and the next tick queries again.
            var payStatus = PayStatus.Fail;
            // A missing record counts as a failure with a generic network message, which stops
            // polling.
            var failMsg = "网络错,请重试!";
            if (payInfo != null)
            {
                payStatus = (PayStatus)payInfo.PayStatus;
                failMsg = payInfo.PayFailMsg;
            }

            if (payStatus == PayStatus.Success)
            {
                tipMsg = "付款成功";
                await this.InvokeAsync(StateHasChanged);
                var tmpPlayMsg = string.Empty;
                // Each of the three account-type codes picks both a device prompt and a spoken
                // message; any other code plays neither.
                if (payInfo.PaymentAccountType == 62)
                {
                    UsbHidFactory.PlayZfb(payInfo.PaidAmount);
                }
                else if (payInfo.PaymentAccountType == 61)
                {
                    UsbHidFactory.PlayWx(payInfo.PaidAmount);
                }
                else if (payInfo.PaymentAccountType == 63)
                {
                    UsbHidFactory.PlayYsf(payInfo.PaidAmount);
                }

                if (payInfo.PaymentAccountType == 62)
                {
                    tmpPlayMsg = $"支付宝收款`{payInfo.PaidAmount}元";
                }
                else if (payInfo.PaymentAccountType == 61)
                {
                    tmpPlayMsg = $"微信收款`{payInfo.PaidAmount}元";
                }
                else if (payInfo.PaymentAccountType == 63)
                {
                    tmpPlayMsg = $"云闪付收款`{payInfo.PaidAmount}元";
                }

                if (!string.IsNullOrWhiteSpace(tmpPlayMsg))
                {
                    PlayVoiceService.Play(tmpPlayMsg,1,true);
                }

                this.isPaying = false;
                // isPaying is cleared just before this call, so Close proceeds and the dialog
                // returns Yes to its caller.
                await InvokeAsync(() => this.Close(DialogResult.Yes));
                return;
            }
            else if (payStatus == PayStatus.Paying)
            {
                // The timer is left running so the next tick checks the status again.
                this.tipMsg = "等待用户在手机上确认,请用户在40秒内完成操作...";
                await InvokeAsync(StateHasChanged);
                return;
            }
            else if (payStatus == PayStatus.Fail)
            {
                this.showClose = true;
                this.isPaying = false;
                this.tipMsg = $"付款失败：{failMsg}";
                DisposeTimer();
                await InvokeAsync(StateHasChanged);
                return;
            }
            else if (payStatus == PayStatus.UserCanceled)
            {
                this.showClose = true;
                this.isPaying = false;
                this.tipMsg = "已取消";
                DisposeTimer();
                await InvokeAsync(StateHasChanged);
                return;
            }
            else if (payStatus == PayStatus.RevocationFail)
            {
                this.showClose = true;
                this.isPaying = false;
                this.tipMsg = $"付款失败：撤销异常{failMsg}";
                DisposeTimer();
                await InvokeAsync(StateHasChanged);
            }
        }
        catch (Exception ex)
        {
            // The message is updated, but the timer is not disposed, so polling continues on the
            // next tick.
            LogUtil.Error($"操作失败！", ex);
            tipMsg = $"付款失败：请重试 {ex.Message}";
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Cancels only after the user confirms. It hides the cancel button and cancels the source that
    /// was passed to ScanBarcdePay. With no source yet, it reports that nothing is being paid.
    /// </summary>
    private async Task CancelPay()
    {
        try
        {
            if (cancellationToken != null)
            {
                var r = await AlertDialog.ShowConfirm("您确定需要撤销？");
                if (r != DialogResult.Yes)
                {
                    return;
                }

                showCancel = false;
                cancellationToken.Cancel("M");
            }
            else
            {
                await AlertDialog.ShowErrorMessage("当前未支付");
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("撤销支付错误", ex);
        }
    }

    /// <summary>
    /// Blocks closing while isPaying is true, including the Close button and any external close, so
    /// a dialog cannot be dismissed in the middle of a payment.
    /// </summary>
    public override async Task Close()
    {
        if (this.isPaying)
        {
            await this.AlertDialog.ShowErrorMessage("支付中，无法退出");
        }
        else
        {
            await base.Close();
        }
    }
}
