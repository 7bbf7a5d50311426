/*
 * Lists shift handover records in two modes: shifts already handed over (status 1) and shifts
 * still open (status 2). Each mode has its own search bar and table. Initialization fills a staff
 * picker from the data cache, with an "all" entry at index 0, and sets the date range to the
 * current business date before the first load. Every filter change, and every switch between the
 * status tabs, goes through LoadData. LoadData reads the staff selection for the current mode plus
 * the shared date range, replaces HandoverInfos with the service result and re-renders. The two
 * tables read filtered views of that one list, and a row's detail button opens a full-screen
 * dialog keyed by the record's Id.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Services.Handover;

namespace DALLALIN.RMS.POS.Pages.Handover
{
    /// <summary>
    /// Reachable at its own route, and also embedded as a child by HandoverIndexPage, which creates
    /// a fresh instance each time its records tab is shown.
    /// </summary>
    [Route("/handover-log")]
    public class HandoverLogPage : BasePage
    {
        /// <summary>
        /// Replaced as a whole on every LoadData call; it is never merged with earlier results.
        /// Both table views are derived from it.
        /// </summary>
        List<PosHandoverInfo> HandoverInfos = new List<PosHandoverInfo>();

        /// <summary>
        /// 1 means handed-over records and 2 means open ones. It drives which search controls and
        /// table render. The service receives only the result of comparing it with 1, so any value
        /// other than 1 queries open records.
        /// </summary>
        int CurrnetQueryStatus = 1;

        /// <summary>
        /// Recomputed with FindAll on every access, so each render walks the list twice, once for
        /// the Count check and once for the foreach. Only IsClose == 1 rows appear here.
        /// </summary>
        List<PosHandoverInfo> CloseHandoverInfos => HandoverInfos.FindAll(x => x.IsClose == 1);

        /// <summary>
        /// Rows whose IsClose is neither 0 nor 1 appear in neither view, even though the service
        /// returned them.
        /// </summary>
        List<PosHandoverInfo> NotCloseHandoverInfos => HandoverInfos.FindAll(x => x.IsClose == 0);

        /// <summary>
        /// Bound two-way to the date picker. OnInitializedAsync sets both ends to the business
        /// date, so the first query covers a single day.
        /// </summary>
        DateTimeRangeValue DateRange = new DateTimeRangeValue();

        /// <summary>
        /// Read once, when the field initializer runs at construction. It is not refreshed if the
        /// cached business date changes while this page instance is alive. It caps the picker, and
        /// the lower bound is set 30 days before it.
        /// </summary>
        DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

        /// <summary>
        /// Shared by both staff pickers. Entry 0 is the "all" item with Value "-1", and the
        /// remaining entries follow the cache's staff order, with the staff id as a string value.
        /// </summary>
        List<SelectedItem> StaffItems = new List<SelectedItem>();

        /// <summary>
        /// Two separate selections, so each status tab remembers its own staff filter when the user
        /// switches between them.
        /// </summary>
        public SelectedItem handoveredStaffItem { get; set; } = new SelectedItem();
        public SelectedItem unHandoveredStaffItem { get; set; } = new SelectedItem();

        /// <summary>
        /// The order matters. The picker items and both selections must exist before LoadData,
        /// because LoadData converts the selected Value to a number. When the cache has no staff,
        /// the list still holds the "all" item, so First() finds an entry.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            StaffItems = DataCache.Instance.Staffs.Select(x => new SelectedItem()
            {
                Text = x.StaffName,
                Value = x.StaffId.ToString()
            }).ToList();

            StaffItems.Insert(0, new SelectedItem()
            {
                Text = "全部",
                Value = "-1",
            });

            // Both pickers start on the "all" entry inserted above, so the first query passes
            // staff id -1.
            handoveredStaffItem = StaffItems.First(); 

            unHandoveredStaffItem = StaffItems.First();


            DateRange.Start = DataCache.Instance.CurrentBusinessDate;
            DateRange.End = DataCache.Instance.CurrentBusinessDate;

            // The data load runs after the base initialization has completed.
            await base.OnInitializedAsync();
            await LoadData();
        }

        /// <summary>
        /// Example: status 2 with the "all" entry selected. staffId becomes -1, and the service is
        /// called with false, -1 and the current range. The date range is passed on both tabs,
        /// although the picker renders only on tab 1. Tab 2 therefore queries with whatever range
        /// was last chosen there, starting from the business date.
        /// </summary>
        async Task LoadData()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Overwritten in both branches below; the 0 never reaches the service.
                long staffId = 0;

                if (CurrnetQueryStatus == 1)
                {
                    staffId = handoveredStaffItem.Value.ToLong();
                }
                else
                {
                    staffId = unHandoveredStaffItem.Value.ToLong();
                }

                // The await runs inside the loading wrapper, so the loading indicator covers the
                // service call.
                HandoverInfos = await HandoverService.FindHandoverLogAsync(CurrnetQueryStatus == 1, staffId, DateRange.Start, DateRange.End);
                
            });

			 // Requests a render after the wrapper returns, so the tables show the new
			 // HandoverInfos even when this is called outside an event handler, as from
			 // OnInitializedAsync.
			 this.StateHasChanged();
        }

        /// <summary>
        /// The status is stored before the reload, so LoadData picks the matching staff selection
        /// and query flag.
        /// </summary>
        async Task OnSwitchStatus(int status)
        {
            CurrnetQueryStatus = status;
            await LoadData();
        }

        /// <summary>
        /// Receives the Id of the row whose button was clicked.
        /// </summary>
        async Task GoHandoverDetail(long handoverId)
        {
            await ShowHandoverDetailDialog(handoverId);
        }

        /// <summary>
        /// The item argument is not used. LoadData reads unHandoveredStaffItem, which the picker's
        /// ValueChanged binding updates.
        /// </summary>
        async Task OnUnHandoverStaffChange(SelectedItem item)
        {
            await LoadData();
        }

        /// <summary>
        /// Likewise reads handoveredStaffItem inside LoadData rather than the passed item.
        /// </summary>
        async Task OnHandoverStaffChange(SelectedItem item)
        {
            await LoadData();
        }

        /// <summary>
        /// LoadData reads the DateRange field, which the two-way binding assigns, rather than the
        /// value argument.
        /// </summary>
        async Task OnDateRangeChange(DateTimeRangeValue value)
        {
            await LoadData();
        }

        /// <summary>
        /// Opens HandoverDetailDialog full-screen. It passes the id as a parameter named
        /// "HandoverId", and that key must match the dialog's parameter name. The dialog result is
        /// not used, and the list is not reloaded after the dialog closes.
        /// </summary>
        async Task ShowHandoverDetailDialog(long handoverId)
        {
            var option = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                IsKeyboard = false,
                ComponentParamters = new Dictionary<string, object?>{
                    {"HandoverId", handoverId }
                }
            };

            await AlertDialog.ShowDialog<HandoverDetailDialog, DialogResult>(option);
        }

        /// <summary>
        /// Every sequence number is a fixed literal per source position. Conditional blocks use
        /// disjoint ranges, so the renderer can tell their frames apart when the status changes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "m-table-layout");
            __builder.AddAttribute(2, "data-flag", "HandoverLogPage");
            __builder.AddAttribute(3, "b-qxa4mduf3z");
            __builder.OpenElement(4, "section");
            __builder.AddAttribute(5, "class", "m-table-layout__search-bar m-search-bar");
            __builder.AddAttribute(6, "b-qxa4mduf3z");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "m-search-bar__item");
            __builder.AddAttribute(9, "b-qxa4mduf3z");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "status-tabs");
            __builder.AddAttribute(12, "b-qxa4mduf3z");
            __builder.OpenElement(13, "div");
            // The tab matching CurrnetQueryStatus gets the "selected" class, and the other tab's
            // class string ends with a space.
            __builder.AddAttribute(14, "class", "status-tabs__tab " + (CurrnetQueryStatus == 1 ? "selected" : ""));
            __builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchStatus(1)));
            __builder.AddAttribute(16, "b-qxa4mduf3z");
            __builder.AddMarkupContent(17, "已交班");
            __builder.CloseElement();
            __builder.AddMarkupContent(18, "\r\n                ");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "status-tabs__tab " + (CurrnetQueryStatus == 2 ? "selected" : ""));
            __builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchStatus(2)));
            __builder.AddAttribute(22, "b-qxa4mduf3z");
            __builder.AddMarkupContent(23, "未交班");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The time-range and handover-staff filters exist only on the handed-over tab, so they
            // are removed from the tree when the user switches to status 2.
            if (CurrnetQueryStatus == 1)
            {
                __builder.OpenElement(24, "div");
                __builder.AddAttribute(25, "class", "m-search-bar__item");
                __builder.AddAttribute(26, "b-qxa4mduf3z");
                __builder.AddMarkupContent(27, "<div class=\"m-search-bar__label\" b-qxa4mduf3z>交班时间</div>\r\n                ");
                __builder.OpenElement(28, "div");
                __builder.AddAttribute(29, "class", "m-search-bar__control");
                __builder.AddAttribute(30, "b-qxa4mduf3z");
                __builder.OpenComponent<DateTimeRange>(31);
                __builder.AddComponentParameter(32, "Class", "m-search-bar__bs-datetime-range");
                __builder.AddComponentParameter(33, "ShowSidebar", true);
                __builder.AddComponentParameter(34, "AutoCloseClickSideBar", true);
                __builder.AddComponentParameter(35, "ViewMode", DatePickerViewMode.Date);
                __builder.AddComponentParameter(36, "DateFormat", "yyyy-MM-dd");
                // Limits picking to the 30 days up to the business date captured in MaxDate.
                __builder.AddComponentParameter(37, "MaxValue", MaxDate);
                __builder.AddComponentParameter(38, "MinValue", MaxDate.AddDays(-30));
                __builder.AddComponentParameter(39, "RenderMode", DateTimeRangeRenderMode.Double);
                __builder.AddComponentParameter(40, "ShowClearButton", false);
                // Selecting a new range triggers a reload through OnDateRangeChange, in addition
                // to the ValueChanged binding below that stores the range.
                __builder.AddComponentParameter(41, "OnValueChanged", (Func<DateTimeRangeValue, Task>)OnDateRangeChange);
                __builder.AddComponentParameter(42, "Value", DateRange);
                __builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => DateRange = value));
                __builder.AddComponentParameter(44, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => DateRange));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(45, "\r\n            ");
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "class", "m-search-bar__item");
                __builder.AddAttribute(48, "b-qxa4mduf3z");
                __builder.AddMarkupContent(49, "<div class=\"m-search-bar__label\" b-qxa4mduf3z>交班人</div>\r\n                ");
                __builder.OpenElement(50, "div");
                __builder.AddAttribute(51, "class", "m-search-bar__control");
                __builder.AddAttribute(52, "b-qxa4mduf3z");
                // This picker is bound to handoveredStaffItem, and its change handler reloads the
                // data.
                __builder.OpenComponent<Select<SelectedItem>>(53);
                __builder.AddComponentParameter(54, "Class", "m-search-bar__bs-select");
                __builder.AddComponentParameter(55, "Color", Color.Primary);
                __builder.AddComponentParameter(56, "Items", StaffItems);
                __builder.AddComponentParameter(57, "OnSelectedItemChanged", (Func<SelectedItem, Task>)OnHandoverStaffChange);
                __builder.AddComponentParameter(58, "Value", handoveredStaffItem);
                __builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, value => handoveredStaffItem = value));
                __builder.AddComponentParameter(60, "ValueExpression", (Expression<Func<SelectedItem>>)(() => handoveredStaffItem));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // The open-shift tab shows only a staff filter, bound to its own selection field.
            if (CurrnetQueryStatus == 2)
            {
                __builder.OpenElement(61, "div");
                __builder.AddAttribute(62, "class", "m-search-bar__item");
                __builder.AddAttribute(63, "b-qxa4mduf3z");
                __builder.AddMarkupContent(64, "<div class=\"m-search-bar__label\" b-qxa4mduf3z>未交班人</div>\r\n                ");
                __builder.OpenElement(65, "div");
                __builder.AddAttribute(66, "class", "m-search-bar__control");
                __builder.AddAttribute(67, "b-qxa4mduf3z");
                __builder.OpenComponent<Select<SelectedItem>>(68);
                __builder.AddComponentParameter(69, "Class", "m-search-bar__bs-select");
                __builder.AddComponentParameter(70, "Color", Color.Primary);
                __builder.AddComponentParameter(71, "Items", StaffItems);
                __builder.AddComponentParameter(72, "OnSelectedItemChanged", (Func<SelectedItem, Task>)OnUnHandoverStaffChange);
                __builder.AddComponentParameter(73, "Value", unHandoveredStaffItem);
                __builder.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, value => unHandoveredStaffItem = value));
                __builder.AddComponentParameter(75, "ValueExpression", (Expression<Func<SelectedItem>>)(() => unHandoveredStaffItem));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(76, "\r\n    ");
            __builder.OpenElement(77, "section");
            __builder.AddAttribute(78, "class", "m-table-layout__table-section");
            __builder.AddAttribute(79, "b-qxa4mduf3z");
            // Handed-over table: nine columns, including both times, the totals and a detail
            // button.
            if (CurrnetQueryStatus == 1)
            {
                __builder.OpenElement(80, "div");
                __builder.AddAttribute(81, "class", "m-table m-table--h-100");
                __builder.AddAttribute(82, "b-qxa4mduf3z");
                __builder.OpenElement(83, "table");
                __builder.AddAttribute(84, "b-qxa4mduf3z");
                __builder.AddMarkupContent(85, "<thead b-qxa4mduf3z><tr b-qxa4mduf3z><th b-qxa4mduf3z>班次号</th>\r\n                            <th b-qxa4mduf3z>交班方式</th>\r\n                            <th b-qxa4mduf3z>交班模式</th>\r\n                            <th b-qxa4mduf3z>交班人</th>\r\n                            <th b-qxa4mduf3z>开班时间</th>\r\n                            <th b-qxa4mduf3z>交班时间</th>\r\n                            <th b-qxa4mduf3z>本班收款合计(元)</th>\r\n                            <th b-qxa4mduf3z>应缴现金(元)</th>\r\n                            <th b-qxa4mduf3z>操作</th></tr></thead>\r\n                    ");
                __builder.OpenElement(86, "tbody");
                __builder.AddAttribute(87, "b-qxa4mduf3z");
                // An empty result renders the header with an empty body.
                if (CloseHandoverInfos?.Count > 0)
                {
                    foreach (var handoverInfo in CloseHandoverInfos)
                    {
                        __builder.OpenElement(88, "tr");
                        __builder.AddAttribute(89, "b-qxa4mduf3z");
                        __builder.OpenElement(90, "td");
                        __builder.AddAttribute(91, "b-qxa4mduf3z");
                        __builder.AddContent(92, handoverInfo.HandoverNo);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(93, "\r\n                                    ");
                        __builder.OpenElement(94, "td");
                        __builder.AddAttribute(95, "b-qxa4mduf3z");
                        // HandoverType 1 shows the per-person label, and any other value shows the
                        // per-shift label.
                        __builder.AddContent(96, handoverInfo.HandoverType == 1 ? "按人交班" : "按班次交班");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(97, "\r\n                                    ");
                        __builder.OpenElement(98, "td");
                        __builder.AddAttribute(99, "b-qxa4mduf3z");
                        // HandoverMode 1 shows the first label, and any other value falls to the
                        // second.
                        __builder.AddContent(100, handoverInfo.HandoverMode == 1 ? "明交班" : "暗交班");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(101, "\r\n                                    ");
                        __builder.OpenElement(102, "td");
                        __builder.AddAttribute(103, "b-qxa4mduf3z");
                        __builder.AddContent(104, handoverInfo.CloseHandoverOperatorName);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(105, "\r\n                                    ");
                        __builder.OpenElement(106, "td");
                        __builder.AddAttribute(107, "b-qxa4mduf3z");
                        // Times and fees are added without a format string, so they render with
                        // their default string conversion.
                        __builder.AddContent(108, handoverInfo.OpenHandoverTime);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(109, "\r\n                                    ");
                        __builder.OpenElement(110, "td");
                        __builder.AddAttribute(111, "b-qxa4mduf3z");
                        __builder.AddContent(112, handoverInfo.CloseHandoverTime);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(113, "\r\n                                    ");
                        __builder.OpenElement(114, "td");
                        __builder.AddAttribute(115, "b-qxa4mduf3z");
                        __builder.AddContent(116, handoverInfo.TotalHandoverFee);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(117, "\r\n                                    ");
                        __builder.OpenElement(118, "td");
                        __builder.AddAttribute(119, "b-qxa4mduf3z");
                        __builder.AddContent(120, handoverInfo.TotalTurnInCashFee);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(121, "\r\n                                    ");
                        __builder.OpenElement(122, "td");
                        __builder.AddAttribute(123, "b-qxa4mduf3z");
                        __builder.OpenElement(124, "button");
                        __builder.AddAttribute(125, "class", "m-btn m-btn--default m-btn--xs");
                        // The lambda captures the loop variable. A foreach variable is fresh on
                        // each iteration, so each button opens its own row's Id.
                        __builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoHandoverDetail(handoverInfo.Id)));
                        __builder.AddAttribute(127, "b-qxa4mduf3z");
                        __builder.AddMarkupContent(128, "查看详情");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Open-shift table: four columns, showing the opening operator instead of the closing
            // one, with no shift number and no detail button.
            if (CurrnetQueryStatus == 2)
            {
                __builder.OpenElement(129, "div");
                __builder.AddAttribute(130, "class", "m-table m-table--h-100");
                __builder.AddAttribute(131, "b-qxa4mduf3z");
                __builder.OpenElement(132, "table");
                __builder.AddAttribute(133, "b-qxa4mduf3z");
                __builder.AddMarkupContent(134, "<thead b-qxa4mduf3z><tr b-qxa4mduf3z><th b-qxa4mduf3z>交班方式</th>\r\n                            <th b-qxa4mduf3z>开班人</th>\r\n                            <th b-qxa4mduf3z>开班时间</th>\r\n                            <th b-qxa4mduf3z>本班次收款</th></tr></thead>\r\n                    ");
                __builder.OpenElement(135, "tbody");
                __builder.AddAttribute(136, "b-qxa4mduf3z");
                if (NotCloseHandoverInfos?.Count > 0)
                {
                    foreach (var handoverInfo in NotCloseHandoverInfos)
                    {
                        __builder.OpenElement(137, "tr");
                        __builder.AddAttribute(138, "b-qxa4mduf3z");
                        __builder.OpenElement(139, "td");
                        __builder.AddAttribute(140, "b-qxa4mduf3z");
                        __builder.AddContent(141, handoverInfo.HandoverType == 1 ? "按人交班" : "按班次交班");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(142, "\r\n                                    ");
                        __builder.OpenElement(143, "td");
                        __builder.AddAttribute(144, "b-qxa4mduf3z");
                        __builder.AddContent(145, handoverInfo.OpenHandoverOperatorName);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(146, "\r\n                                    ");
                        __builder.OpenElement(147, "td");
                        __builder.AddAttribute(148, "b-qxa4mduf3z");
                        __builder.AddContent(149, handoverInfo.OpenHandoverTime);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(150, "\r\n                                    ");
                        __builder.OpenElement(151, "td");
                        __builder.AddAttribute(152, "b-qxa4mduf3z");
                        __builder.AddContent(153, handoverInfo.TotalHandoverFee);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
