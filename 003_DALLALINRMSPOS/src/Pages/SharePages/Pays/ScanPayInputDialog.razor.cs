/*
 * Collects a payment barcode, checks its length and type, and opens a BeginScanPayDialog to take
 * the payment; this dialog closes with Yes when that dialog returns Yes. Scanner input reaches
 * Submit through OnScanReceive and OnScanInput, and the public Submit(string) sets the code from
 * outside. For member-card codes on an order with no member, it first asks the member API for the
 * card behind the code and, if one is found, replaces Settle with the result of UseMemberCard. A
 * static map shared by every instance records account types whose lookup returned status 0, so
 * later submits skip that lookup. The isSubmited flag and a one-slot semaphore let only one submit
 * run at a time.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using DALLALIN.RMS.Models.ResponseModel;
using Flurl;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

/// <summary>
/// 条码识别收款输入界面
/// </summary>
public partial class ScanPayInputDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Set from the input or a scan; Submit trims it before validating and before passing it on.
    /// </summary>
    private string barCode;

    private DallalinInput? inputComp;

    /// <summary>
    /// Set at the start of Submit and cleared by its completion callback, so repeated Enter presses
    /// or scans during a submit are dropped.
    /// </summary>
    private bool isSubmited;

    /// <summary>
    /// 付款订单
    /// </summary>
    [Parameter]
    public ConsumptionLogic Settle { get; set; } = null!;

    /// <summary>
    /// 收款金额
    /// </summary>
    [Parameter]
    public decimal PayAmount { get; set; }

    /// <summary>
    /// Receives the card found from the payment code and returns the order that replaces Settle;
    /// when null, the member lookup is skipped.
    /// </summary>
    [Parameter] public Func<CardDetailVModel, Task<ConsumptionLogic>> UseMemberCard { get; set; }

    protected override bool HandleScanReceive => true;

    /// <summary>
    /// 设置付款码并提交
    /// </summary>
    /// <param name="bc"></param>
    /// <returns></returns>
    public async Task Submit(string bc)
    {
        this.barCode = bc;
        await this.Submit();
    }

    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        await OnScanInput(scanValue);
    }

    private async Task OnScanInput(string value)
    {
        //非付款码,忽略
        if (value.IsNullOrWhiteSpace() || value.Length < 10) return;

        //不符合要求长度的二维码(可能超市需求) 给个提示
        if (value.Length < 16)
        {
            // Scans of 10 to 15 characters get this message, while shorter ones were already
            // dropped silently; for example, 12 characters shows the error and 8 does nothing.
            await AlertDialog.ShowErrorMessage("无法识别的付款码");
            return;
        }

        barCode = value;
        // Rendering first lets the bound input show the scanned code before the submit starts.
        this.StateHasChanged(); //设置值并刷新界面
        await Task.Delay(10); //给一些时间确保界面更新

        await Submit();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await Task.Delay(100);
            if (this.inputComp != null)
            {
                // Puts the cursor in the barcode input once, after the first render and a 100 ms
                // wait.
                await this.inputComp.FocusAsync();
            }
        }
    }

    private async Task OnBeforSendKey()
    {
        await base.Invoke(async () =>
        {
            // If no text field has focus, focus is moved back to the barcode input so keyed input
            // lands in it.
            var focusInput = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!focusInput)
            {
                await this.inputComp.FocusAsync();
            }
        });
    }

    /// <summary>
    /// 扫码并获取会员卡的字典集合
    /// </summary>
    private static ConcurrentDictionary<OnlinePaymentAccountType, bool> HasBindAppIdMaps = new ConcurrentDictionary<OnlinePaymentAccountType, bool>();
    private SemaphoreSlim locker=new SemaphoreSlim(1, 1);
    public override async Task Submit()
    {
        if (this.isSubmited)
        {
            //已提交过了的就不需要继续执行
            return;
        }
        // The flag is set before any await, so a second call made while this one is pending
        // returns at the check above.
        this.isSubmited = true;
        await base.Invoke(async () =>
        {
            await locker.WaitAsync();
            await Task.Delay(50);
            // Re-checked after taking the lock and waiting 50 ms; any early return below keeps the
            // lock until the completion callback releases it.
            if (!this.isSubmited)
            {
                return;
            }
            //检测支付条码合法性
            if (string.IsNullOrWhiteSpace(barCode))
            {
                await AlertDialog.ShowErrorMessage("请输入付款码！");
                return;
            }

            // Trimmed codes shorter than 15 characters are rejected here, while the scan path
            // already demands at least 16 untrimmed characters.
            if (barCode.Trim().Length < 15)
            {
                await AlertDialog.ShowErrorMessage("付款码错误！");
                return;
            }

            var barcodePayType = BusinessLogicBiz.GetBarcodeType(barCode.Trim());
            // A type of 0 means the code matches no known payment type.
            if (barcodePayType == 0)
            {
                await AlertDialog.ShowErrorMessage("无法识别的付款码！");
                return;
            }
            //扫描支付码的时候如果没有找到会员 先查询会员并用会员登录出现（获得积分/储值扣更多钱/享受会员折扣)
            if (this.Settle.CardInfo == null && this.UseMemberCard != null && barcodePayType == OnlinePaymentAccountType.BackMemberCard && DataCache.Instance.OnlineConfig.ScanPaymentCodeQueryAndLoginMember == 1
                && !ScanPayInputDialog.HasBindAppIdMaps.TryGetValue(barcodePayType,out _))
            {
                // The payment service is chosen by account type, terminal device and the order's
                // floor, and its merchant code is sent with the lookup.
                var barcodePayService = BarcodePayService.GetForRestaurant(barcodePayType, ServiceContext.Current.RequestTerminal.DeviceId,Settle.MainOrder.Order.FloorId);
                if (barcodePayService == null)
                {
                    await AlertDialog.ShowErrorMessage("未配置支付信息！");
                    return;
                }
                
                await this.InvokeInLoadingWithLoadingTimer(async () =>
                {
                    try
                    {
                        var memberApi=new MemberApi();
                        var resp= await memberApi.GetMemberCardByPayAuthCode((int)barcodePayType, barcodePayService.JHFMerchantCode, barCode.Trim());
                        if (resp.Status == 0)
                        {
                            // Status 0 records this account type for the life of the process, so
                            // no later submit of this type queries the member again.
                            ScanPayInputDialog.HasBindAppIdMaps.TryAdd(barcodePayType, true);
                            return;
                        }

                        // Only status 2 with a card swaps the order; other statuses, and errors,
                        // which are logged, leave Settle unchanged and payment continues.
                        if (resp.Status == 2 && resp.Card != null)
                        {
                            this.Settle = await this.UseMemberCard(resp.Card);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("通过授权码获取会员错误", ex);
                    }
                }, "正在查询会员...", null, null, 200);
            }
            // Caps the charge at what is still owed; for example, PayAmount 100 against 80
            // outstanding charges 80.
            var toPayAmount = Math.Min(this.PayAmount, this.Settle.TotalObligationAmount);

            var opt = new DialogCompOption()
            {
                Title = "",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>() { ["BarCode"] = barCode.Trim(), ["PayAmount"] = toPayAmount, ["Settle"] = Settle }
            };
            // The payment dialog gets the trimmed code, the capped amount and Settle, which may
            // have been replaced above.
            var result = await AlertDialog.ShowDialog<BeginScanPayDialog, DialogResult>(opt);
            if (result == DialogResult.Yes)
            {
                await Close(DialogResult.Yes);
            }
        }, null, () =>
        {
            // Clears the flag and frees the semaphore so the dialog accepts a new submit.
            isSubmited = false;
            locker.Release();
            return Task.CompletedTask;
        });
    }
}
