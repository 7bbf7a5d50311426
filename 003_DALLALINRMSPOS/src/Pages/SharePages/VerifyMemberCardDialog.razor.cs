/*
 * Shows a modal that verifies a member card either by its card password or by an SMS code sent to
 * the card's mobile number, and closes with DialogResult.Yes once the backend accepts the entry.
 * The Enable flags decide which tabs appear and which one starts selected. The selected mode,
 * currentVerifyType, drives the hand-written render tree, the input shown, the tip and what Submit
 * checks. Sending an SMS starts a one-second timer that counts leftTime down from 60 and hides the
 * send button until zero, while an on-screen number keyboard types into the current input,
 * focusing it first when needed.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

using System.Timers;

using Timer = System.Timers.Timer;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// Has no template: BuildRenderTree is overridden directly, so markup changes belong in the Render
/// helpers below.
/// </summary>
public class VerifyMemberCardDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added as a valueless attribute to every element and inline markup string this dialog
    /// renders; new markup needs it too to be matched by styles keyed on this attribute.
    /// </summary>
    private const string CssScope = "b-nd3jdywrtf";

    /// <summary>
    /// Read for CardId, Mobile, EncodeMobile and IsEmptyPwd; it must be set before rendering
    /// because HasValidMobile and RenderTip read it directly.
    /// </summary>
    [Parameter] public CardDetailVModel Card { get; set; }

    /// <summary>
    /// Adds the SMS tab; it becomes the initial mode only when EnablePassword is false.
    /// </summary>
    [Parameter] public bool EnableSMS { get; set; } = false;

    /// <summary>
    /// Adds the password tab and takes precedence as the initial mode when both flags are true.
    /// </summary>
    [Parameter] public bool EnablePassword { get; set; } = false;

    /// <summary>
    /// 1 means card password, 2 means SMS code; it stays 1 when neither flag is set, so the
    /// password input shows with no tab.
    /// </summary>
    private int currentVerifyType = 1;

    /// <summary>
    /// Set by reference capture in RenderInputArea; null until the matching input has rendered.
    /// </summary>
    private DallalinInput verifyCodeComp;
    private DallalinInput passwordComp;

    private string verifyCode;
    private string password;

    /// <summary>
    /// Seconds before another SMS may be sent; above zero it replaces the send button with the
    /// countdown and makes SendVerifySMS return early.
    /// </summary>
    private int leftTime = 0;

    /// <summary>
    /// Ticks every second during the countdown; OnTimerElapsed stops and clears it at zero, and
    /// DisposeAsync stops it if the dialog closes first.
    /// </summary>
    private Timer _timer;

    /// <summary>
    /// 当前选中的输入框
    /// </summary>
    private DallalinInput inputComp => currentVerifyType == 1 ? passwordComp : verifyCodeComp;

    /// <summary>
    /// 是否可以点击提交按钮
    /// </summary>
    private bool DisabledSubmit => currentVerifyType == 1 ? password.IsNullOrEmpty() : verifyCode.IsNullOrWhiteSpace();

    /// <summary>
    /// 会员卡是否填写了有效的手机号码
    /// </summary>
    private bool HasValidMobile => !Card.Mobile.IsNullOrWhiteSpace() && Card.Mobile.Length == 11;

    /// <summary>
    /// Errors while stopping the timer are swallowed so the base disposal still runs.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        try
        {
            if (_timer is not null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }
        catch
        {
        }


        await base.DisposeAsync();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // 有卡密码，则默认使用卡密码验证
        if (EnablePassword)
        {
            currentVerifyType = 1;
        }
        // 没有卡密码，则默认使用短信验证
        else if (EnableSMS)
        {
            currentVerifyType = 2;
        }
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Waits 100 ms after the first render before selecting the current input's text;
            // inputComp is checked because the reference may still be unset.
            await Task.Delay(100);
            if (inputComp is not null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }


    private async Task SendVerifySMS()
    {
        // During a countdown the send button is not rendered, and this guard also ignores any call
        // that still arrives.
        if (leftTime > 0)
        {
            return;
        }

        StateHasChanged();
        await Task.Delay(200);


        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // leftTime is set only after SendMemberVerifyCode returns, so if that call throws no
            // countdown starts and the send button stays available.
            await new SmsSendApi().SendMemberVerifyCode(Card.CardId, Card.Mobile);

            // 设置按钮为 60s 后可重新发送
            leftTime = 60;
            StateHasChanged();
            // The timer starts after leftTime is 60, so the first tick shows 59.
            StartSmsTimer();
        }, loadingMsg: "短信发送中...");
    }


    private void StartSmsTimer()
    {
        // Stops any earlier timer before building a new one so it no longer decrements leftTime
        // alongside the new one.
        _timer?.Stop();
        _timer = null;

        _timer = new Timer(1000);
        _timer.Elapsed += OnTimerElapsed;
        _timer.AutoReset = true;
        _timer.Start();
    }


    /// <summary>
    /// Runs off the render thread each second. Starting at 60, the 60th tick brings leftTime to 0,
    /// which stops the timer; InvokeAsync then marshals the re-render onto the component's
    /// dispatcher, after which RenderSmsSender shows the send button again.
    /// </summary>
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        leftTime--;
        if (leftTime == 0)
        {
            _timer?.Stop();
            _timer = null;
        }

        InvokeAsync(StateHasChanged);
    }


    /// <summary>
    /// Passed to the number keyboard as BeforSendKey; it asks the JS function isTextFoucs whether a
    /// text field has focus and focuses the current input when the answer is false.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            // 如果当前输入框没有聚焦，则聚焦
            if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
            {
                await inputComp.FocusAsync();
            }
        });
    }


    /// <summary>
    /// Called by the confirm button and by Enter in either input. An empty entry only shows an
    /// error; otherwise the backend check closes the dialog with DialogResult.Yes on success, or
    /// shows an error and leaves the dialog open for another try.
    /// </summary>
    public override async Task Submit()
    {
        if (currentVerifyType == 1)
        {
            if (password.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请输入密码");
                return;
            }

            // Only the result of PasswrodEncrypt with the shop's MerchantCode is passed to
            // VerifyCardPwd, not the typed text.
            string encPwd = SHA256Util.PasswrodEncrypt(password, ShopConfig.Instance.MerchantCode);

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // 后端验证提交的密码
                bool isValidPwd =
                    await new MemberApi().VerifyCardPwd(Card.CardId, encPwd);

                if (isValidPwd)
                {
                    // 验证卡密码成功
                    await Close(DialogResult.Yes);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("密码错误");
                }
            }, "验证中...");
        }
        else if (currentVerifyType == 2)
        {
            // DisabledSubmit treats a whitespace-only code as empty, but this check lets it
            // through to the backend.
            if (verifyCode.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请输入验证码");
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // 后端验证提交的验证码
                bool valid = await new SmsSendApi().ValidMemberVerifyCode(Card.Mobile, verifyCode);

                if (valid)
                {
                    await Close(DialogResult.Yes);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("验证码错误");
                }
            }, "验证中...");
        }
    }


    /// <summary>
    /// Sequence numbers are fixed per source position and each helper uses its own range: 0-3 root,
    /// 10-18 header, 20-22 and 40-48 body, 23-35 tabs, 50-78 inputs, 80-99 SMS sender, 100-109 tip,
    /// 120-122 keyboard, 130-146 footer. Blazor diffs by them, so new frames need unused constant
    /// numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "VerifyMemberCardDialog");
        builder.AddAttribute(3, CssScope);

        RenderHeader(builder);
        RenderBody(builder);
        RenderFooter(builder);

        builder.CloseElement();
    }


    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__header");
        builder.AddAttribute(12, CssScope);
        builder.AddMarkupContent(13, $"<div class=\"m-modal__title\" {CssScope}>会员验证</div>");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__close-btn");
        // Calls Close with no result, the same as the cancel button in the footer.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(17, CssScope);
        builder.AddMarkupContent(18, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();

        builder.CloseElement();
    }


    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-modal__body");
        builder.AddAttribute(22, CssScope);

        RenderVerifyTabs(builder);

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "vali-fill");
        builder.AddAttribute(42, CssScope);

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "vali-fill__main");
        builder.AddAttribute(45, CssScope);

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "vali-content");
        builder.AddAttribute(48, CssScope);

        RenderInputArea(builder);

        // 手机号码有效时才显示发送验证码按钮
        if (currentVerifyType == 2 && HasValidMobile)
        {
            RenderSmsSender(builder);
        }

        builder.CloseElement();
        builder.CloseElement();

        RenderTip(builder);

        builder.CloseElement();

        // The keyboard sits outside vali-fill and gets OnBeforSendKey so its keys reach the
        // current input.
        builder.OpenComponent<NumberKeyboardCompForSystem>(120);
        builder.AddComponentParameter(121, "Class", "m-keyboard-modal__keyboard");
        builder.AddComponentParameter(122, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();

        builder.CloseElement();
    }


    private void RenderVerifyTabs(RenderTreeBuilder builder)
    {
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "vali-tab");
        builder.AddAttribute(25, CssScope);

        // Each tab renders only when its flag is set. A click sets currentVerifyType, and the
        // EventCallback bound to this component re-renders, swapping the input, tip and SMS
        // sender.
        if (EnablePassword)
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "vali-tab__item " + (currentVerifyType == 1 ? "selected" : ""));
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => currentVerifyType = 1));
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, "卡密码校验");
            builder.CloseElement();
        }

        if (EnableSMS)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "vali-tab__item " + (currentVerifyType == 2 ? "selected" : ""));
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => currentVerifyType = 2));
            builder.AddAttribute(34, CssScope);
            builder.AddMarkupContent(35, "短信校验");
            builder.CloseElement();
        }

        builder.CloseElement();
    }


    private void RenderInputArea(RenderTreeBuilder builder)
    {
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "vali-content__left");
        builder.AddAttribute(52, CssScope);

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "m-keypad-input fill-input");
        builder.AddAttribute(55, CssScope);

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "m-keypad-input__content");
        builder.AddAttribute(58, CssScope);

        // 卡密码输入框
        if (currentVerifyType == 1)
        {
            // Only one input exists at a time. Switching mode removes the other input, but its
            // value survives in password or verifyCode and is passed back as Value when the user
            // returns to that mode.
            builder.OpenComponent<DallalinInput>(60);
            builder.AddComponentParameter(61, "Class", "m-keypad-input__dallalin-input");
            builder.AddComponentParameter(62, "InputType", DallalinInput.DallalinInputType.Text);
            builder.AddComponentParameter(63, "UseInputEvent", true);
            builder.AddComponentParameter(64, "OnEnterAsync", EventCallback.Factory.Create(this, Submit));
            builder.AddComponentParameter(65, "ShowClear", true);
            builder.AddComponentParameter(66, "IsPassword", true);
            builder.AddComponentParameter(67, "Value", password);
            builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => password = value));
            // Refreshes passwordComp on each render; inputComp returns it in password mode.
            builder.AddComponentReferenceCapture(69, comp => passwordComp = (DallalinInput)comp);
            builder.CloseComponent();
        }

        // 短信验证码输入框
        if (currentVerifyType == 2)
        {
            // The SMS code input uses the Number type and is not masked.
            builder.OpenComponent<DallalinInput>(70);
            builder.AddComponentParameter(71, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(72, "InputType", DallalinInput.DallalinInputType.Number);
            builder.AddComponentParameter(73, "UseInputEvent", true);
            builder.AddComponentParameter(74, "OnEnterAsync", EventCallback.Factory.Create(this, Submit));
            builder.AddComponentParameter(75, "ShowClear", true);
            builder.AddComponentParameter(76, "Value", verifyCode);
            builder.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => verifyCode = value));
            builder.AddComponentReferenceCapture(78, comp => verifyCodeComp = (DallalinInput)comp);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }


    private void RenderSmsSender(RenderTreeBuilder builder)
    {
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "vali-content__right");
        builder.AddAttribute(82, CssScope);

        // The countdown branch has no click handler, so no SMS can be requested until leftTime
        // reaches 0.
        if (leftTime > 0)
        {
            // 倒计时中，显示剩余秒数
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "send-verify-SMS");
            builder.AddAttribute(85, CssScope);
            builder.AddMarkupContent(86, $"<div class=\"send-verify-SMS__label\" {CssScope}>验证码已发送</div>");

            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "send-verify-SMS__desc");
            builder.AddAttribute(89, CssScope);
            builder.OpenElement(90, "span");
            builder.AddAttribute(91, CssScope);
            // leftTime is rendered as text, so 42 shows as 42s.
            builder.AddContent(92, leftTime);
            builder.AddContent(93, "s");
            builder.CloseElement();
            builder.AddMarkupContent(94, $"<span {CssScope}>后可重新发送</span>");
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "send-verify-SMS");
            builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendVerifySMS));
            builder.AddAttribute(98, CssScope);
            builder.AddMarkupContent(99, $"<div class=\"send-verify-SMS__label\" {CssScope}>发送验证码</div>");
            builder.CloseElement();
        }

        builder.CloseElement();
    }


    private void RenderTip(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "vali-fill__tip");
        builder.AddAttribute(102, CssScope);

        // The password-mode warning appears when the card has no password set; the input stays
        // enabled.
        if (currentVerifyType == 1 && Card.IsEmptyPwd)
        {
            builder.AddMarkupContent(103, $"<span class=\"vali-fill__tip-text vali-fill__tip-text--color-warning\" {CssScope}>当前会员卡未设置密码，请先设置</span>");
        }

        if (currentVerifyType == 2)
        {
            // Without a valid 11-character mobile number this warning shows, and RenderBody also
            // omits the send button.
            if (!HasValidMobile)
            {
                builder.AddMarkupContent(104, $"<span class=\"vali-fill__tip-text vali-fill__tip-text--color-warning\" {CssScope}>该会员卡未填写手机号码，无法发送验证码</span>");
            }
            else
            {
                builder.OpenElement(105, "span");
                builder.AddAttribute(106, "class", "vali-fill__tip-text");
                builder.AddAttribute(107, CssScope);
                builder.AddMarkupContent(108, "接收验证码的手机号码为");
                // Shows EncodeMobile rather than the raw Mobile value.
                builder.AddContent(109, Card.EncodeMobile);
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }


    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(130, "div");
        builder.AddAttribute(131, "class", "m-modal__footer");
        builder.AddAttribute(132, CssScope);

        builder.OpenElement(133, "div");
        builder.AddAttribute(134, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(135, CssScope);

        builder.OpenElement(136, "button");
        builder.AddAttribute(137, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(139, CssScope);
        builder.AddMarkupContent(140, "取消");
        builder.CloseElement();

        builder.OpenComponent<Button>(141);
        builder.AddComponentParameter(142, "class", "m-modal__btn m-modal__btn--primary");
        // IsDisabled is re-evaluated on every render. It is true when the password is empty in
        // password mode, or when the code is empty or whitespace-only in SMS mode; the
        // ValueChanged callbacks trigger those renders.
        builder.AddComponentParameter(143, "IsDisabled", DisabledSubmit);
        builder.AddComponentParameter(144, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddComponentParameter(145, "ChildContent", new RenderFragment(content => content.AddMarkupContent(146, "确定")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
