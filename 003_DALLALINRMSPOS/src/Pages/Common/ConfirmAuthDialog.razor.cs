/*
 * Shows a modal that identifies a staff member, either by staff number and password or by a
 * scanned staff card, and then either hands back a login result or checks that person's right to
 * one operation. With no CurrentOperation the dialog closes with the LoginInfo of any enabled
 * staff member who passes. With an operation set, VerifyPower and the optional
 * CheckOtherPermission callback decide the result, and LocalData.AuthStaffId is set or reset to
 * match. The chosen login mode lives in the device's cached local config and is saved back on
 * every switch, so the next dialog on that device opens in the same mode. Both entry paths, Submit
 * for the form and OnScanReceive for the card, end in CheckAuth.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using SqlSugar;

namespace DALLALIN.RMS.POS.Pages.Common;

public class ConfirmAuthDialog : BaseDialog<LoginInfo>
{
    /// <summary>
    /// Staff number from the account form, updated by the input's change event; Submit looks it up
    /// against StaffSerial.
    /// </summary>
    private string workerNo;

    /// <summary>
    /// Plain text typed by the user; Submit only compares its MD5 against the staff record's stored
    /// LoginPassword.
    /// </summary>
    private string password;
        
    /// <summary>
    /// 默认的登录方式
    /// 1账号 2刷卡
    /// </summary>
    private int defaultLoginType = 1;
        
    /// <summary>
    /// 当前用户有没有刷卡号
    /// </summary>
    private bool existsCardNoStaff = false;

    /// <summary>
    /// Blocks a second card check while one is running; the callback passed to
    /// InvokeInLoadingWithLoadingTimer after the loading text clears it.
    /// </summary>
    private bool isChecking = false;
        
    /// <summary>
    /// 当前的操作，如果不传则表示登录，传入了则表示授权
    /// </summary>
    [Parameter]
    public PosOperateType? CurrentOperation { get; set; } = null;
        
    /// <summary>
    /// 描述文本
    /// </summary>
    [Parameter]
    public string Msg { get; set; }

    /// <summary>
    /// Extra check run only in authorization mode, after VerifyPower succeeds and only for
    /// non-super-admins; a non-blank returned string is shown as the error and keeps the dialog
    /// open.
    /// </summary>
    [Parameter]
    public Func<LoginInfo, Task<string>>? CheckOtherPermission { set; get; } = null;
        
    /// <summary>
    /// 处理扫码
    /// </summary>
    protected override bool HandleScanReceive => true;
        
    /// <summary>
    /// 窗体释放
    /// </summary>
    /// <returns></returns>
    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
    }
        
    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            // A staff member counts as having a card only when StaffCard, trimmed, is at least 2
            // characters, the same minimum OnScanReceive applies to scans.
            existsCardNoStaff = DataCache.Instance.Staffs.Any(t => !t.StaffCard.IsNullOrWhiteSpace() && t.StaffCard.Trim().Length >= 2);
            var c = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            defaultLoginType = c.DefaultLoginType;
            // Falls back to the account form when no card exists or the stored mode is unset.
            // Example: stored mode 2 with no card staff becomes 1 and is saved, so the card form
            // never appears without a card tab to leave it.
            if (!existsCardNoStaff || defaultLoginType <= 0)
            {
                defaultLoginType = c.DefaultLoginType = 1;
                // Only the DefaultLoginType field name is passed, so only that setting is named
                // for saving.
                await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), c, new[] { "DefaultLoginType" });
            }
        });
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 切换到页面登录
    /// </summary>
    /// <returns></returns>
    private async Task ToPasswordLogin()
    {
        await Invoke(async () =>
        {
            // Writes the cached config object itself as well as the field, so later reads of the
            // local config see the new mode before or without a reload.
            var c = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            defaultLoginType = c.DefaultLoginType = 1;
            await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), c, new[] { "DefaultLoginType" });
        });
    }
        
    /// <summary>
    /// 切换到刷卡登录
    /// </summary>
    /// <returns></returns>
    private async Task ToCardNumberLogin()
    {
        await Invoke(async () => {
            var c = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            // Same as the password switch, but sets mode 2; the tab calling this is rendered only
            // when existsCardNoStaff is true.
            defaultLoginType = c.DefaultLoginType = 2;
            await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), c, new[] { "DefaultLoginType" });
        });
    }
        
    /// <summary>
    /// 接收到条码扫描
    /// </summary>
    /// <param name="scanValue"></param>
    /// <returns></returns>
    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        // Scans shorter than 2 characters can never match a card under the rule used in
        // OnInitializedAsync, so they are dropped here.
        if (scanValue.IsNullOrWhiteSpace() || scanValue.Length < 2)
        {
            return;
        }
        // Scans are ignored on the account form, so a scanner firing while someone types a staff
        // number does not log anyone in.
        if (!existsCardNoStaff || defaultLoginType != 2)
        {
            return;
        }
        await OnIdCardInput(scanValue);
    }
       
    private async Task OnIdCardInput(string value)
    {
        if (isChecking)
        {
            return;
        }
        // Set before the loading call starts, so a scan arriving during the lookup returns at the
        // check above.
        isChecking = true;
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            if (value.IsNullOrWhiteSpace() || value.Length < 2)
            {
                return;
            }
            // Exact, case-sensitive match against the untrimmed StaffCard, even though the card
            // count at start-up trims.
            var staff = DataCache.Instance.Staffs.Find(t => t.StaffCard == value);
            if (staff == null)
            {
                await AlertDialog.ShowErrorMessage("该员工卡不存在！");
                return;
            }
            if (staff.IsEnable == 0)
            {
                await AlertDialog.ShowErrorMessage("该员工已停用！");
                return;
            }
            // The card path never asks for a password; CheckAuth signs in with the stored hash.
            await CheckAuth(staff);
        }, "验证中，请稍候...", null, () =>
        {
            isChecking = false;
            return Task.CompletedTask;
        }, 200);
    }

    public override async Task Submit()
    {
        await Invoke(async () =>
        {
            // In card mode the confirm button is not rendered, but the number keyboard is gone
            // too, so this only guards direct calls.
            if (defaultLoginType == 2)
            {
                return;
            }
            // Staff number is checked before the password, so with both blank only the staff
            // number message is raised.
            ThrowMsgExIF(workerNo.IsNullOrWhiteSpace(), "工号不能为空");
            ThrowMsgExIF(password.IsNullOrWhiteSpace(), "密码不能为空");
            await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    var staff = DataCache.Instance.Staffs.Find(t => t.StaffSerial == workerNo);
                    if (staff==null)
                    {
                        await AlertDialog.ShowErrorMessage("用户编号错误！");
                        return;
                    }
                    if (staff.IsEnable == 0)
                    {
                        await AlertDialog.ShowErrorMessage("该员工已停用！");
                        return;
                    }
                    // The comparison ignores case, so an upper- or lower-case hex hash stored in
                    // LoginPassword matches either way.
                    if (!SecurityUtil.ConvertToMD5(password).Equals(staff.LoginPassword, StringComparison.OrdinalIgnoreCase))
                    {
                        await AlertDialog.ShowErrorMessage("密码错误！");
                        return;
                    }
                    await CheckAuth(staff);
                });
        });
    }

    private async Task CheckAuth(BiStaffInfo staff)
    {
        // Both paths pass the staff's stored LoginPassword hash rather than what was typed, so by
        // this point the staff member is already trusted.
        var loginInfo = new AccountService().AccountLogin(staff.StaffSerial, staff.LoginPassword, true);
        // Login mode: no permission check, and AuthStaffId is left untouched.
        if (CurrentOperation == null)
        {
            //授权登录，不需要拥有特定权限，登录即可
            await Close(loginInfo);
            return;
        }
        // Only Success and Fail are handled; any other status leaves the dialog open with no
        // message and AuthStaffId unchanged.
        var verify = VerifyPower(CurrentOperation.Value, loginInfo);
        if (verify == VerifyPowerStatus.Success)
        {
            if (!loginInfo.IsSupperAdmin && CheckOtherPermission != null)
            {
                var msg = await CheckOtherPermission(loginInfo);
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    // Reset to 0 before the message so no earlier authorization stays recorded
                    // after a refusal.
                    LocalData.AuthStaffId = 0;
                    await AlertDialog.ShowErrorMessage(msg);
                    return;
                }
            }
            // Set before Close so the caller can read the authorizing staff id once the dialog
            // result arrives.
            LocalData.AuthStaffId = loginInfo.StaffId;
            await Close(loginInfo);
        }
        else if (verify == VerifyPowerStatus.Fail)
        {
            // Example: a clerk without the right for the current operation gets that operation's
            // description in the error, and AuthStaffId is 0.
            LocalData.AuthStaffId = 0;
            await AlertDialog.ShowErrorMessage($"该用户没有[{CurrentOperation.Value.GetDescription()}]权限！");
        }
    }

    /// <summary>
    /// The title and both tab labels read "登录" when CurrentOperation is null and "授权" otherwise.
    /// The content area draws the account form for mode 1, the card image for mode 2, and nothing
    /// for any other value.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal auth-modal");
        builder.AddAttribute(2, "data-flag", "ConfirmAuthDialog");
        builder.AddAttribute(3, "b-587whuc76w");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, "b-587whuc76w");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, "b-587whuc76w");
        builder.AddContent(10, CurrentOperation == null ? "登录" : "授权");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n        ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-modal__close-btn");
        // The header close button calls Close without a LoginInfo, unlike the Cancel buttons
        // below, which close with an explicit null.
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(15, "b-587whuc76w");
        builder.AddMarkupContent(16, "<i class=\"iconfont icon-modal-close\" b-587whuc76w></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, "\n    ");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__body");
        builder.AddAttribute(20, "b-587whuc76w");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "m-modal-tip auth-modal__tip");
        builder.AddAttribute(23, "b-587whuc76w");
        builder.AddContent(24, Msg);
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n\n        ");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "modal-body__content");
        builder.AddAttribute(28, "b-587whuc76w");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "auth-login__tabs");
        builder.AddAttribute(31, "b-587whuc76w");
        builder.OpenElement(32, "div");
        // Tab highlighting follows defaultLoginType, so it re-renders as soon as ToPasswordLogin
        // or ToCardNumberLogin changes it.
        builder.AddAttribute(33, "class", "auth-login__tab " + (defaultLoginType == 1 ? "auth-login__tab--active" : ""));
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToPasswordLogin));
        builder.AddAttribute(35, "b-587whuc76w");
        builder.AddMarkupContent(36, "账号");
        builder.AddContent(37, CurrentOperation == null ? "登录" : "授权");
        builder.CloseElement();
        if (existsCardNoStaff)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "auth-login__tab " + (defaultLoginType == 2 ? "auth-login__tab--active" : ""));
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToCardNumberLogin));
            builder.AddAttribute(41, "b-587whuc76w");
            builder.AddMarkupContent(42, "刷卡");
            builder.AddContent(43, CurrentOperation == null ? "登录" : "授权");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(44, "\n            ");

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "auth-login__content");
        builder.AddAttribute(47, "b-587whuc76w");
        if (defaultLoginType == 1)
        {
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "auth-form");
            builder.AddAttribute(50, "b-587whuc76w");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "auth-form__item");
            builder.AddAttribute(53, "b-587whuc76w");
            builder.AddMarkupContent(54, "<div class=\"auth-form__label\" b-587whuc76w>工号</div>\n                            ");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "auth-form__control");
            builder.AddAttribute(57, "b-587whuc76w");
            builder.OpenElement(58, "input");
            builder.AddAttribute(59, "class", "auth-form__input");
            builder.AddAttribute(60, "placeholder", "请输入工号");
            builder.AddAttribute(61, "tabindex", "0");
            builder.AddAttribute(62, "value", BindConverter.FormatValue(workerNo));
            // The binder runs on the change event, so workerNo is updated when the input commits
            // its value, not on every key.
            builder.AddAttribute(63, "onchange", EventCallback.Factory.CreateBinder(this, value => workerNo = value, workerNo));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(64, "b-587whuc76w");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(65, "\n                        ");

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "auth-form__item");
            builder.AddAttribute(68, "b-587whuc76w");
            builder.AddMarkupContent(69, "<div class=\"auth-form__label\" b-587whuc76w>密码</div>\n                            ");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "auth-form__control");
            builder.AddAttribute(72, "b-587whuc76w");
            builder.OpenElement(73, "input");
            builder.AddAttribute(74, "class", "auth-form__input");
            builder.AddAttribute(75, "type", "password");
            builder.AddAttribute(76, "placeholder", "请输入密码");
            builder.AddAttribute(77, "tabindex", "1");
            builder.AddAttribute(78, "value", BindConverter.FormatValue(password));
            builder.AddAttribute(79, "onchange", EventCallback.Factory.CreateBinder(this, value => password = value, password));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(80, "b-587whuc76w");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n\n                        ");

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "auth-form__btns m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(84, "b-587whuc76w");
            builder.OpenElement(85, "button");
            builder.AddAttribute(86, "class", "m-modal__btn m-modal__btn--default");
            // Cancel returns a null LoginInfo, which callers get as the dialog result.
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close((LoginInfo)null)));
            builder.AddAttribute(88, "b-587whuc76w");
            builder.AddMarkupContent(89, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(90, "\n                            ");
            builder.OpenElement(91, "button");
            builder.AddAttribute(92, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(94, "b-587whuc76w");
            builder.AddMarkupContent(95, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(96, "\n\n                        ");

            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "auth-form__keyboard");
            builder.AddAttribute(99, "b-587whuc76w");
            builder.OpenComponent<NumberKeyboardCompForSystem>(100);
            // Enter on the on-screen number keyboard runs the same Submit as the confirm button.
            builder.AddComponentParameter(101, "OnEnter", EventCallback.Factory.Create(this, Submit));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
        else if (defaultLoginType == 2)
        {
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "auth-form");
            builder.AddAttribute(104, "b-587whuc76w");
            // The card form has no input; a card number arrives only through OnScanReceive.
            builder.AddMarkupContent(105, "<div class=\"auth-form__card\" b-587whuc76w><img class=\"auth-form__card-img\" src=\"images/login/swipe_card.png\" b-587whuc76w></div>\n                        ");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "auth-form__btns m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(108, "b-587whuc76w");
            builder.OpenElement(109, "button");
            builder.AddAttribute(110, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Close((LoginInfo)null)));
            builder.AddAttribute(112, "b-587whuc76w");
            builder.AddMarkupContent(113, "取消");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
