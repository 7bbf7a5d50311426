/*
 * Hosts the printing settings area inside a dialog: a header with a back button, a row of tabs and
 * the shared top bar, over a main area that shows one child page at a time. OnInitializedAsync
 * fills the tab list and selects printer management. A tab click calls GoItemNav, which only
 * changes CurrentNav, and the callback's re-render lets the switch in BuildRenderTree swap the
 * child page. Only the print task page receives the SelectType and PrintTicketType values handed
 * to the dialog. The back button closes the dialog rather than navigating away.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.Print;

/// <summary>
/// Derives from the shared dialog base with BootstrapBlazor's DialogResult as type argument;
/// closing goes through the base class's Close, as GoIndex shows.
/// </summary>
public class PrintIndexDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Scoped style attribute, added without a value to every element built here. The same name is
    /// also written literally inside the markup strings, so both places must change together or the
    /// scoped styles stop matching those elements.
    /// </summary>
    private const string ScopeId = "b-0f9de9ilpv";

    /// <summary>
    /// Selected tab. A caller may supply it, but OnInitializedAsync replaces it with PrinterManage,
    /// and tab clicks change it through GoItemNav.
    /// </summary>
    [Parameter]
    public PrintNavEnum CurrentNav { get; set; }

    /// <summary>
    /// Forwarded unchanged, together with PrintTicketType, to PrintTaskPage; no other child page
    /// receives either value.
    /// </summary>
    [Parameter]
    public int SelectType { get; set; }

    [Parameter]
    public PrintTicketType PrintTicketType { get; set; }

    /// <summary>
    /// Tabs in display order, filled in OnInitializedAsync. BuildRenderTree enumerates this list,
    /// so it must be assigned before a render reaches the foreach.
    /// </summary>
    private List<PrintNavEnum> printNavs { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Four tabs only. TicketStyle and MoreSetting are left out, so their switch branches are
        // reached only when CurrentNav is set to them by something other than a tab click.
        this.printNavs = new List<PrintNavEnum>();
        this.printNavs.Add(PrintNavEnum.PrinterManage);
        this.printNavs.Add(PrintNavEnum.PrintTask);
        this.printNavs.Add(PrintNavEnum.TicketOut);
        this.printNavs.Add(PrintNavEnum.DishPrintConfig);
        // Overrides any CurrentNav passed as a parameter, so the dialog opens on printer
        // management.
        this.CurrentNav = PrintNavEnum.PrinterManage;
    }

    /// <summary>
    /// Only records the chosen tab. The EventCallback is created with this component as receiver,
    /// so it re-renders the component afterwards and BuildRenderTree picks the matching child page.
    /// Clicking the already active tab re-renders the same content.
    /// </summary>
    private Task GoItemNav(PrintNavEnum printNav)
    {
        this.CurrentNav = printNav;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Back button handler: closes the dialog through the base class instead of navigating to
    /// another route.
    /// </summary>
    private Task GoIndex()
    {
        return this.Close();
    }

    /// <summary>
    /// Builds a section with a header (back button, tabs, top bar) and a main area. Sequence
    /// numbers are fixed per source position, so the tab loop reuses 26 to 30 for every tab. Each
    /// switch branch has its own numbers, which lets the renderer tell the child pages apart.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "section");
        __builder.AddAttribute(1, "class", "page m-page");
        __builder.AddAttribute(2, "data-flag", "PrintIndexDialog");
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
        __builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-0f9de9ilpv></i>\r\n                    ");
        __builder.AddMarkupContent(18, "<span b-0f9de9ilpv>返回</span>");
        __builder.CloseElement();
        __builder.AddMarkupContent(19, "\r\n                ");

        __builder.OpenElement(20, "div");
        __builder.AddAttribute(21, "class", "m-navbar-tabs m-navbar__tabs");
        __builder.AddAttribute(22, ScopeId);
        __builder.OpenElement(23, "div");
        __builder.AddAttribute(24, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
        __builder.AddAttribute(25, ScopeId);
        // Tabs carry no key, so the renderer matches them by position across renders.
        foreach (var item in printNavs)
        {
            __builder.OpenElement(26, "div");
            // The modifier is appended after a fixed space. An inactive tab gets
            // "m-navbar-tabs__tab " with a trailing space, and the active one gets both classes.
            __builder.AddAttribute(27, "class", "m-navbar-tabs__tab " + (CurrentNav == item ? "m-navbar-tabs__tab--active" : ""));
            // The lambda captures the foreach variable, which C# creates fresh for each iteration,
            // so each tab passes its own value. For example, clicking the third tab calls
            // GoItemNav(TicketOut).
            __builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoItemNav(item)));
            __builder.AddAttribute(29, ScopeId);
            // Label text comes from the GetDescription extension applied to the enum value.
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
        // Picks the single child page for the selected tab. Only one branch renders per pass, so
        // switching tabs removes the previous page component and its state along with it.
        switch (this.CurrentNav)
        {
            // 打印机管理
            case PrintNavEnum.PrinterManage:
                __builder.OpenComponent<Printer.PrinterManagePage>(40);
                __builder.CloseComponent();
                break;
            // 打印任务
            case PrintNavEnum.PrintTask:
                __builder.OpenComponent<PrintTask.PrintTaskPage>(41);
                // Parameter names are passed as strings and must match public parameters on
                // PrintTaskPage; an unmatched name fails when the child sets its parameters.
                __builder.AddComponentParameter(42, "SelectType", this.SelectType);
                __builder.AddComponentParameter(43, "PrintTicketType", this.PrintTicketType);
                __builder.CloseComponent();
                break;
            // 指定后厨打印模板
            case PrintNavEnum.DishPrintConfig:
                __builder.OpenComponent<DishPrintConfig.DishPrintConfigPage>(44);
                __builder.CloseComponent();
                break;
            // 票据出样
            case PrintNavEnum.TicketOut:
                __builder.OpenComponent<TicketOut.TicketOutPage>(45);
                __builder.CloseComponent();
                break;
            // 票据样式
            case PrintNavEnum.TicketStyle:
                __builder.OpenComponent<TicketStylePage>(46);
                __builder.CloseComponent();
                break;
            // 更多设置
            case PrintNavEnum.MoreSetting:
                __builder.OpenComponent<MoreSettingPage>(47);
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
