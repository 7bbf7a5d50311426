/*
 * Renders the notification bell in the page top bar with an unread-count badge. The count is kept
 * current by listening for the "HasNewNotifyMsg" event and by recounting after the notification
 * center dialog returns. The listener is removed on dispose.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 页面顶栏右侧的公共区：消息中心入口（未读数角标）。
    /// 收到 "HasNewNotifyMsg"（本地服务推送新通知、消息中心已读）时重新统计未读数。
    /// </summary>
    public class TopBarCommonComp : BaseComponent, IDisposable
    {
        /// <summary>
        /// 未读通知数
        /// </summary>
        private int unreadCount;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Removing first means a repeated initialization of the same instance does not add
            // this handler on top of an earlier registration.
            MsgEvent.RemoveListener("HasNewNotifyMsg", OnHasNewNotifyMsg);
            MsgEvent.Receive("HasNewNotifyMsg", OnHasNewNotifyMsg);
            await RefreshUnreadCount();
        }

        private async Task OnHasNewNotifyMsg(object sender, MsgEventArgs e)
        {
            await RefreshUnreadCount();
            // The event can arrive off the renderer's thread, so the redraw goes through
            // InvokeAsync.
            await InvokeAsync(StateHasChanged);
        }

        private async Task RefreshUnreadCount()
        {
            try
            {
                var msgs = await NotifyMsgService.GetAllNotifyMsg();
                // Counts messages whose IsRead equals 0 over the full list. A null result gives 0,
                // while a failed call leaves the previous count in place.
                unreadCount = msgs?.Count(m => m.IsRead == 0) ?? 0;
            }
            catch (Exception ex)
            {
                LogUtil.Error("读取未读通知数失败", ex);
            }
        }

        private async Task OnClickNotifyCenter()
        {
            var option = new DialogCompOption()
            {
                Title = "",
                Size = Size.ExtraLarge,
                ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                ShowHeaderCloseButton = false,
                IsBackdrop = true,
                ComponentParamters = new Dictionary<string, object?>
                {
                }
            };
            await AlertDialog.ShowDialog<NotifyCenterDialog, DialogResult>(option);
            // Recounts once the awaited dialog call returns, since messages may have been read
            // inside it.
            await RefreshUnreadCount();
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-navbar__icon-btn m-navbar__notify");
            builder.AddAttribute(2, "data-flag", "TopBarCommonComp");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickNotifyCenter));
            builder.AddMarkupContent(4, "<i class=\"iconfont icon-notice\"></i>");
            if (unreadCount > 0)
            {
                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "m-navbar__badge");
                // Example: 5 unread shows "5", 120 shows "99+", and 0 leaves out the badge span
                // entirely.
                builder.AddContent(7, unreadCount > 99 ? "99+" : unreadCount.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        public void Dispose()
        {
            // Unregisters the same handler added in OnInitializedAsync, so the event stops
            // reaching this disposed instance.
            MsgEvent.RemoveListener("HasNewNotifyMsg", OnHasNewNotifyMsg);
        }
    }
}
