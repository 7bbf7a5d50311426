/*
 * Runs a member lookup dialog that finds a card from typed text or an IC card read, loads the card
 * detail, checks the password when required, and closes with a MemberLoginDialogResult. Both paths
 * go through SearchCard, which tags the result with how the member was entered. On open and on
 * dispose it broadcasts true and then false on the guide-screen event, and it rebroadcasts the
 * search text on every input change.
 */
using System;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.SharePages;


public partial class MemberLoginDialog : BaseDialog<MemberLoginDialogResult>
{
    string placeHolder = "手机号/手机后4位/会员卡号";
    string searchText = "";
    private DallalinInput inputComp;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        MsgEvent.Send("MEMBER_LOGIN_GUIDE_SCREEN_EVENT", true);
    }

    public override async Task Submit()
    {
        await SearchCard(searchText);
    }

    private async Task SearchCard(string keyword, MemberLoginType loginType = MemberLoginType.Input)
    {
        // A null result leaves the dialog open so the user can retry.
        var card = await UIHelper.SearchMember(keyword, AlertDialog, DataCache.Instance.MemberConfig?.IsUnregisterShowGuide ?? false);
        if (card == null)
            return;

        // A card with no positive CardId skips the detail lookup and closes with only the mobile
        // number and HasCheckCardPwd set to true.
        if (card.CardId > 0)
        {
            var detail = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                return await new MemberApi().GetMemberCardById(card.CardId);
            }, "加载中，请稍候...");
            // If the detail lookup returns null, nothing closes and the dialog stays open.
            if (detail != null)
            {
                var needVerifyPwd = false;
                var hasCheckCardPwd = false;
                // loginType takes part in this decision, so a CPU card read can need a different
                // check than typed input.
                var needVerify = ConsumptionService.IsLoginNeedPassword(detail, loginType, out needVerifyPwd);
                if (needVerify)
                {
                    // If the password prompt fails, the dialog still closes with HasCheckCardPwd
                    // false, so the caller must check that flag before trusting the login.
                    if (!needVerifyPwd || await UIHelper.VerifyMemberLogin(AlertDialog, detail))
                    {
                        hasCheckCardPwd = true;
                    }
                    await Close(new MemberLoginDialogResult { MemberFrom = loginType, CardDetail = detail, HasCheckCardPwd = hasCheckCardPwd });
                }
                else
                {
                    // When no check is needed, HasCheckCardPwd stays false.
                    await Close(new MemberLoginDialogResult { MemberFrom = loginType, CardDetail = detail, HasCheckCardPwd = hasCheckCardPwd });
                }
            }
        }
        else
        {
            //未关注公众号的
            await Close(new MemberLoginDialogResult { MemberFrom = loginType, CardDetail = new CardDetailVModel { Mobile = card.Mobile }, HasCheckCardPwd = true });
        }

    }

    private async Task ReaderICCard()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // An empty card number with a non-empty error shows the device error; if both are
            // empty, a generic read failure is shown.
            var card = ICCardDeviceHelper.Reader(out var error);
            if (!card.IsNullOrWhiteSpace())
            {
                // Tagging the read as CPU lets SearchCard apply the card-read password rule.
                await SearchCard(card, MemberLoginType.CPU);
            }
            else if (!error.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage(error);
            }
            else
            {
                await AlertDialog.ShowErrorMessage("读卡错误,未读取到卡号");
            }
        }, "读卡中...");
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Waits 100 ms after the first render, then selects the input text so new typing
            // replaces the placeholder value.
            await Task.Delay(100);
            //设置全选文本
            if (inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    private async Task CreateMember()
    {
        // CardId 0 with an empty mobile signals a request to register a new member, and
        // HasCheckCardPwd keeps its default of false.
        await Close(new MemberLoginDialogResult
        {
            CardDetail = new CardDetailVModel
            {
                CardId = 0,
                Mobile = string.Empty
            },
            MemberFrom = MemberLoginType.Input
        });
    }

    //点击数字键盘前触发的事件
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            // Depends on a page-level JavaScript function named isTextFoucs. Refocusing the input
            // makes keypad keys land in the search box.
            var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isFocus)
            {
                await inputComp.FocusAsync();
            }
        });
    }

    //输入框改变时触发的事件
    private Task OnInputChanged()
    {
        MsgEvent.Send("INPUTMEMBER_SCREEN_EVENT", searchText);
        return Task.CompletedTask;
    }

    public override ValueTask DisposeAsync()
    {
        // Matches the true sent at initialization so the guide screen is turned off when the
        // dialog goes away.
        MsgEvent.Send("MEMBER_LOGIN_GUIDE_SCREEN_EVENT", false);
        return base.DisposeAsync();
    }
}
