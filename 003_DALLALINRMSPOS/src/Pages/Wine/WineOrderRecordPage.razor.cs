/*
 * Renders a paged list of wine storage operation records with a filter bar, operate-type tabs and
 * previous/next paging, building all markup by hand in BuildRenderTree. Filter controls only write
 * into ParamModel or DateRange, and nothing is fetched until OnSearch runs. OnSearch copies the
 * date range into ParamModel, calls WineApi, and replaces RecordPageList, OperateTypeItems and
 * totalCount together. OnInitializedAsync calls OnReset before the first OnSearch, so the first
 * request already carries the business date and a page size of 20. The query button, tab clicks
 * and paging buttons all go through OnSearch, and the query button and tabs restart at page 1.
 */
using System.Data;
using System.Linq.Expressions;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Wine;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ViewModels;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Wine;

public class WineOrderRecordPage : BasePage
{
    #region 变量

    /// <summary>
    /// Added as a valueless attribute to every element and inside each raw markup string (labels,
    /// table header, empty state), so every rendered node carries the same marker; a node built
    /// without it will not carry that marker.
    /// </summary>
    private const string CssScope = "b-tg140zp08v";

    /// <summary>
    /// These are the column titles for the raw thead. Their order and count (11) must match the
    /// eleven AddCell calls per row in BuildRenderTree, or headings and cells shift out of line.
    /// </summary>
    private static readonly string[] TableHeaders =
    {
        "行号", "顾客名称", "手机号码", "商品名称", "存取类型", "数量", "存酒单号", "到期日期", "备注", "操作时间", "操作人"
    };

    /// <summary>
    /// This is the request sent to GetOrderRecordsAsync. Filter controls bind straight to its
    /// fields, and OnReset replaces the whole instance rather than clearing fields.
    /// </summary>
    private WineOrderRecordListParamModel ParamModel = new WineOrderRecordListParamModel();

    /// <summary>
    /// Bound to the date picker. OnSearch copies Start into BeginTime, and passes End through
    /// ToDateMaxString and back through TryConvertUtil before storing it in EndTime. OnReset
    /// mutates this same instance rather than replacing it.
    /// </summary>
    private DateTimeRangeValue DateRange = new DateTimeRangeValue();

    private PagedList<WineOrderRecordViewModel> RecordPageList { get; set; } = new();
    private List<WineOrderRecordListSummaryResponseModel.OperateTypeCountItem> OperateTypeItems { get; set; } = new();

    /// <summary>
    /// Copy of RecordPageList.TotalCount from the last search; it decides whether the pager shows
    /// and how many pages it counts.
    /// </summary>
    private int totalCount;

    /// <summary>
    /// Read once when the page instance is created; it caps the picker and sets its floor 30 days
    /// earlier.
    /// </summary>
    DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

    #endregion

    #region 查询选项

    /// <summary>
    /// The values are strings but bind to the int IsCross through Select&lt;int&gt;. The -1 entry
    /// is the one OnReset selects.
    /// </summary>
    List<SelectedItem> SourceItems = new List<SelectedItem>()
    {
        new SelectedItem() {Text = "全部", Value = "-1"},
        new SelectedItem() {Text = "本店寄存", Value = "0"},
        new SelectedItem() {Text = "跨店寄存", Value = "1"},
    };

    #endregion

    protected override async Task OnInitializedAsync()
    {
        // Reset must run first so the initial search sends the business-date range, page 1 and
        // page size 20 instead of the model's defaults.
        OnReset();
        await OnSearch();
        await base.OnInitializedAsync();
    }

    #region 事件

