/*
 * Dialog for creating or editing a credit customer. On start it loads the saved record when
 * CreditCustomerId is positive; otherwise it keeps the default model. OnSave first checks the
 * chosen check type, either a six-character password entered twice or an SMS code validated for
 * the phone, and then calls the save service. The outcome sets IsModifySuccess, which Close turns
 * into Yes or No. Sending an SMS code starts a one-second timer countdown, and the timer field is
 * shared by StartCountdown, StopCountdown and DisposeAsync.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services.Credit;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using Timer = System.Timers.Timer;
using System.Timers;

namespace DALLALIN.RMS.POS.Pages.Credit;

/// <summary>
/// 挂账客户新增修改视图
/// </summary>
public partial class CreditCustomerCreateDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// These defaults apply only when creating; OnSearch replaces the whole object when editing.
    /// </summary>
    private CreditCustomerSaveModel SaveModel { get; set; } = new CreditCustomerSaveModel()
    {
        CheckType = CreditCheckType.数字密码,
        CustomerType = CreditCustomerType.个人
    };

    private List<SelectedItem> TypeSelectItems = [
        new SelectedItem() { Text = "个人", Value = 1.ToString() },
        new SelectedItem() { Text = "企业", Value = 2.ToString() },
    ];

    /// <summary>
    /// These inputs stay outside SaveModel. Only passWord is copied into SaveModel.Password, and
    /// only after OnSave validates it.
    /// </summary>
    private string passWord;
    private string confirmPassWord;
    private string smsCode;

    /// <summary>
    /// Starting value of RemainingSeconds for each countdown, for example 60 one-second ticks.
    /// </summary>
    public int CountdownSeconds { get; set; } = 60;

    private Timer _timer;

    [Parameter]
    public long CreditCustomerId { get; set; }

    /// <summary>
    /// Set by OnSave and read by Close to choose the DialogResult.
    /// </summary>
    private bool IsModifySuccess { get; set; }

    private int RemainingSeconds { get; set; }
    /// <summary>
    /// True while a countdown runs; StopCountdown clears it.
    /// </summary>
    private bool IsSendSMSCode { get; set; } = false;

    /// <summary>
    /// Errors from stopping or disposing the timer are swallowed so base disposal still runs.
    /// </summary>
    public override ValueTask DisposeAsync()
    {
        try
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }
        catch
        {
        }
        return base.DisposeAsync();
    }

    protected override async Task OnInitializedAsync()
    {
        await OnSearch();
        await base.OnInitializedAsync();
    }

    private async Task OnCheckTypeChange(CreditCheckType checkType)
    {
        SaveModel.CheckType = checkType;
        await Task.CompletedTask;
    }

    private async Task OnSearch()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // A zero or negative id means create, so SaveModel keeps its defaults.
            if (CreditCustomerId > 0)
            {
                SaveModel = await new CreditApi().GetCreditCustomerSaveInfoAsync(CreditCustomerId);
            }
        });
    }

    private async Task OnSendSmsCheckCode()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            if (!await new SmsSendApi().SendMemberVerifyCode(0, SaveModel.Phone))
            {
                await AlertDialog.ShowErrorMessage("发送短信验证码失败");
                return;
            }

            //发送成功=》开始倒计时
            StartCountdown();
        });
    }

    private async Task OnSave()
    {
        // When IsCheck is false, no password or SMS check runs and saving goes straight ahead.
        if (SaveModel.IsCheck)
        {
            if (SaveModel.CheckType == CreditCheckType.数字密码)
            {
                // Only the length is checked: "12345" is rejected, but six letters would pass.
                if (string.IsNullOrWhiteSpace(passWord) || passWord.Length != 6)
                {
                    await AlertDialog.ShowErrorMessage("请输入6位数密码");
                    return;
                }

                if (passWord != confirmPassWord)
                {
                    await AlertDialog.ShowErrorMessage("两次输入的密码不一致");
                    return;
                }
                SaveModel.Password = passWord;
            }

            if (SaveModel.CheckType == CreditCheckType.短信验证码)
            {
                // The SMS code is verified remotely against SaveModel.Phone before the save
                // starts.
                if (!await new SmsSendApi().ValidMemberVerifyCode(SaveModel.Phone, smsCode))
                {
                    await AlertDialog.ShowErrorMessage("短信验证失败");
                    return;
                }
            }
        }

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The save counts as successful only when the returned value is greater than zero.
            if (await new CreditService().CreditCustomerSaveAsync(SaveModel) > 0)
            {
                IsModifySuccess = true;
                await AlertDialog.ShowInfoMessage("保存会员成功");
                await Close();
            }
            else
            {
                IsModifySuccess = false;
                await AlertDialog.ShowErrorMessage("保存会员失败");
            }
        });
    }

    public override async Task Close()
    {
        await Close(IsModifySuccess ? DialogResult.Yes : DialogResult.No);
    }
    private void StartCountdown()
    {
        IsSendSMSCode = true;
        RemainingSeconds = CountdownSeconds;
        // Any earlier timer is stopped before a new one replaces it.
        _timer?.Stop();
        _timer = null;
        _timer = new Timer(1000);
        _timer.Elapsed += OnTimerElapsed;
        _timer.AutoReset = true;
        _timer.Start();
    }

    /// <summary>
    /// Runs on a timer thread, so the re-render goes through InvokeAsync. Starting from 60, the
    /// sixtieth tick brings RemainingSeconds to 0 and ends the countdown.
    /// </summary>
    private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        RemainingSeconds--;
        await InvokeAsync(StateHasChanged);

        if (RemainingSeconds <= 0)
        {
            StopCountdown();
        }
    }
    private void StopCountdown()
    {
        if (_timer != null)
        {
            _timer.Stop();
            // The handler is detached before disposal, so the timer no longer calls back into this
            // dialog.
            _timer.Elapsed -= OnTimerElapsed;
            _timer.Dispose();
            _timer = null;
        }
        IsSendSMSCode = false;
        RemainingSeconds = 0;
        InvokeAsync(StateHasChanged);
    }
}
