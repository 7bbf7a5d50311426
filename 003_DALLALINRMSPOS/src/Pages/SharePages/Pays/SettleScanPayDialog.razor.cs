/*
 * Takes a customer's payment barcode, either from InitBarCode or from the scanner, checks its
 * length and payment type, and hands it to BeginScanPayDialog with an amount capped at the
 * outstanding balance. For WeChat codes it may first look up a member linked to the payment code
 * and swap in the settlement returned by UseMemberCard. Two static members are shared by every
 * instance: a semaphore that lets one submit run at a time and drops any others, and a map of
 * payment types whose lookup returned status 0, which skips that lookup afterwards. The dialog
 * closes with Yes when the payment dialog or the manual input dialog reports Yes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using DALLALIN.RMS.Business.Services.BarcodePay;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public partial class SettleScanPayDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Holds the last scan that passed OnScanInput's length checks, untrimmed; Submit trims it each
    /// time it reads it.
    /// </summary>
    private string barCode;

    /// <summary>
    /// Starts as PreparePayAmount or the full outstanding amount, can be lowered through
    /// ChangePayAmount, and is capped again in Submit.
    /// </summary>
    private decimal payAmount;

    [Parameter]
    public ConsumptionLogic Settle { get; set; }

    [Parameter]
    public BiPaymentPatternInfo CurrentPay { get; set; }

    [Parameter]
    public string InitBarCode { get; set; }

    [Parameter]
    public bool IsForPreparePay { get; set; }

    [Parameter]
    public decimal PreparePayAmount { get; set; }

    [Parameter]
    public Func<CardDetailVModel, Task<ConsumptionLogic>> UseMemberCard { get; set; }

    protected override bool RegisterEnterShortcutKey => false;

    /// <summary>
    /// Enter is not bound to Submit; scanner input arrives through OnScanReceive instead.
    /// </summary>
    protected override bool HandleScanReceive => true;

    /// <summary>
    /// This lock is static, so it is shared by all instances. Submit calls WaitAsync(0), so a scan
    /// that arrives while another submit is running is dropped, not queued.
    /// </summary>
    private static readonly SemaphoreSlim scanPaySubmitLocker = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Entries are only ever added, with status 0 from the member lookup, and never removed. Once a
    /// type is present, the lookup is skipped for it for the lifetime of the process.
    /// </summary>
    private static ConcurrentDictionary<OnlinePaymentAccountType, bool> HasBindAppIdMaps = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (IsForPreparePay)
        {
            payAmount = PreparePayAmount;
        }
        else
        {
            payAmount = Settle.TotalObligationAmount;
        }

        if (!InitBarCode.IsNullOrWhiteSpace())
        {
            // A barcode passed in is submitted at once; otherwise a voice prompt asks the customer
            // to show their payment code.
            await OnScanInput(InitBarCode);
        }
        else
        {
            PlayVoiceService.Play("请出示付款码");
        }
    }

    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        await OnScanInput(scanValue);
    }

    private async Task OnScanInput(string value)
    {
        // Input shorter than 10 characters is ignored without a message, 10 to 15 characters shows
        // an error, and 16 or more is accepted. For example, a 12-character scan shows the error,
        // while an 18-character one goes on to Submit.
        if (value.IsNullOrWhiteSpace() || value.Length < 10)
        {
            return;
        }
        if (value.Length < 16)
        {
            await AlertDialog.ShowErrorMessage("无法识别的付款码");
            return;
        }
        barCode = value;
        await Submit();
    }

    private async Task ChangeToInput()
    {
        var option = new DialogCompOption
        {
            Title = "扫码支付",
            Size = BootstrapBlazor.Components.Size.Small,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(ScanPayInputDialog.Settle), Settle },
                { nameof(ScanPayInputDialog.PayAmount), payAmount },
                { nameof(ScanPayInputDialog.UseMemberCard), UseMemberCard }
            }
        };
        // Only a Yes from the manual input dialog also closes this one; any other result leaves
        // this dialog open for scanning.
        var result = await AlertDialog.ShowDialog<ScanPayInputDialog, DialogResult>(option);
        if (result == DialogResult.Yes)
        {
            await Close(DialogResult.Yes);
        }
    }

    private async Task ChangePayAmount()
    {
        var option = new DialogCompOption
        {
            Title = "修改收款金额",
            Size = BootstrapBlazor.Components.Size.Small,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(ChangePayAmountDialog.MaxPayAmount), Settle.TotalObligationAmount },
                { nameof(ChangePayAmountDialog.PayAmount), payAmount },
            }
        };
        // The dialog is limited to the full outstanding amount, not to the current payAmount.
        var result = await AlertDialog.ShowDialog<ChangePayAmountDialog, decimal>(option);
        // A result of zero or below, such as a cancelled dialog, leaves payAmount unchanged.
        if (result > 0)
        {
            payAmount = result;
        }
    }

    public override async Task Submit()
    {
        // The lock is released by the last callback passed to Invoke below.
        if (!await scanPaySubmitLocker.WaitAsync(0)) return;
        await Invoke(async () =>
        {
            if (string.IsNullOrWhiteSpace(barCode))
            {
                await AlertDialog.ShowErrorMessage("请输入付款码！");
                return;
            }
            // The length is checked on the trimmed value, so surrounding whitespace cannot make a
            // short code pass.
            if (barCode.Trim().Length < 15)
            {
                await AlertDialog.ShowErrorMessage("付款码错误！");
                return;
            }
            var tmpPayType = BusinessLogicBiz.GetBarcodeType(barCode.Trim());
            if (tmpPayType == OnlinePaymentAccountType.Unknown)
            {
                await AlertDialog.ShowErrorMessage("无法识别的付款码！");
                return;
            }

            // The member lookup runs only when the settlement has no member card yet, a
            // UseMemberCard callback was supplied, the code is a WeChat code, the online config
            // flag equals 1, and the type is not yet in HasBindAppIdMaps.
            if (Settle.CardInfo == null 
                && UseMemberCard != null 
                && tmpPayType == OnlinePaymentAccountType.WechatPayment 
                && DataCache.Instance.OnlineConfig.ScanPaymentCodeQueryAndLoginMember == 1
                && !HasBindAppIdMaps.TryGetValue(tmpPayType, out var hasBindAppId))
            {
                // The payment service is chosen by terminal device and order floor; its merchant
                // code is sent with the auth code in the lookup.
                var payService = BarcodePayService.GetForRestaurant(tmpPayType, ServiceContext.Current.RequestTerminal.DeviceId, Settle.MainOrder.Order.FloorId);
                if (payService == null)
                {
                    await AlertDialog.ShowErrorMessage("未配置支付信息！");
                    return;
                }

                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    try
                    {
                        var api = new MemberApi();
                        var response = await api.GetMemberCardByPayAuthCode((int)tmpPayType, payService.JHFMerchantCode, barCode.Trim());
                        // Status 0 records the type so later WeChat scans skip the lookup. Status
                        // 2 with a card applies that card and replaces Settle with the result,
                        // which can change TotalObligationAmount. Any other status leaves the
                        // settlement as it was.
                        if (response.Status == 0)
                        {
                            HasBindAppIdMaps.TryAdd(tmpPayType, true);
                        }
                        else if (response.Status == 2 && response.Card != null)
                        {
                            var newSettle = await UseMemberCard(response.Card);
                            Settle = newSettle;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup is only logged, and the payment goes on without a
                        // member.
                        LogUtil.Error("通过授权码获取会员错误", ex);
                    }
                }, "正在查询会员...", null, null, 200);
            }

            // Applying a member card can lower the balance. For example, if payAmount is 100 and
            // the new outstanding amount is 85, the payment dialog receives 85.
            payAmount = Math.Min(payAmount, Settle.TotalObligationAmount);

            var option = new DialogCompOption
            {
                Title = "",
                Size = BootstrapBlazor.Components.Size.Small,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(BeginScanPayDialog.BarCode), barCode.Trim() },
                    { nameof(BeginScanPayDialog.PayAmount), payAmount },
                    { nameof(BeginScanPayDialog.Settle), Settle },
                    { nameof(BeginScanPayDialog.IsForPreparePay), IsForPreparePay }
                }
            };
            // Only Yes closes this dialog; any other result keeps it open for another scan.
            var result = await AlertDialog.ShowDialog<BeginScanPayDialog, DialogResult>(option);
            if (result == DialogResult.Yes)
            {
                await Close(DialogResult.Yes);
                return;
            }
        }, null, () =>
        {
            // Runs as the closing callback of Invoke, so the next scan or submit can take the
            // lock.
            scanPaySubmitLocker.Release();
            return Task.CompletedTask;
        });
    }
}
