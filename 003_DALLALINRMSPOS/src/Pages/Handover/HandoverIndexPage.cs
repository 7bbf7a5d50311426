/*
 * Shows the handover section: a header with a home button, two tabs, the business date and the
 * shared top bar, above a main area that holds one child page. The only state is tabIndex. A tab
 * click stores the new index, and the component re-renders after the handler because each callback
 * is created with this as its receiver. The if/else then puts either HandoverPage or
 * HandoverLogPage at its own sequence number. Switching tabs therefore disposes the old child and
 * builds a new instance, so the log page runs its initial load again each time its tab is opened.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Handover
{
    [Route("/handover-index")]
    public class HandoverIndexPage : BasePage
    {
        /// <summary>
        /// 0 selects the handover tab and any other value selects the records tab. It starts at 0,
        /// so the page opens on handover.
        /// </summary>
        int tabIndex = 0;

        /// <summary>
        /// Bound to the home item in the header. It leaves the handover section for the page
        /// registered as "navigation-menu".
        /// </summary>
        void GoHome()
        {
            NavigateToPage("navigation-menu");
        }

        /// <summary>
        /// Only stores the index. No explicit StateHasChanged is needed here, because the
        /// EventCallback re-renders this component once the handler returns.
        /// </summary>
        void OnSwitchTab(int tab)
        {
            tabIndex = tab;
        }

        /// <summary>
        /// Every sequence number is a fixed literal tied to its source position, so the renderer
        /// can match frames between renders. Keep them unique and constant when editing, or diffing
        /// will rebuild or mismatch elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "page");
            __builder.AddAttribute(2, "data-flag", "HandoverIndexPage");
            __builder.AddAttribute(3, "b-v07syg7gzs");
            __builder.OpenElement(4, "header");
            __builder.AddAttribute(5, "class", "page__header");
            __builder.AddAttribute(6, "b-v07syg7gzs");
            __builder.OpenElement(7, "nav");
            __builder.AddAttribute(8, "class", "m-navbar");
            __builder.AddAttribute(9, "b-v07syg7gzs");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "m-navbar__left");
            __builder.AddAttribute(12, "b-v07syg7gzs");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "m-navbar__menu");
            // The home item is a div with a click handler rather than a link, so navigation goes
            // through GoHome and the base page helper.
            __builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
            __builder.AddAttribute(16, "b-v07syg7gzs");
            __builder.AddMarkupContent(17, "<i class=\"iconfont icon-home\" b-v07syg7gzs></i>\r\n                    ");
            __builder.AddMarkupContent(18, "<span b-v07syg7gzs>首页</span>");
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n                ");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "m-navbar-tabs m-navbar__tabs");
            __builder.AddAttribute(22, "b-v07syg7gzs");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
            __builder.AddAttribute(25, "b-v07syg7gzs");
            __builder.OpenElement(26, "div");
            // The active tab gets the extra modifier class. An inactive tab keeps a trailing space
            // in its class string, which browsers ignore.
            __builder.AddAttribute(27, "class", "m-navbar-tabs__tab " + (tabIndex == 0 ? "m-navbar-tabs__tab--active" : ""));
            // The lambda passes a literal tab number, so each tab always selects itself no matter
            // what tabIndex holds when it is clicked.
            __builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchTab(0)));
            __builder.AddAttribute(29, "b-v07syg7gzs");
            __builder.AddMarkupContent(30, "交班");
            __builder.CloseElement();
            __builder.AddMarkupContent(31, "\r\n                        ");
            __builder.OpenElement(32, "div");
            __builder.AddAttribute(33, "class", "m-navbar-tabs__tab " + (tabIndex == 1 ? "m-navbar-tabs__tab--active" : ""));
            __builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchTab(1)));
            __builder.AddAttribute(35, "b-v07syg7gzs");
            __builder.AddMarkupContent(36, "交班记录");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(37, "\r\n            ");
            __builder.OpenElement(38, "div");
            __builder.AddAttribute(39, "class", "m-navbar__right");
            __builder.AddAttribute(40, "b-v07syg7gzs");
            __builder.OpenElement(41, "div");
            __builder.AddAttribute(42, "class", "business-date");
            __builder.AddAttribute(43, "b-v07syg7gzs");
            __builder.AddMarkupContent(44, "<span class=\"business-date__label\" b-v07syg7gzs>营业日期</span>\r\n                    ");
            __builder.OpenElement(45, "span");
            __builder.AddAttribute(46, "class", "business-date__value");
            __builder.AddAttribute(47, "b-v07syg7gzs");
            // Reads the business date on every render, so the header shows the current business date at
            // the time of the last re-render, not a value fixed at page load.
            __builder.AddContent(48, DALLALIN.RMS.Business.DataCache.Instance.CurrentBusinessDate.ToString("yyyy-MM-dd"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(49, "\r\n\r\n                ");
            // The shared top bar is created with no parameters, so it gets no page-specific data
            // from here.
            __builder.OpenComponent<DALLALIN.RMS.POS.Pages.Components.TopBarCommonComp>(50);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(51, "\r\n    ");
            __builder.OpenElement(52, "main");
            __builder.AddAttribute(53, "class", "page__main");
            __builder.AddAttribute(54, "b-v07syg7gzs");
            // Example: clicking the second tab sets tabIndex to 1. This branch then fails and
            // HandoverLogPage is rendered at sequence 56, replacing the HandoverPage instance at
            // 55.
            if (tabIndex == 0)
            {
                __builder.OpenComponent<HandoverPage>(55);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<HandoverLogPage>(56);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
