/*
 * Shows a dialog page with a daily business detail report: a search bar of filters bound to one
 * shared parameter object, a table whose multi-row header is built from a column tree returned by
 * ReportApi, and a pager. During initialization the order source choices are filled from the
 * OrderSourceType enum and the first page is loaded. The search button resets to page one and the
 * pager sets the chosen page, and both then call SerachData. SerachData copies the date range into
 * the parameters, fetches data, flattens the column tree through TableHeaderBuilder into header
 * rows and an ordered list of leaf keys, and recomputes the page count. The render tree is written
 * by hand, and each body cell is looked up by those leaf keys, so headers and cells stay aligned.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Report;
public class DayBusinessDetailDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Scoped-style attribute added to elements so the component's isolated CSS matches them;
    /// several literal markup strings below repeat the same attribute text, so changing it means
    /// changing those strings too.
    /// </summary>
    private const string ScopeAttribute = "b-5cdyra76sa";

    /// <summary>
    /// Last loaded report; it starts empty, so the table section shows the empty message until rows
    /// arrive.
    /// </summary>
    DataTableResponseModel view = new DataTableResponseModel();
    ReportApi api = new ReportApi();
    /// <summary>
    /// Number of pages for the pager, recomputed after each load; the pager is drawn only when it
    /// exceeds one.
    /// </summary>
    int pageCount = 1;
    /// <summary>
    /// Column keys in display order, used to pick each body and sum cell out of the row
    /// dictionaries.
    /// </summary>
    List<string> keys = new List<string>();
    List<SelectedItem> orderSourceItems = new List<SelectedItem>();
    /// <summary>
    /// Default search range runs from midnight thirty days ago to midnight tomorrow, so all of
    /// today is included.
    /// </summary>
    DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue()
    {
        Start = DateTime.Today.AddDays(-30),
        End = DateTime.Now.Date.AddDays(1)
    };
    /// <summary>
    /// Shared filter and paging state: the search bar controls write into it and SerachData sends
    /// it to the API.
    /// </summary>
    DayBusinessDetailReportParamModel param = new DayBusinessDetailReportParamModel();
    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            // Each OrderSourceType value becomes one choice, with its GetDescription text as the
            // label and its integer value as a string.
            orderSourceItems = EnumUtil.GetEnumList<OrderSourceType>().Select(x => new SelectedItem
            {
                Text = x.GetDescription(),
                Value = $"{(int)x}",
            }).ToList();
            // Loading during initialization means the first page is fetched with the default range
            // and filters before the user searches.
            await SerachData();
        });
        await base.OnInitializedAsync();
    }
    public async Task OnSearch()
    {
        // A new search starts at the first page, so a page number left over from earlier filters
        // cannot point past the new result.
        param.PageNum = 1;
        await SerachData();
    }
    public async Task SerachData()
    {
        await InvokeInLoading(async () =>
       {
           try
           {
               // The range is read only here, so a change in the picker takes effect on the next
               // search rather than immediately.
               param.BeginTime = dateTimeRangeValue.Start;
               param.EndTime = dateTimeRangeValue.End;
               var r = await api.DayBusinessDetailData(param);
               // A null response and null collections are replaced with empty ones, so the key
               // walk and the renderer can iterate without null checks; SumDatas in particular is
               // read directly in the sum row.
               r ??= new DataTableResponseModel();
               r.Columns ??= new List<DataTableColumnResponseModel>();
               r.RowDatas ??= new List<Dictionary<string, string>>();
               r.SumDatas ??= new Dictionary<string, string>();
               pageCount = r.TotalCount;
               // First pass at the keys: walks up to three levels of the column tree and keeps
               // every non-blank key, parent columns included. It stays in use only if the header
               // builder below throws.
               var keys = new List<string>();
               foreach (var column in r.Columns)
               {
                   if (!string.IsNullOrWhiteSpace(column.Key))
                   {
                       keys.Add(column.Key);
                   }
                   if (column.Children?.Count > 0)
                   {
                       foreach (var item2 in column.Children)
                       {
                           if (!string.IsNullOrWhiteSpace(item2.Key))
                           {
                               keys.Add(item2.Key);
                           }

                           if (item2.Children?.Count > 0)
                           {
                               foreach (var item3 in item2.Children)
                               {
                                   if (!string.IsNullOrWhiteSpace(item3.Key))
                                   {
                                       keys.Add(item3.Key);
                                   }
                               }
                           }
                       }
                   }

               }
               // Exceptions here are swallowed: the keys from the walk above stay in use, and if
               // ConvertToFlatTableHeaders itself throws, headerCellList keeps the header rows
               // from the previous load.
               try
               {
                   var headerBuilder = new TableHeaderBuilder();
                   // The header rows come from the same column tree, and the keys are then taken
                   // from the leaf columns, so the cells follow the leaf header order.
                   headerCellList = headerBuilder.ConvertToFlatTableHeaders(r.Columns, out var leafColumns);
                   // A null leaf key becomes an empty string, so that column shows -- unless a row
                   // has an entry under the empty key.
                   keys = leafColumns.Select(x => x.Key ?? string.Empty).ToList();
               }
               catch (Exception ex)
               {
               }


               // Keys and data are swapped in together before re-rendering, so body cells are laid
               // out against the same response they come from.
               this.keys = keys;
               this.view = r;

               // Ceiling division of total rows by page size: 45 rows with a page size of 20 gives
               // (45 + 19) / 20 = 3 pages, and 0 rows gives 0, which hides the pager. A page size
               // of zero throws here, after keys and view have already been replaced, and the
               // outer catch reports it.
               pageCount = (r.TotalCount + param.PageSize - 1) / param.PageSize;
               StateHasChanged();
           }
           catch (Exception ex)
           {
               // Any failure in the load, including one from the API call, is shown in an alert
               // instead of being rethrown.
               await AlertDialog.ShowErrorMessage(ex?.Message);
           }
       }, "加载中，请稍候...");
    }
    /// <summary>
    /// Pager callback: stores the chosen page number in the parameters and reloads with the current
    /// filters.
    /// </summary>
    private async Task OnPageClick(int pageIndex)
    {
        param.PageNum = pageIndex;
        await SerachData();
    }

    /// <summary>
    /// Sequence numbers must stay constant per call site for Blazor's diffing; each helper is
    /// wrapped in its own region so it can number from zero without clashing with the numbers used
    /// here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "DayBusinessDetailDialog");
        builder.AddAttribute(3, ScopeAttribute);

        builder.OpenRegion(4);
        RenderHeader(builder);
        builder.CloseRegion();

        builder.AddMarkupContent(5, "\r\n");

        builder.OpenElement(6, "main");
        builder.AddAttribute(7, "class", "page__main");
        builder.AddAttribute(8, ScopeAttribute);
        builder.OpenElement(9, "section");
        builder.AddAttribute(10, "class", "m-table-layout");
        builder.AddAttribute(11, ScopeAttribute);

        builder.OpenRegion(12);
        RenderSearchBar(builder);
        builder.CloseRegion();

        builder.AddMarkupContent(13, "\r\n");

        builder.OpenRegion(14);
        RenderTableSection(builder);
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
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
        // The back button invokes Close, which comes from the BaseDialog base class.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(12, ScopeAttribute);
        builder.AddMarkupContent(13, "<i class=\"iconfont icon-back\" b-5cdyra76sa>返回</i>");
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n<div class=\"m-navbar__title\" b-5cdyra76sa><span b-5cdyra76sa>每日营业明细</span></div>");
        builder.CloseElement();

        builder.AddMarkupContent(15, "\r\n");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-navbar__right");
        builder.AddAttribute(18, ScopeAttribute);
        builder.OpenComponent<TopBarCommonComp>(19);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSearchBar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "m-table-layout__search-bar m-search-bar");
        builder.AddAttribute(2, ScopeAttribute);

        // 营业日期
        builder.OpenRegion(3);
        // The summary type choice (by day, by month or total) and the date range share one search
        // item.
        RenderSearchItem(builder, "营业日期", control =>
        {
            control.OpenRegion(0);
            RenderRadioList(control, new List<SelectedItem>
            {
                new SelectedItem("0", "按日"),
                new SelectedItem("1", "按月"),
                new SelectedItem("2", "汇总")
            }, param.SumType, value => param.SumType = value, () => param.SumType);
            control.CloseRegion();

            control.AddMarkupContent(1, "\r\n");

            control.OpenComponent<DateTimeRange>(2);
            control.AddComponentParameter(3, "Class", "m-search-bar__bs-datetime-range");
            control.AddComponentParameter(4, "ShowSidebar", true);
            control.AddComponentParameter(5, "AutoCloseClickSideBar", true);
            control.AddComponentParameter(6, "RenderMode", DateTimeRangeRenderMode.Double);
            control.AddComponentParameter(7, "ShowClearButton", false);
            control.AddComponentParameter(8, "Value", dateTimeRangeValue);
            // ValueChanged stores the new range in the same field that Value reads, so the next
            // render shows the user's choice.
            control.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRangeValue = value));
            control.AddComponentParameter(10, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
            control.CloseComponent();
        });
        builder.CloseRegion();

        builder.AddMarkupContent(4, "\r\n");

        // 订单来源
        builder.OpenRegion(5);
        RenderSearchItem(builder, "订单来源", control =>
        {
            // Selected order sources are written straight into param.OrderSourceList and are sent
            // only with the next search.
            control.OpenComponent<MultiSelect<List<int>>>(0);
            control.AddComponentParameter(1, "ShowSearch", true);
            control.AddComponentParameter(2, "Class", "m-search-bar__bs-multi-select");
            control.AddComponentParameter(3, "PlaceHolder", "全部");
            control.AddComponentParameter(4, "Color", Color.Primary);
            control.AddComponentParameter(5, "Items", orderSourceItems);
            control.AddComponentParameter(6, "Value", param.OrderSourceList);
            control.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => param.OrderSourceList = value));
            control.AddComponentParameter(8, "ValueExpression", (Expression<Func<List<int>>>)(() => param.OrderSourceList));
            control.CloseComponent();
        });
        builder.CloseRegion();

        builder.AddMarkupContent(6, "\r\n");

        // 团购券支付
        builder.OpenRegion(7);
        // Chooses whether coupon payments are grouped by coupon name or by group-buying platform;
        // the choice is sent only with the next search.
        RenderSearchItem(builder, "团购券支付", control =>
        {
            RenderRadioList(control, new List<SelectedItem>
            {
                new SelectedItem("0", "按券名称查询"),
                new SelectedItem("1", "按团购平台查询")
            }, param.CouponSelectType, value => param.CouponSelectType = value, () => param.CouponSelectType);
        });
        builder.CloseRegion();

        builder.AddMarkupContent(8, "\r\n");

        // 储值支付
        builder.OpenRegion(9);
        // Chooses whether stored-value bonus amounts are counted separately from or together with
        // stored-value payments.
        RenderSearchItem(builder, "储值支付", control =>
        {
            RenderRadioList(control, new List<SelectedItem>
            {
                new SelectedItem("0", "储值赠送/分开统计"),
                new SelectedItem("1", "储值赠送/合并统计")
            }, param.MemberCardPaySelectType, value => param.MemberCardPaySelectType = value, () => param.MemberCardPaySelectType);
        });
        builder.CloseRegion();

        builder.AddMarkupContent(10, "\r\n");

        // 查询按钮
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "m-search-bar__item");
        builder.AddAttribute(13, ScopeAttribute);
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "m-search-bar__btn m-search-bar__btn--submit");
        // Goes through OnSearch rather than SerachData so the page number resets to one.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearch()));
        builder.AddAttribute(17, ScopeAttribute);
        builder.AddMarkupContent(18, "查询");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps one filter in a labeled search bar item; the caller's fragment is rendered inside the
    /// control div.
    /// </summary>
    private void RenderSearchItem(RenderTreeBuilder builder, string label, RenderFragment control)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-search-bar__item");
        builder.AddAttribute(2, ScopeAttribute);
        builder.AddMarkupContent(3, $"<div class=\"m-search-bar__label\" b-5cdyra76sa>{label}</div>\r\n");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-search-bar__control");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddContent(7, control);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders a button-style RadioList&lt;int&gt;; value is the parameter's current value at
    /// render time, and valueChanged writes the selection back into param.
    /// </summary>
    private void RenderRadioList(RenderTreeBuilder builder, List<SelectedItem> items, int value, Action<int> valueChanged, Expression<Func<int>> valueExpression)
    {
        builder.OpenComponent<RadioList<int>>(0);
        builder.AddComponentParameter(1, "Class", "m-search-bar__bs-radio-list");
        builder.AddComponentParameter(2, "Items", items);
        builder.AddComponentParameter(3, "IsButton", true);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, valueChanged));
        builder.AddComponentParameter(6, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    private void RenderTableSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "m-table-layout__table-section");
        builder.AddAttribute(2, ScopeAttribute);

        // The table, its sum row and the pager are drawn only when there is at least one data row;
        // otherwise the empty message is shown.
        if (view.RowDatas?.Count > 0)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-table-layout__table m-table m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
            builder.AddAttribute(5, ScopeAttribute);
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, ScopeAttribute);

            // 表头
            builder.OpenElement(8, "thead");
            builder.AddAttribute(9, ScopeAttribute);
            for (int row = 0; row < headerCellList.Count; row++)
            {
                // Every header row except the last gets a bottom border when there are several
                // rows; with a single header row no row gets it.
                bool borderBottom = headerCellList.Count > 1 && row < headerCellList.Count - 1;
                builder.OpenElement(10, "tr");
                builder.AddAttribute(11, ScopeAttribute);
                for (int col = 0; col < headerCellList[row].Count; col++)
                {
                    var cell = headerCellList[row][col];
                    // Only the last cell of each header row gets the right border class.
                    bool borderRight = col == headerCellList[row].Count - 1;
                    builder.OpenElement(12, "th");
                    builder.AddAttribute(13, "rowspan", cell.RowSpan);
                    builder.AddAttribute(14, "colspan", cell.ColSpan);
                    // The colspan number is also put into a modifier class, so a cell spanning 3
                    // columns gets content-table__th--3.
                    builder.AddAttribute(15, "class",
                        $"content-table__th content-table__th--{cell.ColSpan} {(borderBottom ? "m-table__th--border-bottom" : "")} {(borderRight ? "m-table__th--border-right" : "")}");
                    builder.AddAttribute(16, ScopeAttribute);
                    builder.AddContent(17, cell.Title);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(18, "\r\n");

            // 数据行
            builder.OpenElement(19, "tbody");
            builder.AddAttribute(20, ScopeAttribute);
            foreach (var rowData in view.RowDatas)
            {
                builder.OpenElement(21, "tr");
                builder.AddAttribute(22, ScopeAttribute);
                // Cells follow the key order, so a row missing a key shows -- in that position
                // instead of shifting later cells left.
                foreach (var key in keys)
                {
                    if (rowData.ContainsKey(key))
                    {
                        builder.OpenElement(23, "td");
                        builder.AddAttribute(24, ScopeAttribute);
                        builder.AddContent(25, rowData[key]);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(26, "<td b-5cdyra76sa>--</td>");
                    }
                }
                builder.CloseElement();
            }

            // 合计行
            builder.OpenElement(27, "tr");
            builder.AddAttribute(28, ScopeAttribute);
            foreach (var key in keys)
            {
                if (view.SumDatas.ContainsKey(key))
                {
                    builder.OpenElement(29, "td");
                    builder.AddAttribute(30, ScopeAttribute);
                    builder.AddContent(31, view.SumDatas[key]);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(32, "<td b-5cdyra76sa>--</td>");
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The pager receives the current page number so the highlighted page matches the
            // loaded data.
            if (pageCount > 1)
            {
                builder.OpenComponent<Pagination>(33);
                builder.AddComponentParameter(34, "Class", "m-table-layout__bs-pagination");
                builder.AddComponentParameter(35, "PageCount", pageCount);
                builder.AddComponentParameter(36, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                builder.AddComponentParameter(38, "PageIndex", param.PageNum);
                builder.CloseComponent();
            }
        }
        else
        {
            builder.AddMarkupContent(37, "<div class=\"m-empty\" b-5cdyra76sa><span class=\"m-empty__text\" b-5cdyra76sa>暂无数据</span></div>");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// One header cell with its position and spans, produced by TableHeaderBuilder and rendered as
    /// a th in RenderTableSection.
    /// </summary>
    public class FlatTableHeaderCell
    {
        /// <summary>
        ///  标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 键
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 合并行数（行跨度）
        /// </summary>
        public int RowSpan { get; set; } = 1;

        /// <summary>
        /// 合并列数（列跨度）
        /// </summary>
        public int ColSpan { get; set; } = 1;
        /// <summary>
        /// 当前行层级（0为第一层）
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 起始列索引（绝对位置）
        /// </summary>
        public int StartCol { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Tips { get; set; }

        /// <summary>
        /// 是否固定列
        /// </summary>
        public bool Fixed { get; set; } = false;
    }
    /// <summary>
    /// Header rows from the latest successful builder run, one inner list per tr in top-to-bottom
    /// order; it starts empty, so no header rows exist before the first load.
    /// </summary>
    public List<List<FlatTableHeaderCell>> headerCellList = new List<List<FlatTableHeaderCell>>();
    /// <summary>
    /// Turns a column tree into header rows with row and column spans, plus the left-to-right list
    /// of leaf columns. Example: column A with children B and C, followed by D, gives depth 2; row
    /// 0 holds A (colspan 2, rowspan 1) and D (colspan 1, rowspan 2), row 1 holds B and C, and the
    /// leaves are B, C, D.
    /// </summary>
    public class TableHeaderBuilder
    {
        /// <summary>
        /// 将表头转换为扁平化的二维列表
        /// </summary>
        public List<List<FlatTableHeaderCell>> ConvertToFlatTableHeaders(
            List<DataTableColumnResponseModel> columns,
            out List<DataTableColumnResponseModel> leafColumns)
        {
            // 计算最大深度
            int maxDepth = GetMaxDepth(columns, 0);

            // 初始化二维列表，每行一个列表
            var tableHeaders = new List<List<FlatTableHeaderCell>>();
            // One list per header row; a null or empty column list gives depth 0, and so no header
            // rows and no leaves.
            for (int i = 0; i < maxDepth; i++)
            {
                tableHeaders.Add(new List<FlatTableHeaderCell>());
            }

            leafColumns = new List<DataTableColumnResponseModel>();
            // Running leaf counter shared across the whole recursion through ref; it advances only
            // at leaves, so it gives each cell's absolute start column.
            int currentCol = 0;

            // 从根节点开始递归构建
            BuildHeadersRecursive(columns, 0, 0, maxDepth, tableHeaders, ref currentCol, leafColumns);

            return tableHeaders;
        }

        /// <summary>
        /// 递归计算树的最大深度
        /// </summary>
        private int GetMaxDepth(List<DataTableColumnResponseModel> columns, int currentDepth)
        {
            if (columns == null || columns.Count == 0)
            {
                return currentDepth;
            }

            // A non-empty level counts as one row; a column with children adds the depth of its
            // subtree, and the deepest branch decides the result.
            int maxDepth = currentDepth + 1;

            foreach (var column in columns)
            {
                if (column.Children != null && column.Children.Count > 0)
                {
                    int depth = GetMaxDepth(column.Children, currentDepth + 1);
                    maxDepth = Math.Max(maxDepth, depth);
                }
            }

            return maxDepth;
        }

        /// <summary>
        /// 递归构建表头
        /// </summary>
        /// <param name="columns">当前列列表</param>
        /// <param name="currentRow">当前行索引</param>
        /// <param name="startCol">起始列索引</param>
        /// <param name="maxDepth">最大深度</param>
        /// <param name="tableHeaders">目标二维表头列表</param>
        /// <param name="currentCol">当前列计数器</param>
        /// <param name="leafColumns">叶子节点列表</param>
        private void BuildHeadersRecursive(
            List<DataTableColumnResponseModel> columns,
            int currentRow,
            int startCol,
            int maxDepth,
            List<List<FlatTableHeaderCell>> tableHeaders,
            ref int currentCol,
            List<DataTableColumnResponseModel> leafColumns)
        {
            if (columns == null) return;

            // Cells are added to their row in depth-first order, which is also left-to-right
            // within each row, because an earlier sibling's whole subtree is finished before the
            // next sibling is handled.
            foreach (var column in columns)
            {
                // 计算列跨度
                int colSpan = CalculateColSpan(column);

                // 计算行跨度
                int rowSpan = (column.Children == null || column.Children.Count == 0)
                    ? maxDepth - currentRow
                    : 1;

                // 创建表头单元格
                var headerCell = new FlatTableHeaderCell
                {
                    Title = column.Title,
                    Key = column.Key,
                    ColSpan = colSpan,
                    RowSpan = rowSpan,
                    Level = currentRow,
                    StartCol = currentCol,
                    Tips = column.Tips,
                    Fixed = column.Fixed
                };

                // 添加到对应行
                if (currentRow < tableHeaders.Count)
                {
                    tableHeaders[currentRow].Add(headerCell);
                }

                // 收集叶子节点
                if (column.Children == null || column.Children.Count == 0)
                {
                    // Leaves are collected in depth-first order, which is the left-to-right column
                    // order the body cells follow.
                    leafColumns.Add(column);
                }

                // 递归处理子节点
                if (column.Children != null && column.Children.Count > 0)
                {
                    // The child call receives the counter by ref, so when it returns currentCol
                    // already points past this column's leaves and the next sibling starts there.
                    BuildHeadersRecursive(
                        column.Children,
                        currentRow + 1,
                        currentCol,
                        maxDepth,
                        tableHeaders,
                        ref currentCol,
                        leafColumns);
                }
                else
                {
                    // A column with a null or empty Children list counts as a leaf: it takes one
                    // column and its row span reaches the last header row, so a leaf on row 0 of a
                    // 3-row header spans 3 rows.
                    currentCol++;
                }
            }
        }

        /// <summary>
        /// 计算列跨度
        /// </summary>
        private int CalculateColSpan(DataTableColumnResponseModel column)
        {
            if (column.Children == null || column.Children.Count == 0)
            {
                return 1;
            }

            // A parent spans the sum of its children's spans, which is its leaf count; nested
            // groups are counted through recursion, so a parent with leaf B and a subgroup of two
            // leaves spans 3.
            int colSpan = 0;
            foreach (var child in column.Children)
            {
                colSpan += CalculateColSpan(child);
            }

            return colSpan;
        }
    }
}
