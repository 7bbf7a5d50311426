/*
 * Renders the top navigation bar for member pages. The left side shows either a home button or a
 * back button, chosen by IsGoBack, and an optional title. The right side hosts a TopBarCommonComp.
 * Both buttons navigate through BaseComponent's NavigateToPage to fixed routes rather than using
 * browser history.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class MemberCenterTopCommonComp : BaseComponent
    {
        /// <summary>
        /// 详细标题
        /// </summary>
        [Parameter]
        public string DetailTitle { get; set; }
        /// <summary>
        /// 界面是否返回
        /// </summary>
        [Parameter]
        public bool IsGoBack { get; set; }

        public bool IsDialog { get; set; }

        /// <summary>
        /// Returns a completed task so the method fits the Func&lt;Task&gt; form that the
        /// MouseEventArgs EventCallback factory overload accepts.
        /// </summary>
        private Task GoIndex()
        {
            NavigateToPage("/navigation-menu");

            return Task.CompletedTask;
        }

        /// <summary>
        /// "Back" always goes to the fixed /member-index route, whatever page the user came from.
        /// </summary>
        private Task GoBack()
        {
            NavigateToPage("/member-index");

            return Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "m-navbar");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-navbar__left");
            // The two branches use separate sequence ranges, 4–8 and 9–13. Because of this,
            // switching IsGoBack makes the diff replace the button instead of patching one
            // button's attributes into the other.
            if (!IsGoBack)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "m-navbar__menu navbar__menu");
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoIndex));
                builder.AddMarkupContent(7, "<i class=\"iconfont icon-home\"></i>\r\n                ");
                builder.AddMarkupContent(8, "<span>首页</span>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "m-navbar__menu navbar__menu");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
                builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i>\r\n                ");
                builder.AddMarkupContent(13, "<span>返回</span>");
                builder.CloseElement();
            }
            // The title block is left out entirely when StringExtend reports DetailTitle as null
            // or whitespace, so no empty title div is rendered.
            if (!StringExtend.IsNullOrWhiteSpace(DetailTitle))
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "m-navbar__title");
                builder.AddContent(16, DetailTitle);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n    ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-navbar__right");
            // The child bar is opened with no parameters, so it renders with its own defaults.
            builder.OpenComponent<TopBarCommonComp>(20);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
