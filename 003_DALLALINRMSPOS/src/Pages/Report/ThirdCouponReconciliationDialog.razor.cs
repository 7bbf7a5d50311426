/*
 * A full-screen report dialog for reconciling group-buy coupons: it collects filter choices into
 * one shared parameter model, asks the report API for a page of rows plus a summary, and renders
 * them as a table with paging. All filter controls write straight into `param`, and `SerachData`
 * is the single path that copies the date range in, calls the API and replaces `view` and
 * `pageCount`. The search button, every radio list click and the pager all funnel into
 * `SerachData`; the search button and the radio lists reset to page one first. Each row's detail
 * button opens a second full-screen dialog seeded from the current filters and that row.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Enums = DALLALIN.RMS.BusinessLogicCommon.Enums;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Report
{
    /// <summary>
    /// The markup is built by hand in `BuildRenderTree` rather than from a template, so the whole
    /// UI, including the hard-coded sequence numbers, lives in this class.
    /// </summary>
    public class ThirdCouponReconciliationDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Last successful API result. It starts empty, so the table shows the empty-state message
        /// until the first load finishes.
        /// </summary>
        PagedList<ThirdCouponReconciliationReportResponseModel> view = new();
        /// <summary>
        /// Options for the coupon source multi-select; each value is the numeric platform enum
        /// rendered as a string, and the text is that enum's description.
        /// </summary>
        List<SelectedItem> couponSourceItems = new();
        List<SelectedItem> statisticsTypeItems = new();
        List<SelectedItem> reconciliationStatusItems = new();
        List<SelectedItem> dateTypeItems = new();
        List<SelectedItem> statisticalPeriodItems = new();
        /// <summary>
        /// One API client is kept for the dialog's lifetime and reused for every query.
        /// </summary>
        ReportApi api = new ReportApi();
        /// <summary>
        /// Number of pages derived from the last result, used only to decide whether to show the
        /// pager and how many links it has.
        /// </summary>
        int pageCount = 1;
        /// <summary>
        /// Shared filter and paging state. The bound controls mutate it directly, so a page change
        /// also applies any filter edits made since the last search.
        /// </summary>
        ThirdCouponReconciliationParamModel param = new();
        /// <summary>
        /// The date picker defaults to the thirty days before today through today, both at
        /// midnight. It is copied into `param` only when a query runs.
        /// </summary>
        DateTimeRangeValue dateTimeRangeValue = new DateTimeRangeValue
        {
            Start = DateTime.Now.Date.AddDays(-30),
            End = DateTime.Now.Date
        };

        /// <summary>
        /// Fills the option lists and then loads the first page, so the initial render already uses
        /// the default filters and date range.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                // 初始化团购平台选项
                couponSourceItems = new List<SelectedItem>
                {
                    new SelectedItem { Value = $"{(int)BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.meituan}", Text = BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.meituan.GetDescription() },
                    new SelectedItem { Value = $"{(int)BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.pdd}", Text = BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.pdd.GetDescription() },
                    new SelectedItem { Value = $"{(int)BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.douYin}", Text = BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.douYin.GetDescription() },
                    new SelectedItem { Value = $"{(int)BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.ele}", Text = BusinessLogicCommon.Enums.ThirdPlatform.ThirdPlatformType.ele.GetDescription() }
                };

                // 初始化统计方式选项
                statisticsTypeItems = new List<SelectedItem>
                {
                    new SelectedItem("1", "按券名称"),
                    new SelectedItem("2", "按券售价"),
                    new SelectedItem("3", "未对账")
                };

                // 初始化对账状态选项
                reconciliationStatusItems = new List<SelectedItem>
                {
                    new SelectedItem("0", "全部"),
                    new SelectedItem("1", "已对账"),
                    new SelectedItem("2", "未对账")
                };

                // 初始化日期类型选项
                dateTypeItems = new List<SelectedItem>
                {
                    new SelectedItem("0", "营业日期"),
                    new SelectedItem("1", "核销日期")
                };

                // 初始化统计周期选项
                statisticalPeriodItems = new List<SelectedItem>
                {
                    new SelectedItem("1", "按日"),
                    new SelectedItem("2", "汇总")
                };

                // Runs after all option lists exist, so the first render after loading has both
                // data and filter choices.
                await SerachData();
            });

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Entry point for a new query from the search button or a radio list click; going back to
        /// page one keeps the pager from pointing past the end of a smaller result.
        /// </summary>
        public async Task OnSearch()
        {
            param.PageNum = 1;
            await SerachData();
        }

        /// <summary>
        /// Loads one page for the current `param`. It keeps the previous `view` and `pageCount` if
        /// the call throws and shows the error message instead.
        /// </summary>
        public async Task SerachData()
        {
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The picker's range is copied in here, on every query, so a range change made
                    // without searching has no effect until the next load.
                    param.BeginTime = dateTimeRangeValue.Start;
                    param.EndTime = dateTimeRangeValue.End;

                    var result = await api.ThirdCouponReconciliationData(param);
                    // Replacing null lists with empty ones gives later code a non-null `Items` and
                    // `SummaryData` to read.
                    result.SummaryData ??= new();
                    result.Items ??= new();
                    // Ceiling division of total rows by page size: for example 45 rows with a page
                    // size of 20 gives (45 + 19) / 20 = 3 pages, and 40 rows gives exactly 2.
                    pageCount = (result.TotalCount + param.PageSize - 1) / param.PageSize;
                    // Assigned only after the counts are computed, so the table and the pager are
                    // always taken from the same result.
                    view = result;
                }
                catch (Exception ex)
                {
                    // Errors from the API call or from the paging arithmetic end up here.
                    await AlertDialog.ShowErrorMessage(ex?.Message);
                }
            }, loadingMsg: "加载中，请稍候...");
        }

        /// <summary>
        /// Called by the pager with the chosen page index; it reloads without resetting other
        /// filters.
        /// </summary>
        async Task OnPageClick(int pageIndex)
        {
            param.PageNum = pageIndex;
            await SerachData();
        }

        /// <summary>
        /// Builds the detail query from this row's platform, coupon item id and name, plus the date
        /// range and date type. The range comes from `param`, which holds the range used by the
        /// last query, not any unsaved picker edit.
        /// </summary>
        async Task OnDetailClick(ThirdCouponReconciliationReportResponseModel thirdCoupon)
        {
            var searchParam = new ThirdCouponReconciliationDetailParamModel
            {
                BeginTime = param.BeginTime,
                EndTime = param.EndTime,
                CouponItemId = thirdCoupon.CouponItemId,
                DateType = param.DateType,
                ThirdPlatformType = thirdCoupon.ThirdPlatformType,
                CouponName = thirdCoupon.CouponItemName
            };

            // An empty title and the full-screen modal class open the detail view over the whole
            // screen, replacing this dialog visually.
            var parameters = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new() { { "SearchParam", searchParam } }
            };
            await AlertDialog.ShowDialog<ThirdCouponReconciliationDetailDialog, DialogResult>(parameters);
        }

        /// <summary>
        /// Sequence numbers are fixed integers, and each branch uses its own numbers. Helpers wrap
        /// their output in regions so their inner sequences can restart at zero.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "GroupCouponReconciliationDialog");

            // 顶部导航
            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back link closes this dialog through the base dialog's `Close` handler.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\">返回</i>");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"m-navbar__title\"><span>团购券对账</span></div>");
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
            builder.AddAttribute(22, "class", "m-table-layout__search-bar m-search-bar");

            // Each filter row is a label plus a control fragment; the radio list fragments also
            // trigger a search on click.
            AddSearchItem(builder, 23, "统计周期",
                RadioListFragment(statisticalPeriodItems, param.StatisticalPeriod, v => param.StatisticalPeriod = v, () => param.StatisticalPeriod));

            // Besides the range picker, this row holds the business-date or verification-date
            // choice. That choice switches which date the table's fifth column shows.
            AddSearchItem(builder, 24, "营业日期", control =>
            {
                control.AddContent(0, RadioListFragment(dateTypeItems, param.DateType, v => param.DateType = v, () => param.DateType));
                control.OpenComponent<DateTimeRange>(1);
                control.AddComponentParameter(2, "Class", "m-search-bar__bs-datetime-range");
                control.AddComponentParameter(3, "ShowSidebar", true);
                control.AddComponentParameter(4, "AutoCloseClickSideBar", true);
                control.AddComponentParameter(5, "RenderMode", DateTimeRangeRenderMode.Single);
                control.AddComponentParameter(6, "ShowClearButton", false);
                control.AddComponentParameter(7, "Value", dateTimeRangeValue);
                control.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, v => dateTimeRangeValue = v));
                // The value expression lets the component identify the bound field for validation
                // and naming, alongside the Value and ValueChanged pair.
                control.AddComponentParameter(9, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRangeValue));
                control.CloseComponent();
            });

            AddSearchItem(builder, 25, "对账状态",
                RadioListFragment(reconciliationStatusItems, param.ReconciliationStatus, v => param.ReconciliationStatus = v, () => param.ReconciliationStatus));

            AddSearchItem(builder, 26, "统计方式",
                RadioListFragment(statisticsTypeItems, param.StatisticsType, v => param.StatisticsType = v, () => param.StatisticsType));

            AddSearchItem(builder, 27, "团购券名称", control =>
            {
                control.OpenComponent<BootstrapInput<string>>(0);
                control.AddComponentParameter(1, "class", "page-form__bs-input");
                control.AddComponentParameter(2, "maxlength", "50");
                control.AddComponentParameter(3, "Value", param.CouponName);
                control.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => param.CouponName = v));
                control.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => param.CouponName));
                control.CloseComponent();
            });

            AddSearchItem(builder, 28, "券来源", control =>
            {
                // Binds to a list of platform integers taken from `couponSourceItems`; with
                // nothing selected, the placeholder text is shown.
                control.OpenComponent<MultiSelect<List<int>>>(0);
                control.AddComponentParameter(1, "ShowSearch", true);
                control.AddComponentParameter(2, "Class", "m-search-bar__bs-multi-select");
                control.AddComponentParameter(3, "PlaceHolder", "全部");
                control.AddComponentParameter(4, "Color", BootstrapBlazor.Components.Color.Primary);
                control.AddComponentParameter(5, "Items", couponSourceItems);
                control.AddComponentParameter(6, "Value", param.CouponSourceList);
                control.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, v => param.CouponSourceList = v));
                control.AddComponentParameter(8, "ValueExpression", (Expression<Func<List<int>>>)(() => param.CouponSourceList));
                control.CloseComponent();
            });

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-search-bar__item");
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The explicit search button goes through `OnSearch`, so it resets to page one before
            // loading.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
            builder.AddContent(34, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 数据表格
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "m-table-layout__table-section");
            // The table, summary row and pager render only when the last result has rows;
            // otherwise the empty-state message takes their place.
            if (view.Items?.Count > 0)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "m-table m-table-layout__table  m-table--layout-fixed content-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(39, "table");

                builder.OpenElement(40, "thead");
                builder.OpenElement(41, "tr");
                builder.AddMarkupContent(42,
                    "<th class=\"content-table__th--index\">序号</th>" +
                    "<th class=\"content-table__th--1\">团购平台</th>" +
                    "<th class=\"content-table__th--1\" style=\"width:10rem\">券名称</th>" +
                    "<th class=\"content-table__th--1\" style=\"width:11rem\">项目id</th>");
                // Date type 1 shows the verification date; any other value shows the business
                // date. The row cells below use the same test, so header and data stay matched.
                builder.AddMarkupContent(43, param.DateType == 1
                    ? "<th class=\"content-table__th--1\">核销日期</th>"
                    : "<th class=\"content-table__th--1\">营业日期</th>");
                // Together with the headers above this makes fifteen columns, which the body rows
                // and the summary row must match cell for cell.
                builder.AddMarkupContent(44,
                    "<th class=\"content-table__th--1\">券售价</th>" +
                    "<th class=\"content-table__th--1\">核销笔数</th>" +
                    "<th class=\"content-table__th--1\">核销张数</th>" +
                    "<th class=\"content-table__th--1\">券面额合计\t</th>" +
                    "<th class=\"content-table__th--1\">平台优惠补贴</th>" +
                    "<th class=\"content-table__th--1\">商户优惠金额</th>" +
                    "<th class=\"content-table__th--1\">团购平台抽佣</th>" +
                    "<th class=\"content-table__th--1\">商户实收金额</th>" +
                    "<th class=\"content-table__th--1\">预计到账金额</th>" +
                    "<th class=\"content-table__th--1\">操作</th>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(45, "tbody");
                foreach (var item in view.Items)
                {
                    builder.OpenElement(46, "tr");
                    AddCell(builder, 47, item.RowNum);
                    AddCell(builder, 48, item.ThirdPlatformName);
                    AddCell(builder, 49, item.CouponItemName);
                    AddCell(builder, 50, item.CouponItemId);
                    AddCell(builder, 51, param.DateType == 1 ? item.VerifyDate.ToDateString() : item.BusinessDate.ToDateString());
                    AddCell(builder, 52, item.CouponSalePrice);
                    AddCell(builder, 53, item.VerifyRecordNum);
                    AddCell(builder, 54, item.VerifyNum);
                    AddCell(builder, 55, item.CouponFaceAmount);
                    AddCell(builder, 56, item.PlatformPromoAmount);
                    AddCell(builder, 57, item.MerchantPromoAmount);
                    AddCell(builder, 58, item.PlatformCommissionAmount);
                    AddCell(builder, 59, item.MerchantActualReceivedAmount);
                    AddCell(builder, 60, item.EstimatedActualReceivedAmount);
                    builder.OpenElement(61, "td");
                    // The click handler sits on the whole cell, and the button markup inside it
                    // carries no handler of its own.
                    builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDetailClick(item)));
                    builder.AddMarkupContent(63, "<button class=\"m-btn m-btn--default m-btn--xs\">查看详情</button>");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // 合计行
                if (view.SummaryData?.Count > 0)
                {
                    // Only the first summary entry is shown, even if the API returns more.
                    var summary = view.SummaryData[0];
                    builder.OpenElement(64, "tr");
                    // Five placeholder cells cover the index, platform, name, item id and date
                    // columns, so the totals line up under the amount columns.
                    builder.AddMarkupContent(65, "<td>合计</td><td>--</td><td>--</td><td>--</td><td>--</td>");
                    AddCell(builder, 66, summary.CouponSalePrice);
                    AddCell(builder, 67, summary.VerifyRecordNum);
                    AddCell(builder, 68, summary.VerifyNum);
                    AddCell(builder, 69, summary.CouponFaceAmount);
                    AddCell(builder, 70, summary.PlatformPromoAmount);
                    AddCell(builder, 71, summary.MerchantPromoAmount);
                    AddCell(builder, 72, summary.PlatformCommissionAmount);
                    AddCell(builder, 73, summary.MerchantActualReceivedAmount);
                    AddCell(builder, 74, summary.EstimatedActualReceivedAmount);
                    // The trailing placeholder fills the action column, keeping the summary row at
                    // fifteen cells.
                    builder.AddMarkupContent(75, "<td>--</td>");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // A single page gets no pager. The pager is also skipped when there are no rows,
                // because it sits inside the rows branch.
                if (pageCount > 1)
                {
                    builder.OpenComponent<Pagination>(76);
                    builder.AddComponentParameter(77, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(78, "PageCount", pageCount);
                    builder.AddComponentParameter(79, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    // The current page is passed back in so the pager highlights the page that was
                    // loaded.
                    builder.AddComponentParameter(81, "PageIndex", param.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(80, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a label and a control in the shared search-bar markup. The region lets each call
        /// reuse sequences 0 to 7 under its own outer sequence number.
        /// </summary>
        void AddSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-search-bar__label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-search-bar__control");
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a button-style radio list bound to an integer filter field. The value is captured
        /// when the fragment is built, and the setter writes the selection back into `param`.
        /// </summary>
        RenderFragment RadioListFragment(IEnumerable<SelectedItem> items, int value, Action<int> setValue, Expression<Func<int>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadioList<int>>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-radio-list");
            builder.AddComponentParameter(2, "Items", items);
            // Clicking any option also starts a search with the page reset to one, so radio
            // filters apply at once without the search button.
            builder.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
            builder.AddComponentParameter(4, "IsButton", true);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Renders one table cell from any value. The region keeps the inner sequences fixed
        /// whatever outer sequence is passed, and the value is added as text content.
        /// </summary>
        static void AddCell(RenderTreeBuilder builder, int sequence, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddContent(1, value);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