    /// <summary>
    /// 查询
    /// </summary>
    private async Task OnSearch()
    {
        // Each search replaces the list, tab counts and total together. Null parts of the response
        // fall back to empty collections, so rendering never meets a null list.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            ParamModel.BeginTime = DateRange.Start;
            ParamModel.EndTime = TryConvertUtil.ToDateTime(DateRange.End.ToDateMaxString());
            var result = await new WineApi().GetOrderRecordsAsync(ParamModel);
            RecordPageList = result.PagedList ?? new PagedList<WineOrderRecordViewModel>()
            {
                Items = []
            };
            OperateTypeItems = result.OperateTypeCountList ?? [];
            totalCount = RecordPageList.TotalCount;
        }, "加载中，请稍候...", null, null, 200);
    }

    /// <summary>
    /// 搜索栏重置
    /// </summary>
    private void OnReset()
    {
        // Resetting only rewrites the filters and re-renders. The table keeps the old results
        // until the query button is pressed.
        DateRange.Start = DataCache.Instance.CurrentBusinessDate;
        DateRange.End = DataCache.Instance.CurrentBusinessDate;
        ParamModel = new WineOrderRecordListParamModel()
        {
            BeginTime = DateRange.Start,
            EndTime = DateRange.End,
            OperateType = WineSaveOperateType.None,
            IsCross = -1,
            DishName = "",
            CustomerName = "",
            PageNum = 1,
            PageSize = 20,
        };
    }

    /// <summary>
    /// 操作类型切换
    /// </summary>
    /// <param name="type"></param>
    private async Task OnOperateTypeChange(WineSaveOperateType type)
    {
        // A new type changes the result set, so paging restarts at 1; otherwise the old page
        // number could point past the new last page.
        ParamModel.OperateType = type;
        ParamModel.PageNum = 1;
        await OnSearch();
    }

    /// <summary>
    /// 页码更改
    /// </summary>
    /// <param name="page"></param>
    private async Task OnPageChanged(int page)
    {
        // Callers pass any int. The pager keeps the value in range by disabling the previous
        // button on page 1 and the next button on the last page.
        ParamModel.PageNum = page;
        await OnSearch();
    }

    #endregion

    #region 页面

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        // Elements inside the loops reuse the same numbers on each iteration, and the helpers wrap
        // their output in regions so their own numbering from 0 does not clash.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "m-table-layout deposit-order");
        builder.AddAttribute(2, "data-flag", "DepositOrderListPage");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "m-table-layout__search-bar");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-search-bar");
        builder.AddAttribute(9, CssScope);

        // Typing only updates ParamModel through the setter lambda; no search runs until the query
        // button is pressed.
        RenderTextSearchItem(builder, 10, "顾客信息", "顾客名称/手机号码/单号", ParamModel.CustomerName,
            value => ParamModel.CustomerName = value);
        RenderTextSearchItem(builder, 11, "商品名称", "商品名称", ParamModel.DishName,
            value => ParamModel.DishName = value);

        // 操作时间
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-search-bar__item");
        builder.AddAttribute(14, CssScope);
        builder.AddMarkupContent(15, SearchLabel("操作时间"));
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-search-bar__control");
        builder.AddAttribute(18, CssScope);
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "m-search-bar__datetime-range");
        builder.AddAttribute(21, CssScope);
        builder.OpenComponent<DateTimeRange>(22);
        builder.AddComponentParameter(23, "Class", "m-search-bar__bs-datetime-range");
        builder.AddComponentParameter(24, "ShowSidebar", true);
        builder.AddComponentParameter(25, "AutoCloseClickSideBar", true);
        builder.AddComponentParameter(26, "ViewMode", DatePickerViewMode.Date);
        builder.AddComponentParameter(27, "DateFormat", "yyyy-MM-dd");
        builder.AddComponentParameter(28, "MaxValue", MaxDate);
        builder.AddComponentParameter(29, "MinValue", MaxDate.AddDays(-30));
        builder.AddComponentParameter(30, "RenderMode", DateTimeRangeRenderMode.Double);
        builder.AddComponentParameter(31, "ShowClearButton", false);
        builder.AddComponentParameter(32, "Value", DateRange);
        // ValueChanged replaces DateRange with the picker's new value. ParamModel is not touched
        // until OnSearch.
        builder.AddComponentParameter(33, "ValueChanged",
            EventCallback.Factory.Create<DateTimeRangeValue>(this, value => DateRange = value));
        builder.AddComponentParameter(34, "ValueExpression",
            (Expression<Func<DateTimeRangeValue>>)(() => DateRange));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 寄存类型
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "m-search-bar__item");
        builder.AddAttribute(37, CssScope);
        builder.AddMarkupContent(38, SearchLabel("寄存类型"));
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "m-search-bar__control");
        builder.AddAttribute(41, CssScope);
        builder.OpenComponent<Select<int>>(42);
        builder.AddComponentParameter(43, "Class", "m-search-bar__bs-select");
        builder.AddComponentParameter(44, "Items", (IEnumerable<SelectedItem>)SourceItems);
        builder.AddComponentParameter(45, "Value", ParamModel.IsCross);
        builder.AddComponentParameter(46, "ValueChanged",
            EventCallback.Factory.Create<int>(this, value => ParamModel.IsCross = value));
        builder.AddComponentParameter(47, "ValueExpression",
            (Expression<Func<int>>)(() => ParamModel.IsCross));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // 查询/重置
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "m-search-bar__item");
        builder.AddAttribute(50, CssScope);
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "m-search-bar__btns");
        builder.AddAttribute(53, CssScope);
        builder.OpenElement(54, "button");
        builder.AddAttribute(55, "class", "m-search-bar__btn m-search-bar__btn--submit");
        // The query button goes through OnPageChanged(1) so a changed filter always starts from
        // the first page.
        builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(1)));
        builder.AddAttribute(57, CssScope);
        builder.AddContent(58, "查询");
        builder.CloseElement();
        builder.OpenElement(59, "button");
        builder.AddAttribute(60, "class", "m-search-bar__btn m-search-bar__btn--reset");
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReset));
        builder.AddAttribute(62, CssScope);
        builder.AddContent(63, "重置");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // 操作类型
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "search-tab");
        builder.AddAttribute(66, CssScope);
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "m-tab");
        builder.AddAttribute(69, CssScope);
        // Tabs come from the last response's counts, so their set can change after each search.
        // Because foreach gives each lambda its own typeItem, each tab passes its own OperateType.
        // The tab equal to ParamModel.OperateType gets the selected class.
        foreach (var typeItem in OperateTypeItems ?? new List<WineOrderRecordListSummaryResponseModel.OperateTypeCountItem>())
        {
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "m-tab__item " + (typeItem.OperateType == ParamModel.OperateType ? "selected" : ""));
            builder.AddAttribute(72, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnOperateTypeChange(typeItem.OperateType)));
            builder.AddAttribute(73, CssScope);
            builder.AddContent(74, typeItem.OperateTypeDesc);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(75, "section");
        builder.AddAttribute(76, "class", "m-table-layout__table-section");
        builder.AddAttribute(77, CssScope);

        if (RecordPageList?.Items?.Any() == true)
        {
            // Rows are numbered across pages. With PageNum 3 and PageSize 20 this starts at 40,
            // and the increment before each row makes the first row 41.
            var rowNumber = (ParamModel.PageNum - 1) * ParamModel.PageSize;

            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "m-table m-table-layout__table");
            builder.AddAttribute(80, CssScope);
            builder.OpenElement(81, "table");
            builder.AddAttribute(82, CssScope);
            builder.AddMarkupContent(83, $"<thead {CssScope}><tr {CssScope}>"
                + string.Concat(TableHeaders.Select(header => $"<th {CssScope}>{header}</th>"))
                + "</tr></thead>");
            builder.OpenElement(84, "tbody");
            builder.AddAttribute(85, CssScope);
            foreach (var record in RecordPageList.Items)
            {
                rowNumber++;
                builder.OpenElement(86, "tr");
                builder.AddAttribute(87, CssScope);
                AddCell(builder, 88, rowNumber.ToString());
                AddCell(builder, 89, record?.CustomerName ?? "");
                AddCell(builder, 90, record?.CustomerPhone ?? "");
                AddCell(builder, 91, record?.DishNameSpec ?? "");
                AddCell(builder, 92, record?.OperateTypeDesc ?? "");
                AddCell(builder, 93, record?.OperateQuantityDesc ?? "0");
                AddCell(builder, 94, record?.WineSaveOrderNumber);
                // ToString(format) is called through ?., so ExpireTime is a non-nullable DateTime
                // and "-" appears only when the record itself is null. The same holds for
                // CreatedOn.
                AddCell(builder, 95, record?.ExpireTime.ToString("yyyy-MM-dd HH:mm:ss") ?? "-");
                AddCell(builder, 96, record?.Remark ?? "-");
                AddCell(builder, 97, record?.CreatedOn.ToString("yyyy-MM-dd HH:mm:ss") ?? "-");
                AddCell(builder, 98, record?.OperUserName ?? "");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The pager shows only when there is more than one page: 20 records at size 20 show no
            // pager, while 21 records show it.
            if (totalCount > ParamModel.PageSize)
            {
                // This is ceiling division: 45 records at size 20 gives (45 + 19) / 20 = 3 pages.
                var pageCount = (totalCount + ParamModel.PageSize - 1) / ParamModel.PageSize;

                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "m-pagination-2 m-table-layout__pagination-2");
                builder.AddAttribute(101, CssScope);

                builder.OpenElement(102, "button");
                builder.AddAttribute(103, "class", "m-pagination-2__prev");
                builder.AddAttribute(104, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(ParamModel.PageNum - 1)));
                // When the bool is false, Blazor omits the disabled attribute, so the button is
                // disabled only on page 1.
                builder.AddAttribute(105, "disabled", ParamModel.PageNum == 1);
                builder.AddAttribute(106, CssScope);
                builder.AddContent(107, "上一页");
                builder.CloseElement();

                builder.OpenElement(108, "div");
                builder.AddAttribute(109, "class", "m-pagination-2__page");
                builder.AddAttribute(110, CssScope);
                builder.AddContent(111, $"{ParamModel.PageNum}/{pageCount}");
                builder.CloseElement();

                builder.OpenElement(112, "button");
                builder.AddAttribute(113, "class", "m-pagination-2__next");
                builder.AddAttribute(114, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(ParamModel.PageNum + 1)));
                builder.AddAttribute(115, "disabled", ParamModel.PageNum >= pageCount);
                builder.AddAttribute(116, CssScope);
                builder.AddContent(117, "下一页");
                builder.CloseElement();

                builder.CloseElement();
            }
        }
        else
        {
            // Shown when the response had no items, including when PagedList was null and was
            // replaced by the empty fallback.
            builder.AddMarkupContent(118,
                $"<div class=\"m-empty\" {CssScope}><span class=\"m-empty__text\" {CssScope}>暂无数据</span></div>");
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 文本搜索项
    /// </summary>
    private void RenderTextSearchItem(RenderTreeBuilder builder, int sequence, string label, string placeHolder,
        string value, Action<string> valueChanged)
    {
        // The region gives the inner frames their own sequence space. The caller passes one number
        // (10 or 11), and the body numbers its frames from 0.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-search-bar__item");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, SearchLabel(label));
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-search-bar__control");
        builder.AddAttribute(6, CssScope);
        builder.OpenComponent<DallalinInput>(7);
        builder.AddComponentParameter(8, "Class", "m-search-bar__dallalin-input");
        builder.AddComponentParameter(9, "ShowClear", true);
        builder.AddComponentParameter(10, "ShowKeyBoard", true);
        builder.AddComponentParameter(11, "PlaceHolder", placeHolder);
        builder.AddComponentParameter(12, "Value", value);
        // Wraps the caller's setter in an EventCallback tied to this page, so a change also
        // triggers a re-render of the page.
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// 搜索项标题
    /// </summary>
    private static string SearchLabel(string text)
    {
        // Returns a markup string for AddMarkupContent that carries CssScope, matching the
        // attribute added to the other elements.
        return $"<div class=\"m-search-bar__label\" {CssScope}>{text}</div>";
    }

    /// <summary>
    /// 表格单元格
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string text)
    {
        // Each call gets a distinct outer sequence (88 to 98), while the region lets the td number
        // its frames 0 to 2. AddContent renders the text as plain text.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, CssScope);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    #endregion
}
