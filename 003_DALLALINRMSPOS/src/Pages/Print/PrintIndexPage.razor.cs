/*
 * Routable page at /print-index with the same printing settings layout as the dialog version: a
 * header with a back button, tabs and the shared top bar, over a main area that shows one child
 * page at a time. OnInitializedAsync fills the tab list and selects printer management. A tab
 * click calls GoItemNav, which only sets currentNav, and the callback's re-render lets the switch
 * in BuildRenderTree swap the child page. Unlike the dialog, the selected tab is private state,
 * the back button goes to the navigation menu route, and the print task page gets no parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Print.DishPrintConfig;
using DALLALIN.RMS.POS.Pages.Print.Printer;
using DALLALIN.RMS.POS.Pages.Print.PrintTask;
using DALLALIN.RMS.POS.Pages.Print.TicketOut;

namespace DALLALIN.RMS.POS.Pages.Print;

/// <summary>
/// Makes the component reachable by URL. No route parameters are declared, so each visit starts on
/// the default tab.
/// </summary>
[Route("/print-index")]
public class PrintIndexPage : BasePage
{
    /// <summary>
    /// Scoped style attribute added to every element here. The same name is written literally
    /// inside the markup strings, so both must change together.
    /// </summary>
    private const string ScopeId = "b-c4w3gf196p";

    /// <summary>
    /// Private, so no caller can preselect a tab. It is set to PrinterManage on init and changed
    /// only by GoItemNav.
    /// </summary>
    private PrintNavEnum currentNav { get; set; }

    /// <summary>
    /// Tabs in display order. BuildRenderTree enumerates this list, so it must be filled before a
    /// render reaches the foreach.
    /// </summary>
    private List<PrintNavEnum> printNavs { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        this.printNavs = new List<PrintNavEnum>();
        // Four tabs only. TicketStyle and MoreSetting have switch branches below but no tab that
        // selects them.
        this.printNavs.Add(PrintNavEnum.PrinterManage);
        this.printNavs.Add(PrintNavEnum.PrintTask);
        this.printNavs.Add(PrintNavEnum.TicketOut);
        this.printNavs.Add(PrintNavEnum.DishPrintConfig);
        this.currentNav = PrintNavEnum.PrinterManage;
    }

    /// <summary>
    /// Only records the chosen tab. The EventCallback's receiver is this component, so it
    /// re-renders afterwards and the switch shows the matching child page.
    /// </summary>
    private Task GoItemNav(PrintNavEnum printNav)
    {
        this.currentNav = printNav;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Leaves for the navigation menu route through the base class's NavigateToPage; the returned
    /// task is already complete.
    /// </summary>
    private Task GoIndex()
    {
        this.NavigateToPage("/navigation-menu");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sequence numbers are fixed per source position. The tab loop repeats 26 to 30 for every tab,
    /// and each switch branch has distinct numbers so different child pages are not confused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "section");
        __builder.AddAttribute(1, "class", "page m-page");
        __builder.AddAttribute(2, "data-flag", "PrintIndexPage");
        __builder.AddAttribute(3, ScopeId);

        __builder.OpenElement(4, "header");
        __builder.AddAttribute(5, "class", "page__header");
        __builder.AddAttribute(6, ScopeId);
        __builder.OpenElement(7, "nav");
        __builder.AddAttribute(8, "class", "m-navbar");
        __builder.AddAttribute(9, ScopeId);

        __builder.OpenElement(10, "div");
        __builder.AddAttribute(11, "class", "m-navbar__left");
        __builder.AddAttribute(12, ScopeId);

        __builder.OpenElement(13, "div");
        __builder.AddAttribute(14, "class", "m-navbar__menu");
        __builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoIndex));
        __builder.AddAttribute(16, ScopeId);
        __builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-c4w3gf196p></i>\r\n                    ");
        __builder.AddMarkupContent(18, "<span b-c4w3gf196p>返回</span>");
        __builder.CloseElement();
        __builder.AddMarkupContent(19, "\r\n                ");

        __builder.OpenElement(20, "div");
        __builder.AddAttribute(21, "class", "m-navbar-tabs m-navbar__tabs");
        __builder.AddAttribute(22, ScopeId);
        __builder.OpenElement(23, "div");
        __builder.AddAttribute(24, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
        __builder.AddAttribute(25, ScopeId);
        // Tabs have no key and are matched by position across renders.
        foreach (var item in printNavs)
        {
            __builder.OpenElement(26, "div");
            // An inactive tab gets the base class plus a trailing space; the selected one also
            // gets the active modifier.
            __builder.AddAttribute(27, "class", "m-navbar-tabs__tab " + (currentNav == item ? "m-navbar-tabs__tab--active" : ""));
            // Each iteration has its own captured item, so every tab passes its own enum value.
            // For example, the second tab calls GoItemNav(PrintTask).
            __builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoItemNav(item)));
            __builder.AddAttribute(29, ScopeId);
            __builder.AddContent(30, item.GetDescription());
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(31, "\r\n            ");

        __builder.OpenElement(32, "div");
        __builder.AddAttribute(33, "class", "m-navbar__right");
        __builder.AddAttribute(34, ScopeId);
        // Shared top bar, rendered with no parameters.
        __builder.OpenComponent<DALLALIN.RMS.POS.Pages.Components.TopBarCommonComp>(35);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(36, "\r\n    ");

        __builder.OpenElement(37, "main");
        __builder.AddAttribute(38, "class", "page__main");
        __builder.AddAttribute(39, ScopeId);
        // Exactly one child page renders per pass, so changing tabs replaces the previous page
        // component and discards its state.
        switch (this.currentNav)
        {
            // 打印机管理
            case PrintNavEnum.PrinterManage:
                __builder.OpenComponent<PrinterManagePage>(40);
                __builder.CloseComponent();
                break;
            // 打印任务
            case PrintNavEnum.PrintTask:
                // Rendered without SelectType or PrintTicketType, so PrintTaskPage keeps whatever
                // values those properties hold by default.
                __builder.OpenComponent<PrintTaskPage>(41);
                __builder.CloseComponent();
                break;
            // 指定后厨打印模板
            case PrintNavEnum.DishPrintConfig:
                __builder.OpenComponent<DishPrintConfigPage>(42);
                __builder.CloseComponent();
                break;
            // 票据出样
            case PrintNavEnum.TicketOut:
                __builder.OpenComponent<TicketOutPage>(43);
                __builder.CloseComponent();
                break;
            // 票据样式
            case PrintNavEnum.TicketStyle:
                // No tab selects TicketStyle here, and currentNav is private, so this branch is
                // not reached through this page's own tabs.
                __builder.OpenComponent<TicketStylePage>(44);
                __builder.CloseComponent();
                break;
            // 更多设置
            case PrintNavEnum.MoreSetting:
                __builder.OpenComponent<MoreSettingPage>(45);
                __builder.CloseComponent();
                break;
            // Any other value leaves the main area empty.
            default:
                break;
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
