/*
 * Shows a dialog that switches between a deposit-collection form and a deposit-detail list,
 * building its markup by hand on a render tree. It opens on the collect tab. When the collect page
 * reports success through Success, the dialog either calls Close with the result (in pay-only
 * mode) or moves to the details tab, searching for the returned business number. ActiveTab and
 * SearchKeyWord are the state that BuildRenderTree and BuildHeader read. In pay-only mode the tab
 * strip is left out.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms.Mapping;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public class DepositIndexDialog : BaseDialog<DepositOrderResponseModel>
    {
        [Parameter] public DepositInitVModel InitData { get; set; }
        [Parameter] public bool OnlyPayDeposit { get; set; } = false;
        [Parameter] public bool CheckCustomerInfo { get; set; } = true;

        /// <summary>
        /// Added to every element so the component's scoped styles match. The literal back-button
        /// markup repeats this value, so the two must change together.
        /// </summary>
        private const string ScopeAttribute = "b-sykwu291fh";

        private readonly string TabCollect = "collect";
        private readonly string TabDetails = "details";
        private string ActiveTab = string.Empty;
        private string SearchKeyWord = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            ActiveTab = TabCollect;
            await base.OnInitializedAsync();
        }

        private async Task Success(DepositOrderResponseModel model)
        {
            // A null result does nothing, and the dialog stays on its current tab.
            if (model == null) return;
            if(OnlyPayDeposit)
            {
                await Close(model);               
                return;
            }
            ActiveTab = TabDetails;
            // The new order's business number becomes the details page's search keyword.
            SearchKeyWord = model.BusinessNumber;
            // Success reaches this component as a plain Func rather than an EventCallback, so
            // nothing re-renders this dialog unless this call is made.
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed and must stay unique within the tree. The header uses
            // 4–35 and main uses 36–45. Each BuildTab call takes five consecutive numbers: 25–29
            // and 31–35.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "DepositIndexDialog");
            builder.AddAttribute(3, ScopeAttribute);

            BuildHeader(builder);

            builder.AddMarkupContent(36, "\r\n    ");
            builder.OpenElement(37, "main");
            builder.AddAttribute(38, "class", "page__main");
            builder.AddAttribute(39, ScopeAttribute);
            // Pay-only mode forces the collect page whatever ActiveTab holds. Any other tab value
            // leaves main empty.
            if (OnlyPayDeposit || ActiveTab == TabCollect)
            {
                builder.OpenComponent<CollectDepositPage>(40);
                builder.AddComponentParameter(41, "InitData", InitData);
                builder.AddComponentParameter(42, "OnSuccess", new Func<DepositOrderResponseModel, Task>(Success));
                builder.AddComponentParameter(43, "CheckCustomerInfo", CheckCustomerInfo);
                builder.CloseComponent();
            }
            else if (ActiveTab == TabDetails)
            {
                builder.OpenComponent<DepositOrderListPage>(44);
                builder.AddComponentParameter(45, "SearchKeyWord", SearchKeyWord);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "header");
            builder.AddAttribute(5, "class", "page__header");
            builder.AddAttribute(6, ScopeAttribute);
            builder.OpenElement(7, "nav");
            builder.AddAttribute(8, "class", "m-navbar");
            builder.AddAttribute(9, ScopeAttribute);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-navbar__left");
            builder.AddAttribute(12, ScopeAttribute);

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-navbar__menu");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-sykwu291fh></i>\r\n                    ");
            builder.AddMarkupContent(18, "<span b-sykwu291fh>返回</span>");
            builder.CloseElement();

            // The tabs are omitted here because in pay-only mode Success closes the dialog instead
            // of switching tabs.
            if (!OnlyPayDeposit)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "m-navbar-tabs m-navbar__tabs");
                builder.AddAttribute(21, ScopeAttribute);
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
                builder.AddAttribute(24, ScopeAttribute);
                BuildTab(builder, 25, TabCollect, "收订金");
                builder.AddMarkupContent(30, "\r\n                            ");
                BuildTab(builder, 31, TabDetails, "订金明细");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the left div, the nav and the header, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildTab(RenderTreeBuilder builder, int sequence, string tab, string title)
        {
            builder.OpenElement(sequence, "div");
            // An inactive tab keeps a trailing space after the base class, which is harmless in a
            // class list.
            builder.AddAttribute(sequence + 1, "class", "m-navbar-tabs__tab " + (ActiveTab == tab ? "m-navbar-tabs__tab--active" : ""));
            // The lambda captures its own tab value. Because the callback is created with this
            // component as receiver, the dialog re-renders after ActiveTab is set.
            builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActiveTab = tab; }));
            builder.AddAttribute(sequence + 3, ScopeAttribute);
            // The title is inserted as raw markup, not escaped text.
            builder.AddMarkupContent(sequence + 4, title);
            builder.CloseElement();
        }
    }
}
