/*
 * Shows the member-login prompt on the second screen and echoes, through a masking helper, member
 * text that arrives on the INPUTMEMBER_SCREEN_EVENT message. OnInitializedAsync subscribes the
 * handler, the handler stores the text and queues a re-render, BuildRenderTree reads the stored
 * field, and Dispose unsubscribes.
 */
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class MemberLoginGuideComp : BaseComponent, IDisposable
    {
        private string inputMemberInfo = string.Empty;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Removing the handler before adding it means a repeated initialization does not leave
            // the handler registered twice.
            MsgEvent.RemoveListener("INPUTMEMBER_SCREEN_EVENT", OnMemberInputEvent);
            MsgEvent.Receive("INPUTMEMBER_SCREEN_EVENT", OnMemberInputEvent);
        }
        private async Task OnMemberInputEvent(object sender, MsgEventArgs e)
        {
            // Data that is not a string becomes null here.
            inputMemberInfo = e.Data as string;
            // InvokeAsync runs StateHasChanged on the component's dispatcher, because the message
            // can arrive from outside the render flow.
            await InvokeAsync(StateHasChanged);
        }
        public void Dispose()
        {
            MsgEvent.RemoveListener("INPUTMEMBER_SCREEN_EVENT", OnMemberInputEvent);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "member-login-info-modal");
            builder.AddAttribute(2, "data-flag", "MemberLoginGuideComp");
            builder.AddMarkupContent(3, "<div class=\"member-login-info-modal__tip\">欢迎回来，会员请登录～</div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "member-login-info-modal__content");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "phone-info");
            builder.AddMarkupContent(8, "<div class=\"phone-info__label\">输入手机号或卡号登录会员</div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "phone-info__content");
            // Until non-blank input arrives, the content area stays an empty div; the field starts
            // as an empty string.
            if (!inputMemberInfo.IsNullOrWhiteSpace())
            {
                builder.OpenElement(11, "span");
                // The raw input never reaches the markup directly; only the HideMiddleByPercentage
                // result, called with 0.2 and 4, is rendered.
                builder.AddContent(12, CommonUtil.HideMiddleByPercentage(inputMemberInfo, 0.2, 4));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
