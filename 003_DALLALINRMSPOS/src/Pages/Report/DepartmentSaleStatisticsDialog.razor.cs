/*
 * Shows a department sales statistics report as a dialog, with a filter bar, a paged table, a
 * totals row and page links. Initialization fills the option lists from DataCache, enums and fixed
 * entries, then loads the first page through SerachData. The filter controls write straight into
 * param and dateTimeRangeValue. OnSearch, OnPageClick and initialization all reload through
 * SerachData, which replaces view and pageCount. The markup is built directly with
 * RenderTreeBuilder, reading only view, pageCount, param and the option lists.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;


namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// Inherits BaseDialog, which supplies Invoke, InvokeInLoading, Close and AlertDialog as used
    /// below.
    /// </summary>
    public class DepartmentSaleStatisticsDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute to every element, including those written as raw markup
        /// strings, so styles keyed on this attribute apply to the whole dialog.
        /// </summary>
        private const string ScopeAttribute = "b-5vkqx1dmvr";
        /// <summary>
        /// Applied only to the first cell of the header row and of every body row, which is the
        /// row-number column.
        /// </summary>
        private const string StickyLeftClass = "m-table__sticky-left";

        /// <summary>
        /// The order and count must match the cells passed to BuildTableRow: 19 titles against 19
        /// values per data row and per totals row. Adding a column means changing both places
        /// together.
        /// </summary>
        private static readonly string[] ColumnTitles =
        {
            "序号", "部门名称", "菜品编码", "菜品名称", "销售类型", "规格", "单位", "分类名称",
            "点菜数量", "点菜金额", "销售数量", "销售金额", "退菜数量", "退菜金额", "退菜率",
            "赠送金额", "菜品优惠金额", "菜品收入", "服务费分摊收入"
        };

        /// <summary>
        /// Holds the last page loaded successfully. It starts empty, so the table shows the empty
        /// state until the first load succeeds.
        /// </summary>
        PagedList<DepartmentSaleStatisticsReportResponseModel> view = new PagedList<DepartmentSaleStatisticsReportResponseModel>();
        ReportApi api = new ReportApi();
        /// <summary>
        /// Number of result pages, recomputed on each successful load; pagination is drawn only
        /// when it exceeds 1.
        /// </summary>
        int pageCount = 1;
        /// <summary>
        /// Shared filter and paging state: the select controls write their fields directly, while
        /// PageNum, BeginTime and EndTime are set by the methods below before each request.
        /// </summary>
        DepartmentSaleStatisticsParamModel param = new DepartmentSaleStatisticsParamModel();
        List<SelectedItem> saleTypeItems = new List<SelectedItem>();
        List<SelectedItem> dishItems = new List<SelectedItem>();
        List<SelectedItem> dishTypeItems = new List<SelectedItem>();
        List<SelectedItem> orderSourceItems = new List<SelectedItem>();
        List<SelectedItem> orderTypeItems = new List<SelectedItem>();
        List<SelectedItem> departmentItems = new List<SelectedItem>();
        /// <summary>
        /// Defaults to midnight 30 days ago through midnight tomorrow, so all of today falls inside
        /// the range.
        /// </summary>
        DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date.AddDays(1)
        };

        /// <summary>
        /// Builds every option list first and loads data last, so the filter controls have their
        /// items when the first table is drawn.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.Invoke(async () =>
            {
                // Values are numeric strings because the sale type control is a Select<int> bound
                // to param.SaleType.
                saleTypeItems.Add(new SelectedItem { Text = "单品+套餐子菜", Value = "1" });
                saleTypeItems.Add(new SelectedItem { Text = "单品", Value = "2" });
                saleTypeItems.Add(new SelectedItem { Text = "套餐子菜", Value = "3" });
                // Dish, dish type and department ids are turned into strings to serve as
                // SelectedItem values for the multi-selects.
                dishItems = DataCache.Instance.Dishes.Select(x => new SelectedItem { Text = x.DishName, Value = $"{x.DishId}" }).ToList();
                dishTypeItems = DataCache.Instance.DishTypes.Select(x => new SelectedItem { Text = x.DishTypeName, Value = $"{x.DishTypeId}" }).ToList();
                // Lists every OrderSourceType value, with its description as the text and its
                // integer code as the value.
                orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem { Text = x.GetDescription(), Value = $"{(int)x}" }).ToList();
                // Unlike order sources, order types are limited to these five members, in this
                // display order.
                orderTypeItems = new List<SelectedItem>(5)
                {
                    new SelectedItem { Value = $"{(int)OrderType.DineIn}", Text = OrderType.DineIn.GetDescription() },
                    new SelectedItem { Value = $"{(int)OrderType.Takeout}", Text = OrderType.Takeout.GetDescription() },
                    new SelectedItem { Value = $"{(int)OrderType.Packup}", Text = OrderType.Packup.GetDescription() },
                    new SelectedItem { Value = $"{(int)OrderType.Delivery}", Text = OrderType.Delivery.GetDescription() },
                    new SelectedItem { Value = $"{(int)OrderType.Pickup}", Text = OrderType.Pickup.GetDescription() }
                };
                departmentItems = DataCache.Instance.Departments.Select(x => new SelectedItem { Text = x.DepartmentName, Value = $"{x.DepartmentId}" }).ToList();
                // Runs inside the same Invoke call as the list setup, after all lists are
                // assigned.
                await SerachData();
            });
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Goes back to page 1, since new filters can leave fewer pages than the current page
        /// number.
        /// </summary>
        public async Task OnSearch()
        {
            param.PageNum = 1;
            await SerachData();
        }
        /// <summary>
        /// Loads a single page for the current param and date range, inside a loading indicator.
        /// </summary>
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The date range is copied only here, so a range picked in the control has no
                    // effect until the next load.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;
                    var data = await api.GetDepartmentSaleStatisticsData(param);
                    // Null lists from the API become empty lists, so the table code sees empty
                    // results instead of null.
                    data.SummaryData ??= new List<DepartmentSaleStatisticsReportResponseModel>();
                    data.Items ??= new List<DepartmentSaleStatisticsReportResponseModel>();
                    // Ceiling division: 45 rows with PageSize 20 gives (45 + 19) / 20 = 3 pages,
                    // and 0 rows gives 0 pages.
                    pageCount = (data.TotalCount + param.PageSize - 1) / param.PageSize;
                    // Assigned only after the call succeeds; on an exception the previous view and
                    // pageCount stay on screen.
                    view = data;
                }
                catch (Exception ex)
                {
                    // Shows the exception message in an error alert instead of letting it escape
                    // the loading wrapper.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// Called by the Pagination component with the chosen page; it keeps all other filters as
        /// they are.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }

        /// <summary>
        /// Top-level layout: header, then a main area holding the search bar and table section.
        /// Each helper opens its own region, so its sequence numbers start from 0 without clashing
        /// with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            builder.AddAttribute(2, "data-flag", "DepartmentSaleStatisticsDialog");
            builder.AddAttribute(3, ScopeAttribute);
            BuildHeader(builder, 4);
            builder.OpenElement(5, "main");
            builder.AddAttribute(6, "class", "page__main");
            builder.AddAttribute(7, ScopeAttribute);
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-table-layout");
            builder.AddAttribute(10, ScopeAttribute);
            BuildSearchBar(builder, 11);
            BuildTableSection(builder, 12);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the navigation bar, with a back item on the left and the shared top bar
        /// component on the right.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "page__header");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenElement(3, "nav");
            builder.AddAttribute(4, "class", "m-navbar");
            builder.AddAttribute(5, ScopeAttribute);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-navbar__left");
            builder.AddAttribute(8, ScopeAttribute);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // Clicking the back item calls Close from the dialog base.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(12, ScopeAttribute);
            builder.AddMarkupContent(13, $"<i class=\"iconfont icon-back\" {ScopeAttribute}>返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(14, $"<div class=\"m-navbar__title\" {ScopeAttribute}><span {ScopeAttribute}>部门销售统计</span></div>");
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-navbar__right");
            builder.AddAttribute(17, ScopeAttribute);
            // Rendered with no parameters.
            builder.OpenComponent<TopBarCommonComp>(18);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the seven filter items in a fixed order, then the query button. Each item gets
        /// its own sequence, 6 to 12, inside this region.
        /// </summary>
        private void BuildSearchBar(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-table-layout__search-bar");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-search-bar");
            builder.AddAttribute(5, ScopeAttribute);

            BuildSearchItem(builder, 6, "营业日期", DateRangeControl());
            // Each multi-select gets the current value for display, a setter that writes back into
            // param, and a matching expression over the same field.
            BuildSearchItem(builder, 7, "出品部门", MultiSelectControl(departmentItems, param.DepartmentIds, value => param.DepartmentIds = value, () => param.DepartmentIds));
            BuildSearchItem(builder, 8, "销售类型", SaleTypeControl());
            BuildSearchItem(builder, 9, "菜品名称", MultiSelectControl(dishItems, param.DishIds, value => param.DishIds = value, () => param.DishIds));
            BuildSearchItem(builder, 10, "菜品分类", MultiSelectControl(dishTypeItems, param.DishTypeIds, value => param.DishTypeIds = value, () => param.DishTypeIds));
            BuildSearchItem(builder, 11, "订单来源", MultiSelectControl(orderSourceItems, param.OrderSourceTypes, value => param.OrderSourceTypes = value, () => param.OrderSourceTypes));
            BuildSearchItem(builder, 12, "订单类型", MultiSelectControl(orderTypeItems, param.OrderTypes, value => param.OrderTypes = value, () => param.OrderTypes));

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-search-bar__item");
            builder.AddAttribute(15, ScopeAttribute);
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The query button runs OnSearch, which resets to page 1 before loading.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnSearch)));
            builder.AddAttribute(19, ScopeAttribute);
            builder.AddContent(20, "查询");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one control in a labelled search-bar item. The label is placed inside a raw markup
        /// string, and the control fragment goes into the control div.
        /// </summary>
        private static void BuildSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.AddAttribute(2, ScopeAttribute);
            builder.AddMarkupContent(3, $"<div class=\"m-search-bar__label\" {ScopeAttribute}>{label}</div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-search-bar__control");
            builder.AddAttribute(6, ScopeAttribute);
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes out two-way binding by hand: Value reads the field, ValueChanged replaces it, and
        /// ValueExpression points at the same field.
        /// </summary>
        private RenderFragment DateRangeControl() => builder =>
        {
            builder.OpenComponent<DateTimeRange>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(2, "ShowSidebar", true);
            builder.AddComponentParameter(3, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(4, "RenderMode", DateTimeRangeRenderMode.Single);
            builder.AddComponentParameter(5, "ShowClearButton", false);
            builder.AddComponentParameter(6, "Value", dateTimeRangeValue);
            // Updates only the local field; param.BeginTime and EndTime change on the next
            // SerachData call.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
            builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
            builder.CloseComponent();
        };

        /// <summary>
        /// Single select over saleTypeItems, bound to param.SaleType as an int, so the item values
        /// must parse as integers.
        /// </summary>
        private RenderFragment SaleTypeControl() => builder =>
        {
            builder.OpenComponent<Select<int>>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-select");
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Items", (IEnumerable<SelectedItem>)saleTypeItems);
            builder.AddComponentParameter(4, "Value", param.SaleType);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, value => param.SaleType = value));
            builder.AddComponentParameter(6, "ValueExpression", (Expression<Func<int>>)(() => param.SaleType));
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic so one helper can bind any param field type. The value is captured when the
        /// fragment is created, which happens on each render of the search bar.
        /// </summary>
        private RenderFragment MultiSelectControl<TValue>(List<SelectedItem> items, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => builder =>
        {
            builder.OpenComponent<MultiSelect<TValue>>(0);
            builder.AddComponentParameter(1, "ShowSearch", true);
            builder.AddComponentParameter(2, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(3, "PlaceHolder", "全部");
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.AddComponentParameter(5, "Items", (IEnumerable<SelectedItem>)items);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Draws the table only when the current page has rows; otherwise it draws a single
        /// empty-state message, and then neither the totals row nor the pagination appears.
        /// </summary>
        private void BuildTableSection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-table-layout__table-section");
            builder.AddAttribute(2, ScopeAttribute);
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "m-table m-table-layout__table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.AddAttribute(5, ScopeAttribute);
                builder.OpenElement(6, "table");
                builder.AddAttribute(7, ScopeAttribute);
                BuildTableHead(builder, 8);
                builder.OpenElement(9, "tbody");
                builder.AddAttribute(10, ScopeAttribute);
                // Each data row reuses sequence 11 inside BuildTableRow's region; the cell values
                // follow ColumnTitles order.
                foreach (var d in view.Items)
                {
                    BuildTableRow(builder, 11,
                        d.RowNum, d.DepartmentName, d.DishSerial, d.DishName, d.PackageFlagName, d.SpecName, d.UnitName, d.DishTypeName,
                        d.DishNum, d.DishAmount, d.SaleNum, d.SaleAmount, d.ReutrnNum, d.ReutrnAmount, d.ReutrnRatio,
                        d.GiftAmount, d.PromoAmount, d.IncomeAmount, d.ServiceIncomeAmount);
                }
                // Only the first SummaryData entry is used. Its descriptive columns are filled
                // with "合计" and "--", so the row keeps all 19 cells.
                if (view.SummaryData?.Count > 0)
                {
                    var summary = view.SummaryData[0];
                    BuildTableRow(builder, 12,
                        "合计", "--", "--", "--", "--", "--", "--", "--",
                        summary.DishNum, summary.DishAmount, summary.SaleNum, summary.SaleAmount, summary.ReutrnNum, summary.ReutrnAmount, summary.ReutrnRatio,
                        summary.GiftAmount, summary.PromoAmount, summary.IncomeAmount, summary.ServiceIncomeAmount);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Pagination sits after the table container but inside the table section, and
                // appears only when there are two or more pages.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(13);
                    builder.AddComponentParameter(14, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(15, "PageCount", pageCount);
                    builder.AddComponentParameter(16, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    // Sequence 17 belongs to the empty-state branch, so this parameter takes 18.
                    builder.AddComponentParameter(18, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // Shown whenever view.Items is null or empty, including before the first
                // successful load.
                builder.AddMarkupContent(17, $"<div class=\"m-empty\" {ScopeAttribute}><span class=\"m-empty__text\" {ScopeAttribute}>暂无数据</span></div>");
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// One header row built from ColumnTitles, with only the first column marked sticky.
        /// </summary>
        private static void BuildTableHead(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "thead");
            builder.AddAttribute(1, ScopeAttribute);
            builder.OpenElement(2, "tr");
            builder.AddAttribute(3, ScopeAttribute);
            // Each iteration reuses sequences 4 to 7, which is how loop output is expected to be
            // numbered in a render tree.
            for (int i = 0; i < ColumnTitles.Length; i++)
            {
                builder.OpenElement(4, "th");
                if (i == 0)
                {
                    builder.AddAttribute(5, "class", StickyLeftClass);
                }
                builder.AddAttribute(6, ScopeAttribute);
                builder.AddContent(7, ColumnTitles[i]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one table row from any mix of values. Each cell is added as content, and the
        /// first cell gets the sticky class to line up with the header.
        /// </summary>
        private static void BuildTableRow(RenderTreeBuilder builder, int sequence, params object[] cells)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, ScopeAttribute);
            for (int i = 0; i < cells.Length; i++)
            {
                builder.OpenElement(2, "td");
                if (i == 0)
                {
                    builder.AddAttribute(3, "class", StickyLeftClass);
                }
                builder.AddAttribute(4, ScopeAttribute);
                builder.AddContent(5, cells[i]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
