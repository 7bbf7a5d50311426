/*
 * Drives the customer-facing secondary screen page. It subscribes to named MsgEvent channels,
 * stores what each event carries in fields, and re-renders through InvokeAsync(StateHasChanged).
 * Order data arrives on SECOND_SCREEN_EVENT, while the member guide, member detail and settlement
 * events are gated by flags in the second-screen config loaded from DataCache and by whether
 * amount data is present. A one-second timer counts down how long settlement info stays visible
 * and clears it at zero. Closing disposes the page, which stops the timer and detaches every
 * listener, then hides the SecondaryDisplayManager window.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.SecondScreen;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.POS.Components.Cores;
using System.Diagnostics.CodeAnalysis;

namespace DALLALIN.RMS.POS.Pages
{
    [Route("/secondary-index")]
    public partial class SecondaryIndexPage : BasePage
    {
        /// <summary>
        /// Snapshot of DataCache.Instance.CurrentSecondScreenConfig, replaced by LoadConfig; while
        /// it is null, requests to show the member guide, member detail or settlement info are
        /// ignored.
        /// </summary>
        private SecondScreenConfig currentSecondScreenConfig;
        private SecondScreenConfig CurrentSecondScreenConfig => currentSecondScreenConfig;

        /// <summary>
        /// 用于显示的数据
        /// </summary>
        private SecondScreenMsgData currentShowData;

        /// <summary>
        /// 用于显示的数据
        /// </summary>
        private SecondScreenMsgData CurrentShowData => currentShowData;

        /// <summary>
        /// 展示会员登录引导的开关
        /// </summary>
        private bool showMemberGuide;

        /// <summary>
        /// 展示会员登录信息的开关
        /// </summary>
        private bool showMemberDetail;

        /// <summary>
        /// 会员详情消息
        /// </summary>
        private DoubleScreenMemberDetailMsgVModel memberDetailMsg;

        /// <summary>
        /// 收款后, 业务回显等待展示的倒计时
        /// </summary>
        private int afterCloseSettleInfoShowDuration = 0;

        /// <summary>
        /// 收款后, 业务回显自动消失时间
        /// </summary>
        private const int autoCloseSettleInfoDuration = 5;

        /// <summary>
        /// Ticks once per second for the life of the page to drive the settlement countdown, and is
        /// disposed in DisposeAsync.
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// 结账信息
        /// </summary>
        private DoubleScreenMemberSettledInfoVModel lastSettleInfoData;

        protected override async Task OnInitializedAsync()
        {
            // Each listener is removed before it is added, so running initialization again does
            // not register the same handler twice and fire it twice per event.
            MsgEvent.RemoveListener("SECOND_SCREEN_EVENT", OnReceiveData);
            MsgEvent.Receive("SECOND_SCREEN_EVENT", OnReceiveData);
            MsgEvent.RemoveListener("CLOSE_SCREEN_EVENT", OnClose);
            MsgEvent.Receive("CLOSE_SCREEN_EVENT", OnClose);
            MsgEvent.RemoveListener("CONFIG_SCREEN_EVENT", OnConfigRefresh);
            MsgEvent.Receive("CONFIG_SCREEN_EVENT", OnConfigRefresh);
            MsgEvent.RemoveListener("CONFIG_SCREEN_EVENT", OnConfigRefresh);
            MsgEvent.Receive("CONFIG_SCREEN_EVENT", OnConfigRefresh);
            // 添加展示会员登录引导的监听
            MsgEvent.RemoveListener("MEMBER_LOGIN_GUIDE_SCREEN_EVENT", OnMemberLoginGuideEvent);
            MsgEvent.Receive("MEMBER_LOGIN_GUIDE_SCREEN_EVENT", OnMemberLoginGuideEvent);
            MsgEvent.RemoveListener("MEMBER_DETIAL_SCREEN_EVENT", OnMemberDetailEvent);
            MsgEvent.Receive("MEMBER_DETIAL_SCREEN_EVENT", OnMemberDetailEvent);
            MsgEvent.RemoveListener("MEMBER_SETTLE_INFO_SCREEN_EVENT", OnMemberSettleInfoEvent);
            MsgEvent.Receive("MEMBER_SETTLE_INFO_SCREEN_EVENT", OnMemberSettleInfoEvent);

            // Config is loaded after the listeners are attached, so a member event that arrives
            // before loading finishes sees a null config and is ignored.
            await Invoke(async () =>
            {
                await LoadConfig();
            });

            await base.OnInitializedAsync();

            SecondaryDisplayManager.ScreenInitType = 2;

            timer?.Dispose();
            // Due time 0 and period 1000 ms make the callback run at once and then every second on
            // a thread-pool thread, which is why rendering goes through InvokeAsync.
            timer = new System.Threading.Timer(async (stateInfo) =>
            {
                // Idle ticks return early when no settlement info is counting down.
                if (this.afterCloseSettleInfoShowDuration <= 0)
                {
                    return;
                }

                if (this.afterCloseSettleInfoShowDuration > 0)
                {
                    // This lock pairs with the one in OnMemberSettleInfoEvent, so starting a new
                    // countdown and decrementing the counter do not interleave.
                    lock (this)
                    {
                        this.afterCloseSettleInfoShowDuration--;
                    }
                    // Example: a settlement event sets the counter to 5, and ticks take it to 4,
                    // 3, 2 and 1 with a re-render each. The tick that reaches 0 clears
                    // lastSettleInfoData, so the info stays on screen for about five seconds.
                    if (this.afterCloseSettleInfoShowDuration == 0)
                    {
                        this.lastSettleInfoData = null;
                        await this.InvokeAsync(StateHasChanged);
                    }
                    else
                    {
                        // Re-renders every second while counting down, so anything derived from
                        // the counter stays current.
                        await this.InvokeAsync(StateHasChanged);
                    }
                }
            }, new System.Threading.AutoResetEvent(false), 0, 1000);
        }

        /// <summary>
        /// 会员结算信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async Task OnMemberSettleInfoEvent(object sender, MsgEventArgs e)
        {
            // Settlement info is shown only when the config explicitly enables the balance at
            // checkout; a null config or OrderingConfigObj fails the != true test and the event is
            // dropped.
            if (this.currentSecondScreenConfig?.OrderingConfigObj?.IsShowBalanceAtCheckout != true)
            {
                return;
            }

            if (e.Data is not DoubleScreenMemberSettledInfoVModel data)
            {
                return;
            }
            // A later settlement event restarts the countdown at 5 seconds rather than extending
            // it.
            lock (this)
            {
                this.afterCloseSettleInfoShowDuration = autoCloseSettleInfoDuration;
            }
            // There is no re-render here: the timer's next tick, within a second, decrements the
            // counter and calls StateHasChanged, which shows the new data.
            this.lastSettleInfoData = data;
        }

        private async Task LoadConfig()
        {
            await InvokeAsync(async () =>
            {
                // Reads the shared cached config, so the result reflects whatever DataCache holds
                // when the refresh runs.
                currentSecondScreenConfig = DataCache.Instance.CurrentSecondScreenConfig;
                StateHasChanged();
                await Task.CompletedTask;
            });
        }

        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async Task OnReceiveData(object sender, MsgEventArgs e)
        {
            await InvokeAsync(async () =>
            {
                // Data is dropped while the secondary display is not shown, so currentShowData
                // keeps its previous value.
                var sdm = WindowsHelper.ServiceProvider.GetRequiredService<SecondaryDisplayManager>();
                if (sdm == null || !sdm.IsShow())
                {
                    return;
                }
                // A payload of another type sets currentShowData to null, which the member
                // handlers treat as having no amount data.
                currentShowData = e.Data as SecondScreenMsgData;
                if (currentShowData != null && currentShowData.IsClose)
                {
                    // A close flag in the data takes the same path as CLOSE_SCREEN_EVENT and skips
                    // rendering.
                    await OnClose(null, null);
                    return;
                }

                StateHasChanged();
            });
        }

        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async Task OnMemberDetailEvent(object sender, MsgEventArgs e)
        {
            if (e.Data is DoubleScreenMemberDetailMsgVModel data)
            {
                // ActionType 1 shows the member detail; any other value hides and clears it
                // without checking the config.
                if (data.ActionType == 1)
                {
                    if (this.currentSecondScreenConfig == null || this.currentShowData?.AmountLogic == null)
                        return;

                    // Member detail display is gated by the same IsShowLoginGuide flag as the
                    // login guide.
                    if (!this.currentSecondScreenConfig.OrderingConfigObj.IsShowLoginGuide)
                        return;

                    this.memberDetailMsg = data;
                    this.showMemberDetail = true;
                    await InvokeAsync(StateHasChanged);
                }
                else
                {
                    this.memberDetailMsg = null;
                    this.showMemberDetail = false;
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// 会员登录引导事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private async Task OnMemberLoginGuideEvent(object sender, MsgEventArgs e)
        {
            if (e.Data is bool show)
            {
                // Hiding is unconditional, so the guide can be dismissed even after the config or
                // amount data has gone.
                if (!show)
                {
                    this.showMemberGuide = false;
                    await InvokeAsync(StateHasChanged);
                }
                else
                {
                    // The guide appears only once order amounts are on screen and the config
                    // enables it.
                    if (this.currentSecondScreenConfig == null || this.currentShowData?.AmountLogic == null)
                        return;

                    if (!this.currentSecondScreenConfig.OrderingConfigObj.IsShowLoginGuide)
                        return;

                    // 显示会员登录二维码
                    this.showMemberGuide = true;
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// 配置刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async Task OnConfigRefresh(object sender, MsgEventArgs e)
        {
            await Invoke(async () =>
            {
                // LoadConfig already re-renders, and this StateHasChanged renders again after the
                // reload has completed.
                await InvokeAsync(async () =>
                {
                    await LoadConfig();
                    StateHasChanged();
                });
            });
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async Task OnClose(object sender, MsgEventArgs e)
        {
            await Invoke(async () =>
            {
                // 销毁资源
                await this.DisposeAsync();
                // Disposal runs first, so the timer and listeners stop before the window is
                // hidden.
                WindowsHelper.ServiceProvider.GetRequiredService<SecondaryDisplayManager>()?.Hide();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// 销毁
        /// </summary>
        /// <returns></returns>
        public override async ValueTask DisposeAsync()
        {
            // Exceptions from disposing the timer are swallowed so that the base disposal and the
            // listener removal below still run.
            try
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                }
            }
            catch { }

            await base.DisposeAsync();

            // Removing each listener keeps the message bus from invoking handlers on this disposed
            // page.
            MsgEvent.RemoveListener("SECOND_SCREEN_EVENT", OnReceiveData);
            MsgEvent.RemoveListener("CLOSE_SCREEN_EVENT", OnClose);
            MsgEvent.RemoveListener("CONFIG_SCREEN_EVENT", OnConfigRefresh);
            MsgEvent.RemoveListener("MEMBER_LOGIN_GUIDE_SCREEN_EVENT", OnMemberLoginGuideEvent);
            MsgEvent.RemoveListener("MEMBER_DETIAL_SCREEN_EVENT", OnMemberDetailEvent);
            MsgEvent.RemoveListener("MEMBER_SETTLE_INFO_SCREEN_EVENT", OnMemberSettleInfoEvent);
            GC.SuppressFinalize(this);
        }
    }
}
