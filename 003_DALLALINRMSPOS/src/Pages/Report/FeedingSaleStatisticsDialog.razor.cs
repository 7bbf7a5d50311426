/*
 * Renders a dialog page that queries feeding sale statistics and shows them as a paged table with
 * a totals row. The render tree is built by hand: BuildRenderTree nests a header and a main
 * section, and the main section holds a search bar (a date range and three multi-selects) above
 * the result table. The filter controls write straight into param, while the date range goes into
 * dateTimeRangeValue. SerachData copies that range into param, calls ReportApi and stores the
 * paged result in view, whose rows and first summary entry the table then renders. Searching
 * resets to page one, while page links change only the page number before querying again.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.POS.Pages.Components;
using System.Linq.Expressions;
using System.Text;
using DALLALIN.RMS.Business;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public class FeedingSaleStatisticsDialog : POS.Components.Cores.BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute to every rendered element, including elements inside the
        /// inline markup strings, so stylesheet rules scoped to this attribute match this dialog's
        /// markup.
        /// </summary>
        private const string ScopeId = "b-ayj9lmj0yd";

        /// <summary>
        /// The head uses these seven titles three times: once in the first row after the
        /// order-count column, and twice in the second row under the two group headings, which each
        /// span seven columns. Their count must match each group of values in GetAmountValues.
        /// </summary>
        private static readonly string[] AmountTitles = { "加料销售数量", "加料退数量", "加料销售金额", "加料退金额", "加料优惠金额", "加料收入", "服务费分摊收入" };

        /// <summary>
        /// Built once for the type, since it depends only on constants. It is inserted as raw
        /// markup, so the renderer does not diff its contents.
        /// </summary>
        private static readonly string TableHeadMarkup = BuildTableHeadMarkup();

        /// <summary>
        /// Holds the latest query result. BuildTableSection shows the empty placeholder while its
        /// Items are null or empty, which includes any render before the first query returns.
        /// </summary>
        private PagedList<FeedingSaleStatisticsReportResponseModel> view = new PagedList<FeedingSaleStatisticsReportResponseModel>();
        private ReportApi api = new ReportApi();
        /// <summary>
        /// Recomputed after each successful query. The pager is rendered only when this exceeds
        /// one.
        /// </summary>
        private int pageCount = 1;
        private FeedingSaleStatisticsParamModel param = new FeedingSaleStatisticsParamModel();

        private List<SelectedItem> feedingItems = new List<SelectedItem>();
        private List<SelectedItem> orderSourceItems = new List<SelectedItem>();
        private List<SelectedItem> orderTypeItems = new List<SelectedItem>();
        /// <summary>
        /// Defaults to the 30 days before today through today, both at midnight. It is kept apart
        /// from param and copied into it on every query.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date,
        };

        /// <summary>
        /// Fills the three filter option lists, then runs the first query with the default range
        /// and no selections.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                // Only cache entries with RequestType 1 are offered. Each option's value is the id
                // converted to text.
                feedingItems = DataCache.Instance.Cookings.Where(x => x.RequestType == 1).Select(x => new SelectedItem() { Text = x.RequestName, Value = $"{x.RequestId}" }).ToList();

                // Each enum option has the member's description as its label and its numeric value
                // as text.
                orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem() { Text = x.GetDescription(), Value = $"{(int)x}" }).ToList();
                orderTypeItems = EnumUtil.GetEnumList<OrderType>().Select(x => new SelectedItem() { Text = x.GetDescription(), Value = $"{(int)x}" }).ToList();
                await SerachData();
            });
            await base.OnInitializedAsync();
        }

        #region 事件

        /// <summary>
        /// 查询条件
        /// </summary>
        public async Task OnSearch()
        {
            // Resets to the first page because new filters may give fewer pages than the current
            // page number.
            param.PageNum = 1;
            await SerachData();
        }

        #endregion

        #region  方法

        /// <summary>
        /// 数据查询，并赋值
        /// </summary>
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The range is copied here on every call, so every query uses the range
                    // currently shown, including queries started by page clicks.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var result = await api.GetFeedingSaleStatisticsData(param);
                    // Null lists from the API are replaced with empty ones, so view never holds
                    // null collections after a query.
                    result.SummaryData = result.SummaryData ?? [];
                    result.Items = result.Items ?? [];
                    // Ceiling division: 45 rows with a page size of 20 gives (45 + 19) / 20 = 3
                    // pages, and zero rows gives 0, which hides the pager.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                    // view is replaced only after the call returns. If the call throws, the
                    // previous result and page count stay as they were and the message is shown
                    // instead.
                    view = result;
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            });
        }

        async Task OnPageClick(int pageIndex)
        {
            // Only the page number changes here. Selections already written into param by the
            // filter controls apply even if the search button has not been pressed.
            param.PageNum = pageIndex;
            await SerachData();
        }

        #endregion

        #region 页面

        /// <summary>
        /// Blazor's diffing expects sequence numbers that are fixed for each source position. Each
        /// helper opens a region, so it can restart numbering at 0 without colliding with its
        /// caller.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "FeedingSaleStatisticsDialog");
            builder.AddAttribute(3, ScopeId);
            BuildHeader(builder, 4);
            BuildMain(builder, 5);
            builder.CloseElement();
        }

        /// <summary>
        /// Uses sequence, sequence + 1 and sequence + 2, so callers step by three after each call.
        /// The caller must close the element.
        /// </summary>
        private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
        {
            builder.OpenElement(sequence, elementName);
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, ScopeId);
        }

        private void BuildHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "header", "page__header");
            OpenScopedElement(builder, 3, "nav", "m-navbar");
            OpenScopedElement(builder, 6, "div", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back button calls the base dialog's Close.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(12, ScopeId);
            builder.AddMarkupContent(13, $"<i class=\"iconfont icon-back\" {ScopeId}>返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(14, $"<div class=\"m-navbar__title\" {ScopeId}><span {ScopeId}>加料销售统计</span></div>");
            // Closes the left part of the bar. The three closes after the top-bar component end
            // the right part, the nav and the header, in that order.
            builder.CloseElement();
            OpenScopedElement(builder, 15, "div", "m-navbar__right");
            builder.OpenComponent<TopBarCommonComp>(18);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildMain(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "main", "page__main");
            OpenScopedElement(builder, 3, "div", "m-table-layout");
            BuildSearchBar(builder, 6);
            BuildTableSection(builder, 7);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each search item takes a single sequence number here, because BuildSearchItem opens its
        /// own region.
        /// </summary>
        private void BuildSearchBar(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-table-layout__search-bar");
            OpenScopedElement(builder, 3, "div", "m-search-bar");
            BuildSearchItem(builder, 6, "营业日期", BuildDateRange);
            // Each fragment gets the current value and a setter that writes the selection straight
            // into param. Nothing is queried until the button is pressed.
            BuildSearchItem(builder, 7, "订单来源", MultiSelectFragment(orderSourceItems, param.OrderSourceTypes, value => param.OrderSourceTypes = value, () => param.OrderSourceTypes));
            BuildSearchItem(builder, 8, "订单类型", MultiSelectFragment(orderTypeItems, param.OrderTypes, value => param.OrderTypes = value, () => param.OrderTypes));
            BuildSearchItem(builder, 9, "加料名称", MultiSelectFragment(feedingItems, param.RequestIds, value => param.RequestIds = value, () => param.RequestIds));
            OpenScopedElement(builder, 10, "div", "m-search-bar__item");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "m-search-bar__btn m-search-bar__btn--submit");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
            builder.AddAttribute(16, ScopeId);
            builder.AddMarkupContent(17, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The label is inserted as raw markup rather than text content, so it must not contain
        /// markup characters.
        /// </summary>
        private static void BuildSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-search-bar__item");
            builder.AddMarkupContent(3, $"<div class=\"m-search-bar__label\" {ScopeId}>{label}</div>");
            OpenScopedElement(builder, 4, "div", "m-search-bar__control");
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Value, ValueChanged and ValueExpression together form the two-way binding. The callback
        /// only stores the new range, and the next query picks it up.
        /// </summary>
        private void BuildDateRange(RenderTreeBuilder builder)
        {
            Expression<Func<DateTimeRangeValue>> valueExpression = () => dateTimeRangeValue;
            builder.OpenComponent<DateTimeRange>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(2, "ShowSidebar", true);
            builder.AddComponentParameter(3, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(4, "RenderMode", DateTimeRangeRenderMode.Single);
            builder.AddComponentParameter(5, "ShowClearButton", false);
            builder.AddComponentParameter(6, "Value", dateTimeRangeValue);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment rather than rendering in place, so BuildSearchItem can put it inside
        /// its control wrapper. The fragment is rebuilt on each render, so value reflects what
        /// param holds at that render.
        /// </summary>
        private RenderFragment MultiSelectFragment<TValue>(IEnumerable<SelectedItem> items, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => builder =>
        {
            builder.OpenComponent<MultiSelect<TValue>>(0);
            builder.AddComponentParameter(1, "ShowSearch", true);
            builder.AddComponentParameter(2, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(3, "PlaceHolder", "全部");
            builder.AddComponentParameter(4, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddComponentParameter(5, "Items", items);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// The table, and with it the pager, appears only when the result has rows. Otherwise only
        /// the empty placeholder is rendered.
        /// </summary>
        private void BuildTableSection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-table-layout__table-section");
            if (view.Items?.Count > 0)
            {
                OpenScopedElement(builder, 3, "div", "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(6, "table");
                builder.AddAttribute(7, ScopeId);
                builder.AddMarkupContent(8, TableHeadMarkup);
                builder.OpenElement(9, "tbody");
                builder.AddAttribute(10, ScopeId);
                // Every row reuses sequences 11 to 20. No keys are set, so rows are matched by
                // position when the result changes.
                foreach (var item in view.Items)
                {
                    builder.OpenElement(11, "tr");
                    builder.AddAttribute(12, ScopeId);
                    builder.OpenElement(13, "td");
                    builder.AddAttribute(14, "class", "m-table__sticky-left");
                    builder.AddAttribute(15, ScopeId);
                    builder.AddContent(16, item.RowNum);
                    builder.CloseElement();
                    builder.OpenElement(17, "td");
                    builder.AddAttribute(18, ScopeId);
                    builder.AddContent(19, item.FeedingName);
                    builder.CloseElement();
                    BuildAmountCells(builder, 20, item);
                    builder.CloseElement();
                }
                // Only the first summary entry is shown. The dash fills the name column so the
                // totals cells line up under the same 24 head columns.
                if (view.SummaryData?.Count > 0)
                {
                    builder.OpenElement(21, "tr");
                    builder.AddAttribute(22, ScopeId);
                    builder.AddMarkupContent(23, $"<td class=\"m-table__sticky-left\" {ScopeId}>合计</td><td {ScopeId}>--</td>");
                    BuildAmountCells(builder, 24, view.SummaryData[0]);
                    builder.CloseElement();
                }
                // These three closes end the tbody, the table and the table wrapper.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(25);
                    builder.AddComponentParameter(26, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(27, "PageCount", pageCount);
                    // The handler sets param.PageNum and queries again. PageIndex is read back
                    // from param, so the pager shows the page that was actually requested.
                    builder.AddComponentParameter(28, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.AddComponentParameter(30, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(29, $"<div class=\"m-empty\" {ScopeId}><span class=\"m-empty__text\" {ScopeId}>暂无数据</span></div>");
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one cell per entry of GetAmountValues inside its own region, so every cell in
        /// the loop reuses sequences 0 to 2.
        /// </summary>
        private static void BuildAmountCells(RenderTreeBuilder builder, int sequence, FeedingSaleStatisticsReportResponseModel item)
        {
            builder.OpenRegion(sequence);
            foreach (var value in GetAmountValues(item))
            {
                builder.OpenElement(0, "td");
                builder.AddAttribute(1, ScopeId);
                builder.AddContent(2, value);
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Values follow the head's column order: the order count plus seven totals, then the seven
        /// Alone values, then the seven Related values, 22 in all. With the number and name cells,
        /// each row has 24 cells.
        /// </summary>
        private static object[] GetAmountValues(FeedingSaleStatisticsReportResponseModel item) => new object[]
        {
            item.FeedingTotalNum,
            item.FeedingSaleNum,
            item.FeedingReturnNum,
            item.FeedingSaleAmount,
            item.FeedingReturnAmount,
            item.PromoAmount,
            item.IncomeAmount,
            item.ServiceIncomeAmount,

            item.AloneFeedingSaleNum,
            item.AloneFeedingReturnNum,
            item.AloneFeedingSaleAmount,
            item.AloneFeedingReturnAmount,
            item.AlonePromoAmount,
            item.AloneIncomeAmount,
            item.AloneServiceIncomeAmount,

            item.RelatedFeedingSaleNum,
            item.RelatedFeedingReturnNum,
            item.RelatedFeedingSaleAmount,
            item.RelatedFeedingReturnAmount,
            item.RelatedPromoAmount,
            item.RelatedIncomeAmount,
            item.RelatedServiceIncomeAmount,
        };

        /// <summary>
        /// In the first row, the number column and nine further columns (name, order count and the
        /// seven titles) each span both rows, followed by two group headings of seven columns each.
        /// The second row fills those 14 columns with AmountTitles twice, giving 1 + 9 + 14 = 24
        /// columns.
        /// </summary>
        private static string BuildTableHeadMarkup()
        {
            var html = new StringBuilder();
            html.Append($"<thead {ScopeId}><tr {ScopeId}>");
            html.Append($"<th rowspan=\"2\" colspan=\"1\" class=\"m-table__sticky-left\" {ScopeId}>序号</th>");
            foreach (var title in new[] { "加料名称", "加料点单数量" }.Concat(AmountTitles))
            {
                html.Append($"<th rowspan=\"2\" colspan=\"1\" {ScopeId}>{title}</th>");
            }
            foreach (var group in new[] { "单独售卖", "关联售卖" })
            {
                html.Append($"<th rowspan=\"1\" colspan=\"7\" class=\"m-table__th--border-bottom\" {ScopeId}>{group}</th>");
            }
            html.Append($"</tr><tr {ScopeId}>");
            foreach (var title in AmountTitles.Concat(AmountTitles))
            {
                html.Append($"<th {ScopeId}>{title}</th>");
            }
            html.Append("</tr></thead>");
            return html.ToString();
        }

        #endregion
    }
}
