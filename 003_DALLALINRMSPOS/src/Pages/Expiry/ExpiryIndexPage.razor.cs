/*
 * Shows an expiry section page: a top bar with a back button and three tabs, and beneath it one of
 * three child pages chosen by the selected tab. OnInitializedAsync fills expiryNavs and selects
 * the board tab. BuildRenderTree draws one tab per list entry, then switches on currentNav to pick
 * the child component. A tab click only sets currentNav through GoItemNav, and the next render
 * swaps the child. The right side of the bar hosts TopBarCommonComp.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Expiry.ExpiryBoard;
using DALLALIN.RMS.POS.Pages.Expiry.ExpiryPrint;
using DALLALIN.RMS.POS.Pages.Expiry.ExpiryReport;
using System.ComponentModel;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.Expiry;

/// <summary>
/// 效期索引
/// </summary>
[Route("/expiry-index")]
public class ExpiryIndexPage : BasePage
{
    /// <summary>
    /// 样式隔离标识
    /// </summary>
    private const string CssScope = "b-qq76xpki5u";

    /// <summary>
    /// 效期导航枚举
    /// </summary>
    protected enum ExpiryNavEnum
    {
        [Description("效期管理")]
        ExpiryBoard,

        [Description("效期打印")]
        ExpiryPrint,

        [Description("效期报表")]
        ExpiryReport,
    }

    /// <summary>
    /// 导航列表
    /// </summary>
    private List<ExpiryNavEnum> expiryNavs;

    /// <summary>
    /// 当前导航
    /// </summary>
    private ExpiryNavEnum currentNav;

    /// <summary>
    /// 首次初始化时执行
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The order of the Add calls is the left-to-right tab order; an enum value left out here
        // gets no tab, even though the render switch handles it.
        this.expiryNavs = new List<ExpiryNavEnum>();
        this.expiryNavs.Add(ExpiryNavEnum.ExpiryBoard);
        this.expiryNavs.Add(ExpiryNavEnum.ExpiryPrint);
        this.expiryNavs.Add(ExpiryNavEnum.ExpiryReport);
        // The board tab is the default, so ExpiryBoardPage is the first child shown.
        this.currentNav = ExpiryNavEnum.ExpiryBoard;
        await Task.CompletedTask;
    }

    /// <summary>
    /// 去索引
    /// </summary>
    /// <returns></returns>
    private Task GoIndex()
    {
        this.NavigateToPage("/navigation-menu");
        return Task.CompletedTask;
    }

    /// <summary>
    /// 去导航
    /// </summary>
    /// <param name="nav"></param>
    /// <returns></returns>
    private Task GoItemNav(ExpiryNavEnum nav)
    {
        // Only the selection changes here; nothing is loaded, because the switch in
        // BuildRenderTree creates the matching child on the next render.
        this.currentNav = nav;
        return Task.CompletedTask;
    }

    /// <summary>
    /// 页面布局
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each element gets the valueless CssScope attribute, the scope marker Blazor CSS
        // isolation uses, so that this page's scoped style rules match. The raw markup strings
        // below embed the same marker by hand for the same reason.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "ExpiryIndexPage");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "header");
        builder.AddAttribute(5, "class", "page__header");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "nav");
        builder.AddAttribute(8, "class", "m-navbar");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-navbar__left");
        builder.AddAttribute(12, CssScope);

        // 返回按钮
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-navbar__menu");
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.GoIndex));
        builder.AddAttribute(16, CssScope);
        builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {CssScope}></i>");
        builder.AddMarkupContent(18, $"<span {CssScope}>返回</span>");
        builder.CloseElement();

        // 导航标签
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-navbar-tabs m-navbar__tabs");
        builder.AddAttribute(22, CssScope);
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
        builder.AddAttribute(25, CssScope);
        // Sequence numbers 26–30 repeat for every tab. The foreach variable is fresh per
        // iteration, so each lambda passes its own enum value to GoItemNav.
        foreach (var item in this.expiryNavs)
        {
            builder.OpenElement(26, "div");
            // Only the tab equal to currentNav gets the active modifier class.
            builder.AddAttribute(27, "class", "m-navbar-tabs__tab " + (this.currentNav == item ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.GoItemNav(item)));
            builder.AddAttribute(29, CssScope);
            builder.AddContent(30, EnumExtend.GetDescription(item));
            builder.CloseElement();
        }
        // These close the scroll container, the tabs wrapper and the left section, in that order,
        // so the right section opens as their sibling inside nav.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "m-navbar__right");
        builder.AddAttribute(34, CssScope);
        builder.OpenComponent<TopBarCommonComp>(35);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // 内容
        builder.OpenElement(37, "main");
        builder.AddAttribute(38, "class", "page__main");
        builder.AddAttribute(39, CssScope);
        // One child is rendered at a time. Because each case uses a different component type,
        // switching tabs removes the previous child and creates a new one, so that child's state
        // is not kept.
        switch (this.currentNav)
        {
            case ExpiryNavEnum.ExpiryBoard:
                builder.OpenComponent<ExpiryBoardPage>(40);
                builder.CloseComponent();
                break;
            case ExpiryNavEnum.ExpiryPrint:
                builder.OpenComponent<ExpiryPrintPage>(41);
                builder.CloseComponent();
                break;
            case ExpiryNavEnum.ExpiryReport:
                builder.OpenComponent<ExpiryReportIndex>(42);
                builder.CloseComponent();
                break;
        }
        builder.CloseElement();

        builder.CloseElement();
    }

}
