/*
 * Shows a dialog listing the balance changes of one member card, page by page, with a back button
 * that closes the dialog with true. On initialization it builds the request from the card id,
 * loads the first page and then the card details through MemberApi, each call wrapped in a loading
 * indicator. Every page click goes through the same loader, which overwrites the request's page
 * number, replaces the visible rows and recomputes the page count. The markup is built by hand in
 * BuildRenderTree, which reads FlowList and PageCount and adds the scope attribute to each element
 * it opens.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Pages.Member
{
    public class MemberCardBalanceFlowDialog : BaseDialog<bool>
    {
        /// <summary>
        /// Added with no value to each element opened in BuildRenderTree and inside each markup
        /// string, so the attribute has to stay the same everywhere it is used.
        /// </summary>
        private const string ScopeAttribute = "b-4439ww8pvu";

        /// <summary>
        /// The card whose flow is listed; it is copied into PageRequest once during initialization,
        /// so setting it afterwards does not change later page loads.
        /// </summary>
        [Parameter]
        public long CardId { get; set; }

        /// <summary>
        /// Total number of pages for the current query; the pager is rendered only when this is
        /// above 1.
        /// </summary>
        int PageCount { get; set; }

        /// <summary>
        /// Filled after the first page of flow has loaded, by a separate call that runs second.
        /// </summary>
        CardDetailVModel CardInfo { get; set; }

        public List<MemberCardBalanceFlowResponse> FlowList { get; set; }

        List<SelectedItem> BusinessTypeList { get; set; }

        /// <summary>
        /// Shared by every page load: OnPageClick changes only PageNum, so the page size of 10 and
        /// the card id stay fixed.
        /// </summary>
        QueryAccountFlowPageListParamModel PageRequest { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Must be created before OnPageClick(1) below, which writes PageNum into it.
            PageRequest = new QueryAccountFlowPageListParamModel { PageSize = 10, CardId = this.CardId };

            BusinessTypeList = new List<SelectedItem>();
            // Builds one option per BusinessType value, with the enum's description as its text
            // and the member name as its value.
            foreach (Enum value in Enum.GetValues(typeof(BusinessType)))
            {
                BusinessTypeList.Add(new SelectedItem { Text = value.GetDescription(), Value = value.ToString() });
            }
            // The flow list is loaded before the card details, so the table can show before
            // CardInfo is set.
            await OnPageClick(1);

            await this.InvokeInLoading(async () =>
            {
                CardInfo = await new MemberApi().GetMemberCardById(this.CardId);
                return true;
            }, "加载中，请稍候...", null, null, 0);


            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Handles the navbar's back button by closing the dialog with the result true.
        /// </summary>
        private async Task GoBack()
        {
            await Close(true);
        }

        /// <summary>
        /// Loads one page of balance flow for the card; BuildRenderTree passes it to the pager,
        /// which calls it with the clicked page index.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            await this.InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The index is stored on the shared request before the call, so the request always
                // holds the last page asked for.
                PageRequest.PageNum = pageIndex;
                var result = await new MemberApi().GetBalanceFlowPageList(PageRequest);
                FlowList = result.Items;
                // Rounds up so a partial last page still counts: 25 items at 10 per page gives 25
                // / 10 = 2, with remainder 5, so 3 pages; 20 items gives exactly 2; 0 items gives
                // 0 and no pager is shown.
                if (result.TotalCount % PageRequest.PageSize == 0)
                {
                    this.PageCount = result.TotalCount / PageRequest.PageSize;
                }
                else
                {
                    this.PageCount = result.TotalCount / PageRequest.PageSize + 1;
                }
                // Asks for a re-render because the rows and page count change inside the loader
                // callback.
                StateHasChanged();
                return true;
            }, "加载中，请稍候...", null, null, 200);
        }

        /// <summary>
        /// Sequence numbers are fixed literals tied to each position in the code, and the loop
        /// reuses 44–69 on every row, so a new element needs new literals rather than computed
        /// ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "MemberCardBalanceFlowDialog");
            builder.AddAttribute(3, ScopeAttribute);

            // header with back button, title and common top bar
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
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddAttribute(16, ScopeAttribute);
            // The whitespace strings only reproduce the spacing between inline elements in the
            // layout.
            builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {ScopeAttribute}></i>\r\n                    ");
            builder.AddMarkupContent(18, $"<span {ScopeAttribute}>返回</span>");
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n                ");
            builder.AddMarkupContent(20, $"<div class=\"m-navbar__title\" {ScopeAttribute}>\r\n                    余额\r\n                </div>");
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n            ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-navbar__right");
            builder.AddAttribute(24, ScopeAttribute);
            // The shared top bar component is added with no parameters.
            builder.OpenComponent<TopBarCommonComp>(25);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n    ");

            // main table area
            builder.OpenElement(27, "main");
            builder.AddAttribute(28, "class", "page__main");
            builder.AddAttribute(29, ScopeAttribute);
            builder.OpenElement(30, "section");
            builder.AddAttribute(31, "class", "m-table-layout");
            builder.AddAttribute(32, ScopeAttribute);
            builder.OpenElement(33, "section");
            builder.AddAttribute(34, "class", "m-table-layout__table-section");
            builder.AddAttribute(35, ScopeAttribute);

            // With no rows, or before the first page has loaded, the empty-data block below is
            // shown instead of the table and pager.
            if (FlowList != null && FlowList.Count > 0)
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "m-table m-table--layout-fixed m-table-layout__table balance-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.AddAttribute(38, ScopeAttribute);
                builder.OpenElement(39, "table");
                builder.AddAttribute(40, ScopeAttribute);
                builder.AddMarkupContent(41,
                    $"<thead {ScopeAttribute}><tr {ScopeAttribute}><th {ScopeAttribute}>类型</th>\r\n" +
                    $"                                    <th {ScopeAttribute}>余额账户</th>\r\n" +
                    $"                                    <th {ScopeAttribute}>时间</th>\r\n" +
                    $"                                    <th {ScopeAttribute}>变化金额(元)</th>\r\n" +
                    $"                                    <th {ScopeAttribute}>金额(元)</th>\r\n" +
                    $"                                    <th {ScopeAttribute}>经手人</th></tr></thead>\r\n                            ");
                builder.OpenElement(42, "tbody");
                builder.AddAttribute(43, ScopeAttribute);
                // One row per item in the current page only; earlier pages are not kept.
                foreach (var flow in FlowList)
                {
                    builder.OpenElement(44, "tr");
                    builder.AddAttribute(45, ScopeAttribute);

                    builder.OpenElement(46, "td");
                    builder.AddAttribute(47, ScopeAttribute);
                    builder.AddContent(48, flow.BusinessTypeStr);
                    builder.CloseElement();
                    builder.AddMarkupContent(49, "\r\n                                        ");

                    builder.OpenElement(50, "td");
                    builder.AddAttribute(51, ScopeAttribute);
                    builder.AddContent(52, flow.BalanceAccountTypeStr);
                    builder.CloseElement();
                    builder.AddMarkupContent(53, "\r\n                                        ");

                    builder.OpenElement(54, "td");
                    builder.AddAttribute(55, ScopeAttribute);
                    builder.AddContent(56, flow.CreatedOn.ToDateHHmmssString());
                    builder.CloseElement();
                    builder.AddMarkupContent(57, "\r\n                                        ");

                    builder.OpenElement(58, "td");
                    builder.AddAttribute(59, ScopeAttribute);
                    // The sign comes from IsAdd, not from ChangeMoney: IsAdd 1 with 50 shows "50",
                    // and any other IsAdd value with 50 shows "-50".
                    builder.AddContent(60, flow.IsAdd == 1 ? "" : "-");
                    builder.AddContent(61, flow.ChangeMoney);
                    builder.CloseElement();
                    builder.AddMarkupContent(62, "\r\n                                        ");

                    builder.OpenElement(63, "td");
                    builder.AddAttribute(64, ScopeAttribute);
                    // The balance after this change, shown as returned.
                    builder.AddContent(65, flow.AfterBalance);
                    builder.CloseElement();
                    builder.AddMarkupContent(66, "\r\n                                        ");

                    builder.OpenElement(67, "td");
                    builder.AddAttribute(68, ScopeAttribute);
                    builder.AddContent(69, flow.CreatedName);
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The pager sits inside the table section after the table, and is left out when
                // all rows fit on one page.
                if (PageCount > 1)
                {
                    builder.OpenComponent<Pagination>(70);
                    builder.AddComponentParameter(71, "Class", "table-layout__bs-pagination");
                    builder.AddComponentParameter(72, "PageCount", PageCount);
                    // Passing OnPageClick lets the pager reload the list; it updates FlowList and
                    // PageCount, which this method reads on the next render.
                    builder.AddComponentParameter(73, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(74, $"<div class=\"m-empty\" {ScopeAttribute}><span class=\"m-empty__text\" {ScopeAttribute}>暂无数据</span></div>");
            }

            // Closes, in order, the table section, the table layout, the main element and the
            // outer page section.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
