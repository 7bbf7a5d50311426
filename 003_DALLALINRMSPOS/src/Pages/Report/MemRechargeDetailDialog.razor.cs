/*
 * Shows a paged report of member stored-value transactions, with filters for a date range, order
 * number, transaction types, member phone or name, and card number. On initialization the
 * component builds the transaction-type options and loads the first page. Both the search button
 * (OnSearch) and the pager (OnPageClick) go through SerachData. SerachData copies the date range
 * into the shared param object, calls the report API, computes the page count and replaces the
 * displayed data. BuildRenderTree draws the navbar, the search bar bound straight to param's
 * fields, and a two-row-header table with a totals row and pagination.
 */
#pragma warning disable IDE0005
#pragma warning disable IDE0290
#pragma warning disable BL0003
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// Dialog component whose whole UI is written by hand in BuildRenderTree instead of Razor
    /// markup, so every binding and element order below has to be kept in step manually.
    /// </summary>
    public class MemRechargeDetailDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 数据源
        /// </summary>
        private PagedList<MemRechargeDetailReportResponseModel> view = new();

        private ReportApi api = new ReportApi();

        /// <summary>
        /// Starts at 1 so the pager stays hidden until a load computes a larger value.
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// Shared query state: the search inputs write their fields directly, the pager and
        /// OnSearch set PageNum, and SerachData fills the dates just before each call.
        /// </summary>
        private MemRechargeDetailParamModel param = new MemRechargeDetailParamModel();

        private List<SelectedItem> businessTypeListItems = new();

        private List<SelectedItem> cardTypeItems = new();

        /// <summary>
        /// Defaults to midnight thirty days ago through today's midnight, evaluated once when the
        /// dialog instance is created.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date
        };

        /// <summary>
        /// Two header rows: the thirteen rowspan-2 cells span both rows, and the two colspan-3
        /// groups get their sub-headers in the second row. That gives 13 + 3 + 3 = 19 header cells
        /// over 17 columns (11 single columns plus two groups of three). Each data row writes
        /// exactly 17 td cells. The totals row writes 1 + 8 + 3 + 5 = 17, so adding or removing a
        /// column means changing all three places.
        /// </summary>
        private const string TableHeaderMarkup =
            "<thead><tr>" +
            "<th rowspan=\"2\" colspan=\"1\" class=\"m-table__sticky-left\">序号</th>" +
            "<th rowspan=\"2\" colspan=\"1\">卡号</th>" +
            "<th rowspan=\"2\" colspan=\"1\">会员名称</th>" +
            "<th rowspan=\"2\" colspan=\"1\">卡种类</th>" +
            "<th rowspan=\"2\" colspan=\"1\">开卡门店</th>" +
            "<th rowspan=\"2\" colspan=\"1\">交易订单号</th>" +
            "<th rowspan=\"2\" colspan=\"1\">交易门店</th>" +
            "<th rowspan=\"2\" colspan=\"1\">交易类型</th>" +
            "<th rowspan=\"2\" colspan=\"1\">说明</th>" +
            "<th rowspan=\"1\" colspan=\"3\" class=\"m-table__th--border-bottom\">交易金额</th>" +
            "<th rowspan=\"1\" colspan=\"3\" class=\"m-table__th--border-bottom\">交易后金额</th>" +
            "<th rowspan=\"2\" colspan=\"1\">操作员</th>" +
            "<th rowspan=\"2\" colspan=\"1\">交易时间</th>" +
            "</tr><tr>" +
            "<th>实储金额</th>" +
            "<th>赠储金额</th>" +
            "<th>储值金额</th>" +
            "<th>实储金额</th>" +
            "<th>赠储金额</th>" +
            "<th class=\"m-table__th--border-right\">储值金额</th>" +
            "</tr></thead>";

        protected override async Task OnInitializedAsync()
        {
            // The setup runs through the base dialog's Invoke helper, and base initialization runs
            // only after it completes.
            await Invoke(async () =>
            {
                // Stored-value transaction types offered in the type filter. The options appear in
                // the order of this list followed by the two lists below.
                List<BusinessType> businessTypes =
                [
                    BusinessType.储值_现金充值,
                    BusinessType.储值_刷卡充值,
                    BusinessType.储值_微信充值,
                    BusinessType.储值_支付宝充值,
                    BusinessType.储值_闪礼支付,
                    BusinessType.储值_其他充值,

                    BusinessType.储值_使用储值,
                    BusinessType.储值_后台推送支付,
                    BusinessType.储值_后台推送退款,
                    BusinessType.储值_会员调账,
                ];

                List<BusinessType> businessTypes1 =
                [
                    BusinessType.储值_开卡,
                    BusinessType.储值_续费,
                    BusinessType.储值_修改有效期,
                ];

                List<BusinessType> businessTypes2 =
                [
                    BusinessType.储值_工本费退款,
                    BusinessType.储值_虚拟币充值老会员处理
                ];

                // Each option's Value is the enum's integer as a string, so the List<int>-bound
                // multi-select maps a chosen option back to its enum number. A missing description
                // becomes empty text instead of null.
                businessTypeListItems.AddRange(businessTypes.Select(x => new SelectedItem()
                {
                    Text = x.GetDescription() ?? "",
                    Value = $"{(int)x}"
                }));
                businessTypeListItems.AddRange(businessTypes1.Select(x => new SelectedItem()
                {
                    Text = x.GetDescription() ?? "",
                    Value = $"{(int)x}"
                }));
                businessTypeListItems.AddRange(businessTypes2.Select(x => new SelectedItem()
                {
                    Text = x.GetDescription() ?? "",
                    Value = $"{(int)x}"
                }));
                // Two fixed card-type options; the value strings are not enum-derived.
                cardTypeItems = new List<SelectedItem>()
                {
                    new SelectedItem()
                    {
                        Text="会员卡",
                        Value="1"
                    },
                    new SelectedItem()
                    {
                        Text="礼品卡",
                        Value="2"
                    }
                };
                // The first load uses the default thirty-day range, page settings from a fresh
                // param, and no other filters.
                await SerachData();
            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Resets to page 1 before querying, because new filters can yield fewer pages than the
        /// current page number.
        /// </summary>
        public async Task OnSearch()
        {
            param.PageNum = 1;
            await SerachData();
        }

        /// <summary>
        /// Shared loader for init, search and paging. It reads every filter from param at call
        /// time, so a page click also applies whatever has been typed into the inputs since the
        /// last search.
        /// </summary>
        public async Task SerachData()
        {
            // The whole request runs inside InvokeInLoading with the loading text passed as its
            // message.
            await this.InvokeInLoading(async () =>
            {
                try
                {
                    // The picker writes only to dateTimeRangeValue, so date changes reach the
                    // query only here, when a load runs.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var res = await api.GetRechargeDetailData(param);
                    // Missing lists from the API are replaced with empty ones, so the view never
                    // holds null collections.
                    res.SummaryData ??= new List<MemRechargeDetailReportResponseModel>();
                    res.Items ??= new List<MemRechargeDetailReportResponseModel>();
                    // Ceiling division. For example, TotalCount 45 with PageSize 20 gives (45 +
                    // 19) / 20 = 3 pages, and TotalCount 0 gives 19 / 20 = 0, which keeps the
                    // pager hidden.
                    pageCount = (res.TotalCount + param.PageSize - 1) / param.PageSize;
                    // Assigned last, so an exception thrown by the API leaves both view and the
                    // earlier pageCount untouched.
                    view = res;
                }
                catch (Exception e)
                {
                    // Any failure, including from the API call, is reported in an error dialog
                    // instead of propagating out of the loader.
                    await AlertDialog.ShowErrorMessage(e?.Message);
                }
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// The pager supplies the page number directly; the filters stay as they currently are in
        /// param.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }

        /// <summary>
        /// Sequence numbers are fixed per call site, as Blazor's diffing requires. Elements written
        /// inside the row loop reuse the same numbers on every iteration, so rows are matched by
        /// position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "MemRechargeDetailDialog");

            // 顶部导航
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back icon closes the dialog through the base class's Close.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\">返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\"><span>储值明细</span></div>");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__right");
            builder.OpenComponent<TopBarCommonComp>(16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "main");
            builder.AddAttribute(18, "class", "page__main");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-table-layout");

            // 查询条件
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-table-layout__search-bar");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "m-search-bar");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-search-bar__item");
            builder.AddMarkupContent(27, "<div class=\"m-search-bar__label\">交易日期</div>");
            builder.OpenComponent<DateTimeRange>(28);
            builder.AddComponentParameter(29, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(30, "ShowSidebar", true);
            builder.AddComponentParameter(31, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(32, "RenderMode", DateTimeRangeRenderMode.Single);
            builder.AddComponentParameter(33, "ShowClearButton", false);
            // Value, ValueChanged and ValueExpression together form the manual equivalent of
            // @bind-Value on dateTimeRangeValue. The callback stores each picked range, and the
            // query reads it in SerachData.
            builder.AddComponentParameter(34, "Value", dateTimeRangeValue);
            builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
            builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-search-bar__item");
            builder.AddMarkupContent(39, "<div class=\"m-search-bar__label\">交易单号</div>");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-search-bar__control");
            builder.OpenComponent<BootstrapInput<string>>(42);
            builder.AddComponentParameter(43, "class", "page-form__bs-input");
            builder.AddComponentParameter(44, "maxlength", "50");
            // Bound straight to param.OrderNo, so the typed text becomes part of the next query
            // without extra copying.
            builder.AddComponentParameter(45, "Value", param.OrderNo);
            builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => param.OrderNo = value));
            builder.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => param.OrderNo));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "m-search-bar__item");
            builder.AddMarkupContent(50, "<div class=\"m-search-bar__label\">交易类型</div>");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "m-search-bar__control");
            builder.OpenComponent<MultiSelect<List<int>>>(53);
            builder.AddComponentParameter(54, "ShowSearch", true);
            builder.AddComponentParameter(55, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(56, "PlaceHolder", "全部");
            builder.AddComponentParameter(57, "Color", Color.Primary);
            // Options come from the list filled during initialization. An empty selection shows
            // the "all" placeholder and leaves BusinessTypeList as the component last set it.
            builder.AddComponentParameter(58, "Items", (IEnumerable<SelectedItem>)businessTypeListItems);
            builder.AddComponentParameter(59, "Value", param.BusinessTypeList);
            builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => param.BusinessTypeList = value));
            builder.AddComponentParameter(61, "ValueExpression", (Expression<Func<List<int>>>)(() => param.BusinessTypeList));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "m-search-bar__item");
            builder.AddMarkupContent(64, "<div class=\"m-search-bar__label\">会员信息</div>");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "m-search-bar__control");
            builder.OpenComponent<BootstrapInput<string>>(67);
            builder.AddComponentParameter(68, "class", "page-form__bs-input");
            builder.AddComponentParameter(69, "PlaceHolder", "会员手机号或姓名");
            builder.AddComponentParameter(70, "maxlength", "50");
            // The placeholder asks for a member phone number or name; the text goes to the API
            // unchanged as MemberInfo.
            builder.AddComponentParameter(71, "Value", param.MemberInfo);
            builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => param.MemberInfo = value));
            builder.AddComponentParameter(73, "ValueExpression", (Expression<Func<string>>)(() => param.MemberInfo));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "m-search-bar__item");
            builder.AddMarkupContent(76, "<div class=\"m-search-bar__label\">卡号</div>");
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "m-search-bar__control");
            builder.OpenComponent<BootstrapInput<string>>(79);
            builder.AddComponentParameter(80, "class", "page-form__bs-input");
            builder.AddComponentParameter(81, "maxlength", "50");
            builder.AddComponentParameter(82, "Value", param.CardNo);
            builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => param.CardNo = value));
            builder.AddComponentParameter(84, "ValueExpression", (Expression<Func<string>>)(() => param.CardNo));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "m-search-bar__item");
            builder.OpenElement(87, "button");
            builder.AddAttribute(88, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The search button awaits OnSearch, which resets to page 1 before loading.
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearch()));
            builder.AddContent(90, "查询");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // 数据表格
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "m-table-layout__table-section");
            // The table, totals row and pager render only when the current page has rows. A null
            // or empty Items shows the empty-state message instead.
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(95, "table");
                builder.AddMarkupContent(96, TableHeaderMarkup);
                builder.OpenElement(97, "tbody");
                // Writes the 17 cells in the same column order as TableHeaderMarkup: the nine info
                // columns, three change amounts, three after-balance amounts, the operator and the
                // time.
                foreach (var item in view.Items)
                {
                    builder.OpenElement(98, "tr");
                    builder.OpenElement(99, "td");
                    builder.AddAttribute(100, "class", "m-table__sticky-left");
                    builder.AddContent(101, item.RowNum);
                    builder.CloseElement();
                    builder.OpenElement(102, "td");
                    builder.AddContent(103, item.CardNo);
                    builder.CloseElement();
                    builder.OpenElement(104, "td");
                    builder.AddContent(105, item.MemberName);
                    builder.CloseElement();
                    builder.OpenElement(106, "td");
                    builder.AddContent(107, item.CardTypeName);
                    builder.CloseElement();
                    builder.OpenElement(108, "td");
                    builder.AddContent(109, item.OpenCardOrgName);
                    builder.CloseElement();
                    builder.OpenElement(110, "td");
                    builder.AddContent(111, item.OrderNo);
                    builder.CloseElement();
                    builder.OpenElement(112, "td");
                    builder.AddContent(113, item.OrgName);
                    builder.CloseElement();
                    builder.OpenElement(114, "td");
                    builder.AddContent(115, item.BusinessTypeStr);
                    builder.CloseElement();
                    builder.OpenElement(116, "td");
                    builder.AddContent(117, item.Description);
                    builder.CloseElement();
                    builder.OpenElement(118, "td");
                    builder.AddContent(119, item.ChangeSelfBalance);
                    builder.CloseElement();
                    builder.OpenElement(120, "td");
                    builder.AddContent(121, item.ChangeGiveAmount);
                    builder.CloseElement();
                    builder.OpenElement(122, "td");
                    builder.AddContent(123, item.ChangeRechargeAmount);
                    builder.CloseElement();
                    builder.OpenElement(124, "td");
                    builder.AddContent(125, item.AfterSelfBalance);
                    builder.CloseElement();
                    builder.OpenElement(126, "td");
                    builder.AddContent(127, item.AfterGiveAmount);
                    builder.CloseElement();
                    builder.OpenElement(128, "td");
                    builder.AddContent(129, item.AfterRechargeAmount);
                    builder.CloseElement();
                    builder.OpenElement(130, "td");
                    builder.AddContent(131, item.OperatorName);
                    builder.CloseElement();
                    builder.OpenElement(132, "td");
                    builder.AddContent(133, item.OperatorTimeStr);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Only the first summary entry is shown. It totals just the three change amounts,
                // and the after-balance columns get dashes because running balances cannot be
                // summed.
                if (view.SummaryData?.Count > 0)
                {
                    var summary = view.SummaryData[0];
                    builder.OpenElement(134, "tr");
                    // The totals label plus eight dashes fill the nine info columns that precede
                    // the change-amount group.
                    builder.AddMarkupContent(135, "<td class=\"m-table__sticky-left\">合计</td>" +
                        "<td>--</td><td>--</td><td>--</td><td>--</td><td>--</td><td>--</td><td>--</td><td>--</td>");
                    builder.OpenElement(136, "td");
                    builder.AddContent(137, summary.ChangeSelfBalance);
                    builder.CloseElement();
                    builder.OpenElement(138, "td");
                    builder.AddContent(139, summary.ChangeGiveAmount);
                    builder.CloseElement();
                    builder.OpenElement(140, "td");
                    builder.AddContent(141, summary.ChangeRechargeAmount);
                    builder.CloseElement();
                    // Five dashes fill the three after-balance columns plus the operator and time
                    // columns, completing the 17 cells.
                    builder.AddMarkupContent(142, "<td>--</td><td>--</td><td>--</td><td>--</td><td>--</td>");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The pager is hidden when everything fits on one page. PageIndex is fed from
                // param.PageNum so it highlights the page that was actually loaded.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(143);
                    builder.AddComponentParameter(144, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(145, "PageCount", pageCount);
                    builder.AddComponentParameter(146, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.AddComponentParameter(148, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // The empty-state message replaces the table whenever no rows are loaded,
                // including when a query succeeds with zero results.
                builder.AddMarkupContent(147, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            // These closes match, in order, the table section, the table layout, the main element
            // and the outer page div.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
