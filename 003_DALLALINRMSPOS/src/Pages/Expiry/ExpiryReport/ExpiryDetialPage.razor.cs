/*
 * Lists print records of expiry labels in a filterable, paged table. Each search-bar input's
 * ValueChanged handler only stores its value, either in maxMinDateTimeRangeValue or directly in
 * queryRequest. Nothing is fetched until the query button or a page link calls OnPageClick.
 * OnPageClick sets the page number and calls OnSearch, which copies the date range into
 * queryRequest, asks ExpiryService for one page, and stores the rows and a computed page count.
 * BuildRenderTree reads responseList and pageCount to draw either the table, with a pager when
 * needed, or an empty notice. The first search runs during initialization.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using DALLALIN.RMS.Business.Services.Expiry;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ResponseModel.Expiry;
using DALLALIN.RMS.Models.ParamModel.Expiry;

namespace DALLALIN.RMS.POS.Pages.Expiry.ExpiryReport
{
    /// <summary>
    /// 效期详细打印记录
    /// </summary>
    public class ExpiryDetialPage : BasePage
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-g40sbrf90s";

        /// <summary>
        /// 查询条件
        /// </summary>
        private ExpiryMaterialPrintRecordListParamModel queryRequest = new ExpiryMaterialPrintRecordListParamModel();

        /// <summary>
        /// 查询结果
        /// </summary>
        private List<ExpiryMaterialPrintRecordResponse> responseList = new List<ExpiryMaterialPrintRecordResponse>();

        /// <summary>
        /// 总页数
        /// </summary>
        private int pageCount;

        /// <summary>
        /// 效期服务
        /// </summary>
        private ExpiryService service = new ExpiryService();

        /// <summary>
        /// 打印日期范围
        /// </summary>
        private DateTimeRangeValue maxMinDateTimeRangeValue = new DateTimeRangeValue()
        {
            Start = DateTime.Today.AddDays(-30),
            End = DateTime.Now.Date.AddDays(1)
        };

        /// <summary>
        /// 清理方式选项
        /// </summary>
        private List<SelectedItem> statuesItems = new List<SelectedItem>()
        {
            new SelectedItem() { Text = "废弃", Value = "1" },
            new SelectedItem() { Text = "用完", Value = "2" }
        };

        /// <summary>
        /// 效期状态选项
        /// </summary>
        private List<SelectedItem> expiredStatuesItems = new List<SelectedItem>()
        {
            new SelectedItem() { Text = "开封启用中", Value = "1" },
            new SelectedItem() { Text = "即将过期", Value = "2" },
            new SelectedItem() { Text = "已过期", Value = "3" }
        };

        /// <summary>
        /// 初始化首次查询使用内容
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The first query uses the default window, from midnight 30 days before today to
            // midnight tomorrow, together with the fresh queryRequest's page settings. Base
            // initialization runs only after this search has finished.
            await this.OnSearch();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 加载
        /// </summary>
        private async Task OnSearch()
        {
            // The date picker writes only maxMinDateTimeRangeValue, so the range is copied into
            // the request here on every search. The name and status filters were already written
            // straight into queryRequest by their inputs.
            this.queryRequest.BeginTime = this.maxMinDateTimeRangeValue.Start;
            this.queryRequest.EndTime = this.maxMinDateTimeRangeValue.End;
            await this.InvokeInLoading(async () =>
            {
                // The try/catch sits inside the callback given to InvokeInLoading, so service
                // failures are handled here and shown as an alert.
                try
                {
                    var response = await this.service.GetExpiryMaterailPrintRecord(this.queryRequest);
                    // A null Items becomes an empty list, so the render takes the empty-notice
                    // branch instead of drawing the table.
                    this.responseList = response.Items ?? new List<ExpiryMaterialPrintRecordResponse>();
                    // This is ceiling division. For example, TotalCount 45 with PageSize 20 gives
                    // (45 + 19) / 20 = 3 pages, and TotalCount 0 gives 0 pages, which hides the
                    // pager. A PageSize of 0 throws DivideByZeroException, which the catch below
                    // reports.
                    this.pageCount = (response.TotalCount + this.queryRequest.PageSize - 1) / this.queryRequest.PageSize;
                    // Requests a render with the new rows and page count.
                    this.StateHasChanged();
                }
                catch (Exception ex)
                {
                    // When the service call itself fails, the previous rows and page count are
                    // left as they were, and only the exception message is shown.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// 页码点击
        /// </summary>
        /// <param name="pageIndex"></param> 
        private async Task OnPageClick(int pageIndex)
        {
            // The page number is stored before searching because OnSearch sends queryRequest as a
            // whole. A page link therefore resends the current filters, including any edited since
            // the last query, together with the new page.
            this.queryRequest.PageNum = pageIndex;
            await this.OnSearch();
        }

        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // CssScope is added as a valueless attribute to every element, and embedded in each
            // markup string, so that the page's scoped styles apply.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "m-table-layout");
            builder.AddAttribute(2, "data-flag", "ExpiryDetialPage");
            builder.AddAttribute(3, CssScope);

            // 查询条件
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-table-layout__search-bar m-search-bar");
            builder.AddAttribute(6, CssScope);

            // 打印日期
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-search-bar__item");
            builder.AddAttribute(9, CssScope);
            builder.AddMarkupContent(10, $"<div class=\"m-search-bar__label\" {CssScope}>打印日期</div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-search-bar__control");
            builder.AddAttribute(13, CssScope);
            builder.OpenComponent<DateTimeRange>(14);
            builder.AddComponentParameter(15, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(16, "Value", this.maxMinDateTimeRangeValue);
            // Only stores the picked range; no query runs until the button or a page link is
            // clicked.
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, (DateTimeRangeValue value) =>
            {
                this.maxMinDateTimeRangeValue = value;
            }));
            builder.AddComponentParameter(18, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => this.maxMinDateTimeRangeValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 物料名称
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "m-search-bar__item");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, $"<div class=\"m-search-bar__label\" {CssScope}>物料名称</div>");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "m-search-bar__control");
            builder.AddAttribute(26, CssScope);
            builder.OpenComponent<DallalinInput>(27);
            builder.AddComponentParameter(28, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-left");
            builder.AddComponentParameter(29, "InputType", DallalinInput.DallalinInputType.Text);
            builder.AddComponentParameter(30, "PlaceHolder", "请输入");
            builder.AddComponentParameter(31, "ShowClear", true);
            builder.AddComponentParameter(32, "UseInputEvent", true);
            builder.AddComponentParameter(33, "Value", this.queryRequest.MaterialName);
            // The name is written into the request on each change. A cleared or empty value is
            // sent as it stands on the next search.
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
            {
                this.queryRequest.MaterialName = value;
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 效期状态
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "m-search-bar__item");
            builder.AddAttribute(38, CssScope);
            builder.AddMarkupContent(39, $"<div class=\"m-search-bar__label\" {CssScope}>效期状态</div>");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-search-bar__control");
            builder.AddAttribute(42, CssScope);
            // The options carry the codes 1–3 as strings, while the bound value is a List<int>, so
            // ExpiredStatues holds the selected codes as integers.
            builder.OpenComponent<MultiSelect<List<int>>>(43);
            builder.AddComponentParameter(44, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(45, "PlaceHolder", "全部");
            builder.AddComponentParameter(46, "Color", Color.Primary);
            builder.AddComponentParameter(47, "Items", (IEnumerable<SelectedItem>)this.expiredStatuesItems);
            builder.AddComponentParameter(48, "Value", this.queryRequest.ExpiredStatues);
            builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, (List<int> value) =>
            {
                this.queryRequest.ExpiredStatues = value;
            }));
            builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<List<int>>>)(() => this.queryRequest.ExpiredStatues));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 清理方式
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "m-search-bar__item");
            builder.AddAttribute(54, CssScope);
            builder.AddMarkupContent(55, $"<div class=\"m-search-bar__label\" {CssScope}>清理方式</div>");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "m-search-bar__control");
            builder.AddAttribute(58, CssScope);
            // Same pattern as the status filter: the codes 1 and 2 from statuesItems go into
            // queryRequest.Statues.
            builder.OpenComponent<MultiSelect<List<int>>>(59);
            builder.AddComponentParameter(60, "Class", "m-search-bar__bs-multi-select");
            builder.AddComponentParameter(61, "PlaceHolder", "全部");
            builder.AddComponentParameter(62, "Color", Color.Primary);
            builder.AddComponentParameter(63, "Items", (IEnumerable<SelectedItem>)this.statuesItems);
            builder.AddComponentParameter(64, "Value", this.queryRequest.Statues);
            builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, (List<int> value) =>
            {
                this.queryRequest.Statues = value;
            }));
            builder.AddComponentParameter(66, "ValueExpression", (Expression<Func<List<int>>>)(() => this.queryRequest.Statues));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 查询按钮
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "m-search-bar__item");
            builder.AddAttribute(70, CssScope);
            builder.OpenElement(71, "button");
            builder.AddAttribute(72, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The button runs a search from the first page, so changed filters never leave the
            // query on a page that no longer exists.
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnPageClick(1)));
            builder.AddAttribute(74, CssScope);
            builder.AddMarkupContent(75, "查询");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // 表格
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "m-table-layout__table-section");
            builder.AddAttribute(79, CssScope);
            // The table and pager render only when there is at least one row; otherwise only the
            // empty notice in the else branch is written.
            if (this.responseList != null && this.responseList.Count > 0)
            {
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "m-table-layout__table m-table expiry-detial-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.AddAttribute(82, CssScope);
                builder.OpenElement(83, "table");
                builder.AddAttribute(84, CssScope);
                // The header is one raw markup string with CssScope on every tag. Its eleven
                // columns are in the same order as the eleven td cells written for each record
                // below, so adding or moving a column means changing both places.
                builder.AddMarkupContent(85,
                    $"<thead {CssScope}><tr {CssScope}>" +
                    $"<th class=\"m-table__sticky-left\" {CssScope}>序号</th>" +
                    $"<th {CssScope}>物料名称</th>" +
                    $"<th {CssScope}>物料类别</th>" +
                    $"<th {CssScope}>效期状态</th>" +
                    $"<th {CssScope}>保质期</th>" +
                    $"<th {CssScope}>存储条件</th>" +
                    $"<th {CssScope}>到期时间</th>" +
                    $"<th {CssScope}>打印时间</th>" +
                    $"<th {CssScope}>清理方式</th>" +
                    $"<th {CssScope}>清理时间</th>" +
                    $"<th {CssScope}>操作人</th>" +
                    "</tr></thead>");
                builder.OpenElement(86, "tbody");
                builder.AddAttribute(87, CssScope);
                // Sequence numbers 88–133 repeat for every row, and no keys are set, so Blazor
                // matches rows by position between renders.
                foreach (var record in this.responseList)
                {
                    builder.OpenElement(88, "tr");
                    builder.AddAttribute(89, CssScope);

                    builder.OpenElement(90, "td");
                    builder.AddAttribute(91, "class", "m-table__sticky-left");
                    builder.AddAttribute(92, CssScope);
                    // RowNum is taken from the response rather than counted in this loop, so the
                    // numbering across pages is whatever the service returns.
                    builder.AddContent(93, record.RowNum);
                    builder.CloseElement();

                    builder.OpenElement(95, "td");
                    builder.AddAttribute(96, CssScope);
                    builder.AddContent(97, record.MaterialName);
                    builder.CloseElement();

                    builder.OpenElement(99, "td");
                    builder.AddAttribute(100, CssScope);
                    builder.AddContent(101, record.MaterialTypeName);
                    builder.CloseElement();

                    builder.OpenElement(103, "td");
                    builder.AddAttribute(104, CssScope);
                    builder.AddContent(105, record.ExpiredStatus);
                    builder.CloseElement();

                    builder.OpenElement(107, "td");
                    builder.AddAttribute(108, CssScope);
                    builder.AddContent(109, record.ShelfLife);
                    builder.CloseElement();

                    builder.OpenElement(111, "td");
                    builder.AddAttribute(112, CssScope);
                    builder.AddContent(113, record.RuleName);
                    builder.CloseElement();

                    builder.OpenElement(115, "td");
                    builder.AddAttribute(116, CssScope);
                    builder.AddContent(117, record.ExpirationTimeStr);
                    builder.CloseElement();

                    builder.OpenElement(119, "td");
                    builder.AddAttribute(120, CssScope);
                    builder.AddContent(121, record.PrintTime);
                    builder.CloseElement();

                    builder.OpenElement(123, "td");
                    builder.AddAttribute(124, CssScope);
                    builder.AddContent(125, record.HandlingMethod);
                    builder.CloseElement();

                    builder.OpenElement(127, "td");
                    builder.AddAttribute(128, CssScope);
                    builder.AddContent(129, record.HandlingTime);
                    builder.CloseElement();

                    builder.OpenElement(131, "td");
                    builder.AddAttribute(132, CssScope);
                    builder.AddContent(133, record.PrintName);
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // One page of results or none hides the pager, so with pageCount 1 only the table
                // is shown.
                if (this.pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(134);
                    builder.AddComponentParameter(135, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(136, "PageCount", this.pageCount);
                    // The pager calls OnPageClick with the chosen page, which reruns the search.
                    // PageIndex follows queryRequest.PageNum, so the highlighted page is the last
                    // one requested, even before that search returns.
                    builder.AddComponentParameter(137, "OnPageLinkClick", new Func<int, Task>(this.OnPageClick));
                    builder.AddComponentParameter(139, "PageIndex", queryRequest.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // responseList starts as an empty list, so any render before the first search
                // returns rows also shows this notice, as does a response with null or empty
                // Items.
                builder.AddMarkupContent(138, $"<div class=\"m-empty\" {CssScope}><span class=\"m-empty__text\" {CssScope}>暂无数据</span></div>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
