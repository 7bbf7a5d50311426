/*
 * Builds a credit page by hand with RenderTreeBuilder: a header with a back button and two tabs,
 * and a body that shows one child component for the active tab. The activeTab and CustomerPhone
 * fields hold the page's state, and every render reads both of them. Clicking a tab calls
 * onTabChange. The customer list child can also switch tabs through its OnSearchCustomerRecord
 * callback, which sends back a tab index and a phone that the repayment child then receives as a
 * parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Credit;

[Route("/credit-customer-list")]
public class CreditCustomerListPage : BasePage
{
    /// <summary>
    /// Added as a valueless attribute on each element and also written literally inside the raw
    /// markup strings, so a change here must be repeated in those strings.
    /// </summary>
    private const string CssScope = "b-amzz6p4292";

    /// <summary>
    /// 0 shows the customer list and 1 the repayment records; any other value leaves the body
    /// empty.
    /// </summary>
    private int activeTab = 0;
    /// <summary>
    /// Set by the child's redirect and cleared to "" by a manual tab click, so only a redirect
    /// opens the repayment tab with a phone.
    /// </summary>
    private string CustomerPhone {  get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// For example, the child sends (1, phone): the page switches to the repayment tab and that
    /// phone is passed to it on the next render.
    /// </summary>
    private void HandleCustomerRecordRedirect((int index,string phone) res)
    {
        activeTab = res.index;
        CustomerPhone = res.phone;
        StateHasChanged();
    }

    /// <summary>
    /// The callback is created with this page as receiver, so the page re-renders after the handler
    /// returns.
    /// </summary>
    private async Task onTabChange(int tab)
    {
        activeTab = tab;
        CustomerPhone = "";
    }

    private void GoBack()
    {
        NavigateToPage("navigation-menu");
    }

    /// <summary>
    /// With activeTab 1, TabClass(1) returns "m-navbar-tabs__tab m-navbar-tabs__tab--active" and
    /// TabClass(0) returns the base class followed by a trailing space.
    /// </summary>
    private string TabClass(int tab)
    {
        return "m-navbar-tabs__tab " + (activeTab == tab ? "m-navbar-tabs__tab--active" : "");
    }

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position so the renderer can diff
    /// renders; every OpenElement and OpenComponent must be matched by a close in the same order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "CreditCustomerListPage");
        builder.AddAttribute(3, CssScope);

        // header with back button and tabs
        builder.OpenElement(4, "header");
        builder.AddAttribute(5, "class", "page__header");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "nav");
        builder.AddAttribute(8, "class", "m-navbar");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-navbar__left");
        builder.AddAttribute(12, CssScope);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-navbar__menu");
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.AddAttribute(16, CssScope);
        builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-amzz6p4292></i>\r\n                    ");
        builder.AddMarkupContent(18, "<span b-amzz6p4292>返回</span>");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n                ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-navbar-tabs m-navbar__tabs");
        builder.AddAttribute(22, CssScope);
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
        builder.AddAttribute(25, CssScope);

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", TabClass(0));
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onTabChange(0)));
        builder.AddAttribute(29, CssScope);
        builder.AddMarkupContent(30, "\r\n                            挂账客户\r\n                        ");
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n                        ");

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", TabClass(1));
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onTabChange(1)));
        builder.AddAttribute(35, CssScope);
        builder.AddMarkupContent(36, "\r\n                            挂账还款明细\r\n                        ");
        builder.CloseElement();

        // Closes the tab content div, the tabs div and the left div, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\r\n            ");

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "m-navbar__right");
        builder.AddAttribute(40, CssScope);
        builder.OpenComponent<TopBarCommonComp>(41);
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the nav and then the header.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n\r\n    ");

        // body with the content of the active tab
        builder.OpenElement(43, "main");
        builder.AddAttribute(44, "class", "page__body");
        builder.AddAttribute(45, CssScope);
        // Each branch has its own sequence numbers, so changing tabs removes one child component
        // and creates the other instead of reusing it.
        if (activeTab == 0)
        {
            builder.OpenComponent<CreditCustomerListShowPage>(46);
            builder.AddComponentParameter(47, "OnSearchCustomerRecord",
                EventCallback.Factory.Create<(int, string)>(this, HandleCustomerRecordRedirect));
            builder.CloseComponent();
        }
        if (activeTab == 1)
        {
            builder.OpenComponent<CreditRepaymentRecordPage>(48);
            builder.AddComponentParameter(49, "CustomerPhone", CustomerPhone);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }
}
