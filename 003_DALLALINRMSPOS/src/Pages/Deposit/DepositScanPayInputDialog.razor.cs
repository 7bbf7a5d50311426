/*
 * Dialog that takes a customer payment code for a deposit, either typed on the on-screen number
 * pad or delivered by a scanner, and passes it to DepositPayInProgressDialog. Scans enter through
 * OnScanReceive and OnScanInput, while Enter and the confirm button go through OnEnter. Both paths
 * end in Submit, which fills ParamModel.BarCode, opens the progress dialog and closes this dialog
 * with its result. The isSubmited flag and the locker semaphore stop a second submission from
 * starting while one is running, and isDisabledEnter makes Enter do nothing while a scan is being
 * handled.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
namespace DALLALIN.RMS.POS.Pages.Deposit;

public class DepositScanPayInputDialog : BaseDialog<DALLALIN.RMS.Models.ViewModels.Deposit.DepositOrderResponseModel>
{
    [Parameter]
    public DALLALIN.RMS.Models.ViewModels.Deposit.DepositOrderCreateModel ParamModel { get; set; }

    /// <summary>
    /// Used here only in the confirm button's label.
    /// </summary>
    [Parameter]
    public decimal PayAmount { get; set; }
    /// <summary>
    /// Two-way bound to the input through Value and ValueChanged, so OnEnter submits whatever is
    /// currently typed.
    /// </summary>
    private string barCode;

    DallalinInput inputComp;

    /// <summary>
    /// Single-slot semaphore taken inside Submit, so at most one submission body runs at a time;
    /// the cleanup delegate passed to Invoke releases it.
    /// </summary>
    private SemaphoreSlim locker = new SemaphoreSlim(1, 1);

    private bool isSubmited = false;
    /// <summary>
    /// True for the whole of OnScanInput, so OnEnter returns early while a scan is being processed.
    /// </summary>
    private bool isDisabledEnter = false;

    /// <summary>
    /// Opts this dialog into scan handling; scanned values arrive through OnScanReceive.
    /// </summary>
    protected override bool HandleScanReceive => true;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Waits briefly before asking for focus, and only on first render; the null check
            // covers an input reference that was not captured.
            await Task.Delay(100);
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }
    }

    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        // InvokeAsync runs the handling on the component's synchronization context, because scan
        // events can arrive outside the render cycle.
        await InvokeAsync(async () =>
        {
            await OnScanInput(scanValue);
        });
    }

    private async Task OnEnter()
    {
        if (isDisabledEnter)
            return;
        await this.Submit(barCode);
    }

    private async Task OnScanInput(string value)
    {
        try
        {
            isDisabledEnter = true;
            // Values shorter than 10 characters are dropped silently, 10 to 15 characters show an
            // error, and 16 or more go to Submit: a 13-digit scan gets the error, while an
            // 18-digit code is submitted.
            if (value.IsNullOrWhiteSpace() || value.Length < 10)
            {
                return;
            }
            var isOk = value.Length >= 16;
            if (!isOk)
            {
                await AlertDialog.ShowErrorMessage("无法识别的付款码");
                return;
            }
            StateHasChanged();
            await Task.Delay(10);
            await this.Submit(value);
        }
        finally
        {
            // Cleared on every exit path, including the early returns, so Enter works again once
            // the scan is handled.
            isDisabledEnter = false;
        }

    }

    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            // Asks the page script whether a text field has focus; if none does, the payment-code
            // input is focused again.
            var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isFoucs)
                await inputComp!.FocusAsync();
        });
    }

    public async Task Submit(string code)
    {
        // Set before Invoke so that a second call arriving before the lock is taken returns at
        // once; only the cleanup delegate clears it.
        if (isSubmited)
            return;
        isSubmited = true;
        await Invoke(async () =>
        {
            await locker.WaitAsync();
            await Task.Delay(50);
            // After the 50 ms pause, returns if the flag was reset in the meantime.
            if (!isSubmited)
                return;
            if (string.IsNullOrWhiteSpace(code))
            {
                await AlertDialog.ShowErrorMessage("请输入付款码！");
                return;
            }
            // The trimmed code must be at least 15 characters; a blank code and a short code get
            // separate messages and leave the dialog open.
            if (code.Trim().Length < 15)
            {
                await AlertDialog.ShowErrorMessage("付款码错误！");
                return;
            }
            ParamModel.BarCode = code;
            var option = new DialogCompOption()
            {
                Title = "",
                Size = Size.Large,
                ComponentParamters = new()
                {
                    { nameof(ParamModel), ParamModel},
                }
            };
            // Waits for the progress dialog, then closes this dialog with whatever response it
            // returned.
            var result = await AlertDialog.ShowDialog<DepositPayInProgressDialog, DALLALIN.RMS.Models.ViewModels.Deposit.DepositOrderResponseModel>(option);
            await this.Close(result);
        },
        null,
        () =>
        {
            // Resetting the flag and releasing the semaphore here lets a later submission run
            // after this one finishes or stops early.
            isSubmited = false;
            locker.Release();
            return Task.CompletedTask;
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "DepositScanPayInputDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddMarkupContent(5, "<div class=\"m-modal__title\">输入顾客付款码</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__close-btn");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__body");
        builder.AddMarkupContent(12, "<div class=\"m-modal-tip m-keyboard-modal__modal-tip\">顾客点击付款页中的条形码，即可获得对应的数字付款码</div>");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-keypad-input m-keyboard-modal__keypad-input");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-keypad-input__content");
        builder.OpenComponent<DallalinInput>(17);
        builder.AddComponentParameter(18, "Class", "m-keypad-input__dallalin-stepper");
        builder.AddComponentParameter(19, "PlaceHolder", "请输入付款码，常见为18位数字");
        builder.AddComponentParameter(20, "IsAutoFocus", true);
        builder.AddComponentParameter(21, "OnEnterAsync", EventCallback.Factory.Create(this, OnEnter));
        builder.AddComponentParameter(22, "KeyBoardType", KeyBoardType.Null);
        builder.AddComponentParameter(23, "InputType", DallalinInput.DallalinInputType.Number);
        builder.AddComponentParameter(24, "ShowClear", true);
        builder.AddComponentParameter(25, "UseInputEvent", true);
        builder.AddComponentParameter(26, "Value", barCode);
        builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => barCode = value));
        // Stores the input so OnAfterRenderAsync and OnBeforSendKey can focus it.
        builder.AddComponentReferenceCapture(28, component => inputComp = (DallalinInput)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenComponent<NumberKeyboardCompForSystem>(29);
        builder.AddComponentParameter(30, "Class", "m-keyboard-modal__keyboard");
        // Receives OnBeforSendKey, which puts focus back on the payment-code input when no text
        // field has it.
        builder.AddComponentParameter(31, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "m-modal__footer");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(36, "button");
        builder.AddAttribute(37, "class", "m-modal__btn m-modal__btn--primary");
        // The confirm button takes the same path as Enter, including the isDisabledEnter check.
        builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEnter));
        builder.AddMarkupContent(39, "确定收款￥");
        builder.AddContent(40, PayAmount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
