/*
 * Renders a package sales statistics report dialog, building all markup by hand through
 * RenderTreeBuilder: a search bar with a date range and two multi-selects, three tabs that pick
 * the statistics type, a result table with a totals row, and paging. The search controls and tabs
 * write into the shared `param` and `dateTimeRangeValue` fields. SerachData copies the date range
 * into `param`, queries ReportApi, and stores the returned page in `view` and `pageCount`, which
 * the next render reads. Searches and tab clicks reset to page 1 before querying, while page
 * clicks keep the filters and change only PageNum.
 */
using System.Linq.Expressions;

using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public class PackageStatisticsDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Every element and raw markup string carries this as a valueless attribute; scoped style
        /// rules keyed on it only match elements that have it, so new markup must add it too.
        /// </summary>
        private const string ScopeId = "b-ug3dyzl5y6";
        private const string TableClass = "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll";
        /// <summary>
        /// Header titles pair with BuildAmountCells by position (SaleNum, SaleAmount, PromoAmount,
        /// IncomeAmount), so the two orders must change together.
        /// </summary>
        private static readonly string[] AmountTitles = { "销售数量", "销售金额", "菜品优惠金额", "菜品收入" };

        /// <summary>
        /// Starts empty so that a render before the first query completes takes the empty-state
        /// branch of BuildReportTable.
        /// </summary>
        private PagedList<PackageStatisticsReportResponseModel> view = new PagedList<PackageStatisticsReportResponseModel>();

        private ReportApi api = new ReportApi();
        /// <summary>
        /// Ceiling of TotalCount / PageSize from the last successful query; the Pagination
        /// component is rendered only when it exceeds 1.
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// Single query state shared by the search controls, tabs and paging; StatisticsType (1, 2
        /// or 3) also decides which table layout BuildRenderTree emits.
        /// </summary>
        private PackageStatisticsParamModel param = new PackageStatisticsParamModel();

        List<SelectedItem> dishItems = new List<SelectedItem>();
        List<SelectedItem> dishTypeItems = new List<SelectedItem>();

        /// <summary>
        /// Defaults to the 30 days up to today, evaluated when the component is constructed; it
        /// reaches `param` only when SerachData runs, not when the picker changes.
        /// </summary>
        private DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date
        };

        protected override async Task OnInitializedAsync()
        {
            // Options are built from the cache before the first query so the multi-selects have
            // items on first render; each option's Value is the id as a string.
            await Invoke(async () =>
            {
                // 初始化菜品和菜品分类数据
                dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem { Text = x.DishName, Value = $"{x.DishId}" }).ToList();
                dishTypeItems = DataCache.Instance.DishTypes.Select(x => new SelectedItem { Text = x.DishTypeName, Value = $"{x.DishTypeId}" }).ToList();

                await SerachData();

            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Resets to page 1 so a narrower filter does not ask for a page number beyond the new
        /// result's page count.
        /// </summary>
        public async Task OnSearch()
        {
            param.PageNum = 1;
            await SerachData();
        }


        /// <summary>
        /// Runs inside the loading wrapper; on an exception the message is shown and `view` and
        /// `pageCount` keep their previous values, so the old page stays on screen.
        /// </summary>
        public async Task SerachData()
        {

            await InvokeInLoading(async () =>
            {
                try
                {
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var result = await api.GetPackageStatisticsData(param);
                    // Null lists from the API are replaced so that `view` always holds non-null
                    // collections after a successful query.
                    result.SummaryData ??= new List<PackageStatisticsReportResponseModel>();
                    result.Items ??= new List<PackageStatisticsReportResponseModel>();

                    // Integer ceiling division, e.g. TotalCount 45 and PageSize 20 give (45 + 19)
                    // / 20 = 3; TotalCount 40 gives 2, and 0 gives 0, which hides pagination.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                    this.view = result;

                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            });
        }

        /// <summary>
        /// Called by Pagination with the chosen index; the filters and the statistics type already
        /// in `param` are kept.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }

        /// <summary>
        /// Sequence numbers are fixed per call site so the diff matches elements between renders;
        /// the helpers open regions so their own numbering can restart at 0 without clashing with
        /// these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "PackageStatisticsDialog");
            builder.AddAttribute(3, ScopeId);
            BuildHeader(builder, 4);

            builder.OpenElement(5, "main");
            builder.AddAttribute(6, "class", "page__main");
            builder.AddAttribute(7, ScopeId);
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-table-layout");
            builder.AddAttribute(10, ScopeId);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-table-layout__search-bar");
            builder.AddAttribute(13, ScopeId);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-search-bar");
            builder.AddAttribute(16, ScopeId);
            // The setter lambdas write the selection straight back into `param`, and the
            // expression lambdas point validation at the same list.
            BuildSearchItem(builder, 17, "营业日期", BuildDateRange);
            BuildSearchItem(builder, 18, "菜品名称", b => BuildMultiSelect(b, dishItems, param.DishIds, ids => param.DishIds = ids, () => param.DishIds));
            BuildSearchItem(builder, 19, "菜品分类", b => BuildMultiSelect(b, dishTypeItems, param.DishTypeIds, ids => param.DishTypeIds = ids, () => param.DishTypeIds));
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "m-search-bar__item");
            builder.AddAttribute(22, ScopeId);
            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // Goes through OnSearch rather than SerachData so the page number resets.
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
            builder.AddAttribute(26, ScopeId);
            builder.AddMarkupContent(27, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "b-report-search-tab");
            builder.AddAttribute(30, ScopeId);
            // Tab numbers must match the StatisticsType checks below that choose the table layout.
            BuildStatisticsTab(builder, 31, 1, "套餐");
            BuildStatisticsTab(builder, 32, 2, "套餐+子菜");
            BuildStatisticsTab(builder, 33, 3, "子菜");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-table-layout__table-section");
            builder.AddAttribute(36, ScopeId);
            // Each layout has its own sequence (37, 38, 39) so switching tabs replaces the table
            // rather than patching one layout into another; a type outside 1–3 renders an empty
            // section.
            if (param.StatisticsType == 1)
            {
                // Each title is paired with the selector at the same index, so both arrays must
                // stay the same length and order.
                BuildReportTable(builder, 37,
                    new[] { "套餐名称", "菜品分类" },
                    new Func<PackageStatisticsReportResponseModel, string>[] { x => x.PackageName, x => x.DishTypeName });
            }
            if (param.StatisticsType == 2)
            {
                BuildReportTable(builder, 38,
                    new[] { "套餐名称", "菜品分类", "子菜名称" },
                    new Func<PackageStatisticsReportResponseModel, string>[] { x => x.PackageName, x => x.DishTypeName, x => x.ChildDishName });
            }
            if (param.StatisticsType == 3)
            {
                BuildReportTable(builder, 39,
                    new[] { "子菜名称", "菜品分类", "所属套餐" },
                    new Func<PackageStatisticsReportResponseModel, string>[] { x => x.ChildDishName, x => x.DishTypeName, x => x.PackageName });
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The back item calls Close to dismiss the dialog; the right side hosts TopBarCommonComp
        /// with no parameters.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "page__header");
            builder.AddAttribute(2, ScopeId);
            builder.OpenElement(3, "nav");
            builder.AddAttribute(4, "class", "m-navbar");
            builder.AddAttribute(5, ScopeId);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-navbar__left");
            builder.AddAttribute(8, ScopeId);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(12, ScopeId);
            builder.AddMarkupContent(13, $"<i class=\"iconfont icon-back\" {ScopeId}>返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(14, $"<div class=\"m-navbar__title\" {ScopeId}><span {ScopeId}>套餐统计表</span></div>");
            builder.CloseElement();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-navbar__right");
            builder.AddAttribute(17, ScopeId);
            builder.OpenComponent<TopBarCommonComp>(18);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The label is interpolated into raw markup, while the control fragment is rendered as
        /// real components inside the control div.
        /// </summary>
        private void BuildSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.AddAttribute(2, ScopeId);
            builder.AddMarkupContent(3, $"<div class=\"m-search-bar__label\" {ScopeId}>{label}</div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-search-bar__control");
            builder.AddAttribute(6, ScopeId);
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Value, ValueChanged and ValueExpression form Blazor's two-way binding; a change only
        /// updates the field and triggers no query.
        /// </summary>
        private void BuildDateRange(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DateTimeRange>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(2, "ShowSidebar", true);
            builder.AddComponentParameter(3, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(4, "RenderMode", DateTimeRangeRenderMode.Single);
            builder.AddComponentParameter(5, "ShowClearButton", false);
            builder.AddComponentParameter(6, "Value", dateTimeRangeValue);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
            builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
            builder.CloseComponent();
        }

        /// <summary>
        /// Same binding pattern as the date picker, but the caller supplies the setter and
        /// expression so one helper can bind either the dish list or the dish-category list in
        /// `param`.
        /// </summary>
        private void BuildMultiSelect(RenderTreeBuilder builder, List<SelectedItem> items, List<long> value, Action<List<long>> valueChanged, Expression<Func<List<long>>> valueExpression)
        {
            builder.OpenComponent<MultiSelect<List<long>>>(0);
            builder.AddComponentParameter(1, "ShowSearch", true);
            builder.AddComponentParameter(2, "IsClearable", true);
            builder.AddComponentParameter(3, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(4, "PlaceHolder", "全部");
            builder.AddComponentParameter(5, "Color", BootstrapBlazor.Components.Color.Primary);
            builder.AddComponentParameter(6, "Items", (IEnumerable<SelectedItem>)items);
            builder.AddComponentParameter(7, "Value", value);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<List<long>>(this, valueChanged));
            builder.AddComponentParameter(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The tab whose number equals the current StatisticsType gets the selected class; a click
        /// switches type and re-queries from page 1 through OnSearch.
        /// </summary>
        private void BuildStatisticsTab(RenderTreeBuilder builder, int sequence, int statisticsType, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-report-search-tab__item " + (param.StatisticsType == statisticsType ? "selected" : ""));
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                param.StatisticsType = statisticsType;
                await OnSearch();
            }));
            builder.AddAttribute(3, ScopeId);
            builder.AddMarkupContent(4, title);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Column count is 1 + nameTitles + 4, e.g. type 2 gives 1 + 3 + 4 = 8; body rows and the
        /// totals row follow the same shape so the cells line up under the headers.
        /// </summary>
        private void BuildReportTable(RenderTreeBuilder builder, int sequence, string[] nameTitles, Func<PackageStatisticsReportResponseModel, string>[] nameColumns)
        {
            builder.OpenRegion(sequence);
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", TableClass);
                builder.AddAttribute(2, ScopeId);
                builder.OpenElement(3, "table");
                builder.AddAttribute(4, ScopeId);
                // Header cells are joined into one markup string, e.g. the row-number title, then
                // the name titles, then the four amount titles.
                var headers = new[] { "序号" }.Concat(nameTitles).Concat(AmountTitles).Select(title => $"<th {ScopeId}>{title}</th>");
                builder.AddMarkupContent(5, $"<thead {ScopeId}><tr {ScopeId}>{string.Concat(headers)}</tr></thead>");
                builder.OpenElement(6, "tbody");
                builder.AddAttribute(7, ScopeId);
                foreach (var item in view.Items)
                {
                    builder.OpenElement(8, "tr");
                    builder.AddAttribute(9, ScopeId);
                    // The row number comes from the response's RowNum, not from the loop, so
                    // numbering continues across pages as the server provides it.
                    BuildCell(builder, 10, item.RowNum);
                    foreach (var column in nameColumns)
                    {
                        BuildCell(builder, 11, column(item));
                    }
                    BuildAmountCells(builder, 12, item);
                    builder.CloseElement();
                }
                // Only the first summary entry is shown; it fills the amount columns, and each
                // name column gets a "--" placeholder to keep the columns aligned.
                if (view.SummaryData?.Count > 0)
                {
                    builder.OpenElement(13, "tr");
                    builder.AddAttribute(14, ScopeId);
                    builder.AddMarkupContent(15, $"<td {ScopeId}>合计</td>");
                    foreach (var _ in nameColumns)
                    {
                        builder.AddMarkupContent(16, $"<td {ScopeId}>--</td>");
                    }
                    BuildAmountCells(builder, 17, view.SummaryData[0]);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Pagination is inside the non-empty branch, so it disappears together with the
                // table when a page has no items.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(18);
                    builder.AddComponentParameter(19, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(20, "PageCount", pageCount);
                    builder.AddComponentParameter(21, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    // PageIndex reflects `param.PageNum`, so the highlighted page follows the last
                    // value set by OnPageClick or reset by OnSearch.
                    builder.AddComponentParameter(23, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // Shown whenever the current page has no items, including before the first query
                // returns and after the type is switched to a query with no results.
                builder.AddMarkupContent(22, $"<div class=\"m-empty\" {ScopeId}><span class=\"m-empty__text\" {ScopeId}>暂无数据</span></div>");
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Cell order must match AmountTitles; the same helper serves both the detail rows and the
        /// totals row.
        /// </summary>
        private void BuildAmountCells(RenderTreeBuilder builder, int sequence, PackageStatisticsReportResponseModel data)
        {
            builder.OpenRegion(sequence);
            BuildCell(builder, 0, data.SaleNum);
            BuildCell(builder, 1, data.SaleAmount);
            BuildCell(builder, 2, data.PromoAmount);
            BuildCell(builder, 3, data.IncomeAmount);
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the value's string form inside a scoped cell; wrapping it in a region lets
        /// callers reuse the same inner sequence numbers on every call.
        /// </summary>
        private static void BuildCell(RenderTreeBuilder builder, int sequence, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, ScopeId);
            builder.AddContent(2, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

    }
}
