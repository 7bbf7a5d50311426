/*
 * Runs a dialog that takes a group-buy coupon code, typed or scanned, and works out which checkout
 * coupon payment it belongs to. A submitted code is checked with the coupon API, then handed to
 * UseThirdCouponPayDialog together with the settlement. Typed codes come in through OnEnter and
 * scanned codes through OnScanReceive; both end in Submit. Submit uses the isSubmited flag and a
 * one-slot semaphore so that only one check runs at a time. The dialog closes with a
 * ThirdCouponPayDialogResult only when the inner dialog returns a result.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public partial class ThirdCouponPayDialog : BaseDialog<ThirdCouponPayDialogResult>
{
    [Parameter]
    public ConsumptionLogic Settle { get; set; } = null!;

    [Parameter]
    public BiPaymentPatternInfo CurrentPay { get; set; }

    protected override bool RegisterEnterShortcutKey => false;

    protected override bool HandleScanReceive => true;

    private string couponCode;
    private DallalinInput inputComp = null!;
    /// <summary>
    /// One-slot gate: a second Submit waits here until the cleanup callback releases it.
    /// </summary>
    private SemaphoreSlim locker = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Set before any await in Submit, so a repeated Enter or scan arriving meanwhile returns at
    /// once instead of queuing a second query.
    /// </summary>
    private bool isSubmited = false;
    private List<BiPaymentPatternInfo> payments = [];

    /// <summary>
    /// The dialog's own payment, which starts as a copy of CurrentPay; a scan may replace it with
    /// the matching checkout payment.
    /// </summary>
    private BiPaymentPatternInfo _currentPay;
    private bool isDisabledEnter = false;

    /// <summary>
    /// Both platform values read _currentPay first, so after a scan they follow the scanned payment
    /// rather than the parameter.
    /// </summary>
    private ThirdPlatformType platformType => DataCache.Instance.GetGroupPlatformTypeByPayment(_currentPay ?? CurrentPay);
    private string platformTypeName => DataCache.Instance.GetGroupPlatformTypeNameByPayment(_currentPay ?? CurrentPay);

    protected override async Task OnInitializedAsync()
    {
        await Invoke(() =>
        {
            _currentPay = CurrentPay.DeepCloneByEmit();
            payments = DataCache.Instance.GetCheckoutGroupCouponPayments();
            return Task.CompletedTask;
        });
        await base.OnInitializedAsync();

        // A payment that maps to no platform can't be used here, so the dialog reports an error
        // and closes before any input.
        if (platformType == ThirdPlatformType.NoPlatform)
        {
            await AlertDialog.ShowErrorMessage("不支持的支付方式！");
            await Close();
            return;
        }
    }

    private async Task OnBeforSendKey()
    {
        // Puts the focus back on the input box when no text field has it, so the keys that follow
        // land in the coupon code.
        await Invoke(async () =>
        {
            var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isFoucs)
            {
                await inputComp.FocusAsync();
            }
        });
    }

    private async Task OnEnter()
    {
        // Set while a scan is being handled, so an Enter key sent by the scanner doesn't submit
        // the partly typed code as well.
        if (isDisabledEnter)
        {
            return;
        }
        await Submit(this.couponCode);
    }

    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        try
        {
            // Keeps the first three characters for the digit test in the last branch.
            var preStr = scanValue.Substring(0, 3);
            isDisabledEnter = true;
            if (scanValue.StartsWith("https://v.douyin.com", StringComparison.OrdinalIgnoreCase))
            {
                _currentPay = payments.FirstOrDefault((x) => x.PaymentPatternType == 101);
            }
            else if (scanValue.StartsWith("ELE|", StringComparison.OrdinalIgnoreCase))
            {
                _currentPay = payments.FirstOrDefault((x) => x.PaymentPatternType == 103);
                scanValue = scanValue.Replace("ELE|", "", StringComparison.OrdinalIgnoreCase);
            }
            else if (scanValue.Contains("p:", StringComparison.OrdinalIgnoreCase))
            {
                _currentPay = payments.FirstOrDefault((x) => x.PaymentPatternType == 102);
                scanValue = scanValue.Split(new[] { "p:", "P:" }, StringSplitOptions.None)[1].Replace(";", "");
            }
            else if (preStr.IsNumber())
            {
                _currentPay = payments.FirstOrDefault((x) => x.PaymentPatternType == 100);
            }

            // FirstOrDefault gives null when the checkout list has no payment of that type, which
            // ends the scan with an error.
            if (_currentPay is null)
            {
                await AlertDialog.ShowErrorMessage("未能识别到团购平台");
                return;
            }

            await OnScanInput(scanValue);
        }
        finally
        {
            // Re-enables Enter on every exit path, including the early return and exceptions.
            isDisabledEnter = false;
        }
    }

    private async Task OnScanInput(string value)
    {
        // Skips values shorter than five characters or blank, with no message.
        if (value.IsNullOrWhiteSpace() || value.Length < 5)
        {
            return;
        }
        await Submit(value);
    }

    public async Task Submit(string? code)
    {
        if (isSubmited)
        {
            return;
        }
        isSubmited = true;

        await Invoke(async () =>
        {
            await locker.WaitAsync();
            await Task.Delay(50);
            // Rechecks the flag after the short delay; if the cleanup callback has already cleared
            // it, this call goes no further.
            if (!isSubmited)
            {
                return;
            }

            code = code?.Replace(" ", "");
            if (string.IsNullOrWhiteSpace(code))
            {
                await AlertDialog.ShowErrorMessage($"请输入 {platformTypeName} 券码！");
                return;
            }

            // When the input box holds a code other than the one submitted, the box is cleared so
            // it doesn't show a stale code.
            if (couponCode != code && !couponCode.IsNullOrWhiteSpace())
            {
                couponCode = string.Empty;
                StateHasChanged();
            }

            ThirdCouponPrepareResponseModel? response = null;
            // isOk becomes true only once the prepare call returns inside the loading wrapper;
            // otherwise Submit stops here with no message of its own.
            var isOk = false;
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var prepareResult = await new ThirdCouponApi().CouponPrepare(new ThirdCouponPrepareRequestModel()
                {
                    CouponCode = code,
                    ThirdPlatformType = platformType,
                });
                response = prepareResult;
                isOk = true;
            }, "正在查询券信息...", null, null);

            if (!isOk)
            {
                return;
            }

            if (response is null)
            {
                await AlertDialog.ShowErrorMessage("无法获取到券信息");
                return;
            }

            if (response.ThirdCouponTemplateVModel is null)
            {
                await AlertDialog.ShowErrorMessage("未找到券的使用规则");
                return;
            }

            // For a template of coupon type 2 whose deduction rule is 0, the user must confirm
            // before the coupon is used, and any answer but Yes ends the submit.
            if (response.ThirdCouponTemplateVModel.ThirdCouponType == 2 && response.ThirdCouponTemplateVModel.BasicConfig.DeductionRule == 0)
            {
                var useConfirmResult = await AlertDialog.ShowConfirm("该券未设置可使用菜品，是否直接使用？", "操作提示", showCancel: true, size: Size.Small, confirmText: "去核销", cancelText: "不使用");
                if (useConfirmResult != DialogResult.Yes)
                {
                    return;
                }
            }

            var comp = new DialogCompOption
            {
                Title = "使用团券购扣",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(Settle)] = Settle,
                    ["Coupon"] = response,
                    [nameof(CurrentPay)] = _currentPay,
                    ["PlatformType"] = platformType,
                    ["PlatformTypeName"] = platformTypeName,
                },
            };

            var result = await AlertDialog.ShowDialog<UseThirdCouponPayDialog, UseThirdCouponPayDialogResult>(comp);

            // A null result leaves this dialog open, so another code can be entered.
            if (result is not null)
            {
                await Close(new ThirdCouponPayDialogResult()
                {
                    PayCouponResult = result.PayCouponResult,
                    PrepareResponseModel = response,
                    Pay = _currentPay,
                    CouponCode = code,
                    PlatformType = platformType,
                });
            }
        }, null, () =>
        {
            // Clears the flag and frees the semaphore so that the next Submit can run.
            isSubmited = false;
            locker.Release();
            return Task.CompletedTask;
        });
    }
}

/// <summary>
/// Carries back the prepare response, the inner dialog's pay result, the cleaned code and the
/// payment and platform that were used.
/// </summary>
public class ThirdCouponPayDialogResult
{
    public ThirdCouponPrepareResponseModel? PrepareResponseModel { get; set; }
    public ThirdGroupCouponPayExtraVModel? PayCouponResult { get; set; }
    public string CouponCode { get; set; }
    public ThirdPlatformType PlatformType { get; set; }
    public BiPaymentPatternInfo Pay { get; internal set; }
}
