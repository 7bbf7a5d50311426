/*
 * Renders a navigation bar with a home button and the page title on the left and the current staff
 * label on the right. Clicking the home button runs OnBack, which hands control to the parent's
 * OnBackClick when one is bound and otherwise navigates to ToPage through the inherited
 * NavigateToPage.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Pages.Components;

/// <summary>
/// 页面标题栏组件（简单版本，仅返回首页按钮）
/// </summary>
public class SimplePageTitleBarComp : BaseComponent
{
    /// <summary>
    /// 前往页面（返回按钮的目标页面）
    /// </summary>
    [Parameter]
    public string ToPage { get; set; }

    /// <summary>
    /// 页面标题
    /// </summary>
    [Parameter]
    public string Title { get; set; }

    /// <summary>
    /// 自定义返回点击事件
    /// </summary>
    /// <remarks>
    /// 如果设置了此参数，则会优先触发此事件；否则执行默认的导航逻辑
    /// </remarks>
    [Parameter]
    public EventCallback OnBackClick { get; set; }

    /// <summary>
    /// 返回按钮点击事件
    /// </summary>
    private async Task OnBack()
    {
        // HasDelegate is true only when a parent bound OnBackClick, and the two branches exclude
        // each other, so a custom handler replaces the default navigation rather than running
        // before it.
        if (OnBackClick.HasDelegate)
        {
            //触发「自定义返回事件」来自：<SimplePageTitleBarComp OnBackClick="OnBackClicked" ..
            await OnBackClick.InvokeAsync();
        }
        else
        {
            NavigateToPage(ToPage);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "m-navbar");

        //左侧：首页按钮 + 标题
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "m-navbar__left");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-navbar__menu");
        // Wrapping OnBack in an EventCallback bound to this component makes Blazor re-render this
        // component once the returned task completes.
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBack));
        builder.AddMarkupContent(7, "<i class=\"iconfont icon-home\"></i>\r\n            <span>首页</span>");
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-navbar__title");
        // AddContent writes Title as encoded text, so a null Title leaves the title div empty.
        builder.AddContent(10, Title);
        builder.CloseElement();
        builder.CloseElement();

        //右侧：当前员工
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "m-navbar__right");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "staff-name");
        builder.AddMarkupContent(15, "<i class=\"iconfont icon-user\"></i>\r\n            ");
        builder.OpenElement(16, "span");
        // Waiter mode shows a fixed label; otherwise CurrentUser is read with ?. so an absent user
        // gives an empty span instead of an exception.
        builder.AddContent(17, LocalData.IsWaiterModeLogin ? "服务员模式" : LocalData.CurrentUser?.DisplayName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
