/*
 * Runs the routable booking page as a hand-built render tree with a header, a week or month view
 * in the main area, and an order side panel. Every list load goes through GetBookingOrderListAsync
 * with the shared OrderListParam, so handlers first change that model and then reload; the result
 * fills BookingOrders and StatusCountList, which the week body and the side list both use. The
 * week strip and the month totals come from their own API calls, driven by WeekOffset and
 * SelectedMonth. Child components report changes through EventCallback handlers, which update page
 * state; the side panel then picks list, detail or save page from SelectedOrderId and
 * IsShowBookingSavePage.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Models.ViewModels.Booking;

namespace DALLALIN.RMS.POS.Pages.Booking;

/// <summary>
/// 预订主页面
/// </summary>
[Route("/booking-index")]
public class BookingIndexPage : BasePage
{
    /// <summary>
    /// 传入的订单ID
    /// </summary>
    [Parameter]
    public long SelectedOrderId { get; set; }
    /// <summary>
    /// 传入的用餐时段
    /// </summary>
    [Parameter]
    public BiBusinessTimespanInfo? SelectedTimespan { get; set; }
    /// <summary>
    /// 当前激活的视图（week/month）
    /// </summary>
    [Parameter]
    public string ActiveTab { get; set; } = "week";
    /// <summary>
    /// 选中的日期（用于周视图）
    /// </summary>
    [Parameter]
    public DateTime SelectedDate { get; set; } = DateTime.Today;
    /// <summary>
    /// 选中的周偏移量
    /// </summary>
    [Parameter]
    public int WeekOffset { get; set; }
    /// <summary>
    /// Whole weeks away from the week holding today: 0 is the current week, -1 the one before.
    /// GetWeekDayList adds seven days per step to this week's Monday.
    /// </summary>
    [Parameter]
    /// <summary>
    /// 选中的月份（用于月视图）
    /// </summary>
    public DateTime SelectedMonth { get; set; } = DateTime.Today;
    [Parameter]
    /// <summary>
    /// 查询的关键词
    /// </summary>
    public string? SearchKeyWord { get; set; }
    /// <summary>
    /// When true, RenderSide shows only the save page, whatever SelectedOrderId holds;
    /// HandleOrderIdChanged sets it from the IsShowPage flag that children send.
    /// </summary>
    [Parameter]
    public bool IsShowBookingSavePage { get; set; }

    /// <summary>
    /// When true, the main area shows the keyword search results instead of either tab, and
    /// OnBookingStatusChange reruns the search rather than reloading the day list.
    /// </summary>
    [Parameter]
    public bool IsShowSearchResult { get; set; }
    /// <summary>
    /// Flag reported with the table selection by the week page or the save page, and handed back to
    /// the week page on the next render.
    /// </summary>
    private bool IsAppointTable { get; set; }

    /// <summary>
    /// 可用的用餐时段列表
    /// </summary>
    private List<BiBusinessTimespanInfo> BusinessTimespans { get; set; } = [];
    /// <summary>
    /// 当前选中的用餐时段ID
    /// </summary>
    private long SelectedTimespanId { get; set; }
    /// <summary>
    /// 选中的桌台列表（用于创建/编辑订单）
    /// </summary>
    private List<BookingTableItemViewModel> SelectedTables { get; set; } = [];
    /// <summary>
    /// 预订订单数据（周视图用）
    /// </summary>
    private PagedList<BookingOrderLisViewModel> BookingOrders { get; set; } = new();
    /// <summary>
    /// 订单状态统计列表
    /// </summary>
    public List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem> StatusCountList { get; set; } = [];
    /// <summary>
    /// 周日期列表
    /// </summary>
    public List<WeekDayViewModel> WeekDays { get; set; } = [];

    /// <summary>
    /// 用餐时段下拉列表项
    /// </summary>
    private List<SelectedItem> TimespanSelectedItems { get; set; } = [];

    /// <summary>
    /// 订单列表查询参数
    /// </summary>
    private BookingOrderListParamModel OrderListParam { get; set; } = new();

    /// <summary>
    /// Results of the keyword search, kept apart from BookingOrders so the week data and the side
    /// list stay as they were while search results are shown.
    /// </summary>
    private PagedList<BookingOrderLisViewModel> TotalSearchBookingOrders { get; set; } = new();
    /// <summary>
    /// 月视图订单状态统计列表
    /// </summary>
    private List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem> MonthStatusCountList { get; set; } = [];
    /// <summary>
    /// Keys compared with ActiveTab to choose the header tab, the main view and the dialog mode;
    /// ActiveTab starts as the week key.
    /// </summary>
    private string weekTab = "week";
    private string monthTab = "month";
    #region 初始化与车台数据加载

    /// <summary>
    /// 初始化页面数据
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Takes the timespans from the shared DataCache instance rather than loading them here, so
        // the dropdown reflects whatever the cache holds when the page starts.
        BusinessTimespans = DataCache.Instance.BusinessTimespans;

        // Dropdown values are the timespan IDs as strings, since SelectedItem carries a string
        // Value while the dropdown itself is bound to a long.
        TimespanSelectedItems = BusinessTimespans.Select(x => new SelectedItem { Text = x.BusinessTimespanName, Value = x.BusinessTimespanId.ToStr() }).ToList();

        // Puts the all-day entry first with ID 0, which matches the default SelectedTimespanId, so
        // the dropdown starts on it.
        TimespanSelectedItems.Insert(0, new SelectedItem() { Text = "全天", Value = "0" });

        
        // 初始化数据加载（默认加载周视图）
        await OnOrderIndexChanged();
        // The base initialisation runs only after the first list and the week strip have loaded.
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 视图切换事件处理
    /// </summary>
    private async Task OnOrderIndexChanged(bool isSearchList = true)
    {
        // With false only the week strip is rebuilt. With true the query model is replaced as a
        // whole, so any status or dish filter set by HandleSearchParamChanged goes back to All and
        // -1. PageNum 1 with PageSize int.MaxValue asks for every matching order in one page.
        if (isSearchList)
        {
            // 构建订单列表查询参数
            OrderListParam = new BookingOrderListParamModel
            {
                Status = BookingOrderStatus.All, CreatedDate=SelectedDate,
                PageNum = 1,
                PageSize = int.MaxValue,
                 BusinessTimespanId = SelectedTimespan?.BusinessTimespanId ?? 0, 
                 IsOrderDish = -1, 
                 SearchKeyWord=SearchKeyWord
            };
            // 获取当前天预订订单列表
            await GetBookingOrderListAsync();
        }

        // Runs after the list load so the strip's IsChoose marks follow the SelectedDate just used
        // for the query.
        await GetWeekDayList();
    }

    /// <summary>
    /// Only switching to the month tab triggers a load, because OnMonthChange returns at once in
    /// the week view; going back to the week view re-renders the data already held.
    /// </summary>
    private async Task SwitchTabAsync(string tab)
    {
        ActiveTab = tab;
        await OnMonthChange();
    }

    /// <summary>
    /// Shared by the week date trigger and the month label. In month view the dialog opens on
    /// SelectedMonth and gets CanDayDisabled true, and the result only changes the month.
    /// </summary>
    private async Task ChooseWeekDay()
    {
        var defaultDate = ActiveTab == monthTab ? SelectedMonth : SelectedDate;
        var dialogOption = new DialogCompOption()
        {
            Title = "请选择",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CanDayDisabled"] = ActiveTab == monthTab,
                ["SelectedYear"] = defaultDate.Year,
                ["SelectedMonth"] = defaultDate.Month,
                ["SelectedDay"] = defaultDate.Day
            }
        };

        var data = await AlertDialog.ShowDialog<BookingDatePickerDialog, DateTime>(dialogOption);
        // A result that IsDefaultDateTime treats as empty leaves every field unchanged.
        if (data.IsDefaultDateTime()) return;
        if (ActiveTab == weekTab)
        {
            
                SelectedDate = data;
                DateTime today = DateTime.Today;
                // Converts DayOfWeek, where Sunday is 0, into a Monday-first index: Monday 0,
                // Saturday 5, Sunday 6. GetWeekDayList uses the same mapping, so both agree on
                // where a week begins.
                int todayDayOfWeekIndex = today.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)today.DayOfWeek - 1;
                int dataDayOfWeekIndex = data.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)data.DayOfWeek - 1;
                // Each date is moved back to the Monday of its own week, so this is the whole-week
                // gap between the picked date's week and today's week. For example, next Monday
                // gives 1.
                WeekOffset = (data.Date.AddDays(-dataDayOfWeekIndex) - today.AddDays(-todayDayOfWeekIndex)).Days / 7;
                // Reloads the list for the picked date and rebuilds the strip with the new
                // WeekOffset, so the picked day appears and is marked.
                await OnOrderIndexChanged();
            
        }
        else
        {
            // Only the year and month of the picked date matter from here on, because
            // OnMonthChange rebuilds the range from the first of that month.
            SelectedMonth = data;
            await OnMonthChange();
        }
    }

    /// <summary>
    /// Builds seven days from Monday of the week WeekOffset points to. For example, if today is a
    /// Wednesday, monday is two days back, and WeekOffset -1 moves weekStart seven days earlier
    /// still. Each day starts with OrderCount 0; only the fetch below can raise it.
    /// </summary>
    private async Task GetWeekDayList()
    {
        WeekDays = new List<WeekDayViewModel>();
        var today = DateTime.Today;
        int dayOfWeekIndex = today.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)today.DayOfWeek - 1;
        var monday = today.AddDays(-dayOfWeekIndex).Date;
        // Offsets are whole weeks, so weekStart is always a Monday.
        var weekStart = monday.AddDays(WeekOffset * 7);

        var weekDayNames = new[] { "周一", "周二", "周三", "周四", "周五", "周六", "周日" };
        for (int i = 0; i < 7; i++)
        {
            var date = weekStart.AddDays(i);
            // IsChoose compares full DateTime values, so it is set only when SelectedDate has no
            // time part and falls on this day.
            WeekDays.Add(new WeekDayViewModel
            {
                Date = date,
                IsToday = date == today,
                IsChoose = SelectedDate == date,
                DateDesc = date == today ? "今天" : date.ToString("M月d日"),
                WeekName = weekDayNames[i],
                OrderCount = 0
            });
        }
        // 结束日期，不包含开始日期
        var endDate = weekStart.AddDays(7);
        // Returns before any fetch when today lies outside weekStart to endDate, so past and
        // future weeks keep every badge at 0.
        if (today > endDate || today < weekStart) return;
        // Counts are loaded inside the loading wrapper; the WeekDays list it fills was built
        // above, before the wrapper runs.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // 本周范围过滤
            weekStart = weekStart < today ? today : weekStart;

            // Asks for per-day booking counts from the clamped start up to the following Monday.
            var weekOrderStatusCountList = await new BookingApi().GetBookingOrderWeekSimpleListAsync(new()
            {
                BeginTime = weekStart,
                EndTime = endDate
            });

            // Each returned row is matched to a strip day by exact Date equality and writes its
            // BookingCount onto that day.
            if (weekOrderStatusCountList.Any())
            {
                weekOrderStatusCountList.ForEach(order =>
                {
                    WeekDays.Where(x => x.Date == order.Date).FirstOrDefault().OrderCount = order.BookingCount;
                });
            }
        });
    }

    /// <summary>
    /// Moving the strip changes neither SelectedDate nor the order list; it only rebuilds the days
    /// and their counts.
    /// </summary>
    private async Task PrevWeek()
    {
        WeekOffset--;
        await GetWeekDayList();
    }

    private async Task NextWeek()
    {
        WeekOffset++;
        await GetWeekDayList();
    }

    /// <summary>
    /// Marks the clicked day in the strip at once, then reloads, so the highlight shows even before
    /// the list query returns.
    /// </summary>
    private async Task OnWeekDayClickAsync(DateTime date)
    {
        // 更新选中状态
        var selectedWeekDay = WeekDays.FirstOrDefault(x => x.Date == date);
        if (selectedWeekDay != null)
        {
            WeekDays.ForEach(x => x.IsChoose = false);
            selectedWeekDay.IsChoose = true;
        }
        // 切换日期后重置订单ID
        SelectedOrderId = 0;
        SelectedDate = date;
        // Goes through OnBookingStatusChange, so while search results are shown the search reruns
        // and the day list is not reloaded.
        await OnBookingStatusChange();
    }

    #endregion

    #region 月视图相关事件

    /// <summary>
    /// AddMonths keeps the day where it can and clamps it otherwise; only year and month are used
    /// afterwards.
    /// </summary>
    private async Task PrevMonthAsync()
    {
        SelectedMonth = SelectedMonth.AddMonths(-1);
        await OnMonthChange();
    }

    private async Task NextMonthAsync()
    {
        SelectedMonth = SelectedMonth.AddMonths(1);
        await OnMonthChange();
    }

    /// <summary>
    /// Called by the quick-date buttons with -1 to 2 days. Example: diffDay 1 on the last day of a
    /// month sets SelectedDate to the first of the next month and moves SelectedMonth along with
    /// it.
    /// </summary>
    private async Task GoToTodayAsync(int diffDay = 0)
    {
        var now = DateTime.Now;
        now = now.AddDays(diffDay);

        SelectedDate = now.Date;
        // SelectedMonth is normalised to the first day, unlike the month arrows, which keep
        // whatever day it had.
        SelectedMonth = new DateTime(SelectedDate.Year, SelectedDate.Month, 1);

        // Only the date in the existing query model changes, so status, dish and timespan filters
        // chosen earlier stay in effect.
        OrderListParam.CreatedDate = SelectedDate;
        // Month totals are refreshed first (only in month view), then the list for the new day.
        await OnMonthChange();
        await GetBookingOrderListAsync();
    }
    /// <summary>
    /// Loads the status totals for the whole of SelectedMonth; it does nothing outside month view,
    /// so callers can invoke it whatever tab is active.
    /// </summary>
    private async Task OnMonthChange()
    {
        if (ActiveTab != monthTab) return;
        // 切换月份后重置订单ID
        SelectedOrderId = 0;
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var beginTime = new DateTime(SelectedMonth.Year, SelectedMonth.Month, 1);
            // The range ends one second before the next month starts; for a 30-day month that is
            // day 30 at 23:59:59.
            var endTime = beginTime.AddMonths(1).AddSeconds(-1);

            MonthStatusCountList = await new BookingApi().GetMonthStatusCountSummaryAsync(new()
            {
                BeginTime = beginTime,
                EndTime = endTime
            });
        });
    }


    #endregion
    #region 用餐时段选择

    /// <summary>
    /// Runs after the dropdown has stored the new ID. The side panel returns to the list, the query
    /// takes the new timespan ID, and the list is reloaded.
    /// </summary>
    private async Task OnBusinessTimespanClickAsync()
    {
        SelectedOrderId = 0;
        OrderListParam.BusinessTimespanId = SelectedTimespanId;
        // An ID with no matching cached timespan, such as the inserted 0 entry when no cached
        // timespan uses 0, leaves SelectedTimespan null.
        SelectedTimespan=BusinessTimespans.FirstOrDefault(x => x.BusinessTimespanId == SelectedTimespanId);
        await GetBookingOrderListAsync();
    }

    #endregion

    #region 搜索相关事件

    /// <summary>
    /// An empty keyword returns without touching IsShowSearchResult, so results already on screen
    /// stay.
    /// </summary>
    private async Task Search()
    {
        if (string.IsNullOrEmpty(SearchKeyWord)) return;

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The MinValue to MaxValue range and the missing CreatedDate make this query span all
            // dates. It uses a fresh model, so OrderListParam and its filters are untouched.
            var searchParam = new BookingOrderListParamModel
            {
                SearchKeyWord = SearchKeyWord,
                BeginTime = DateTime.MinValue, // 跨期间查询
                EndTime = DateTime.MaxValue,
                Status = BookingOrderStatus.All,
                IsOrderDish = -1,
                PageNum = 1,
                PageSize = int.MaxValue
            };
            var result = await new BookingApi().GetBookingOrderListAsync(searchParam);
            TotalSearchBookingOrders = result.PagedList;
            // Set only after the results are stored, so BuildRenderTree never shows the search
            // list with stale data from an earlier query.
            IsShowSearchResult = true;
        });
        
    }

    /// <summary>
    /// Only hides the results; TotalSearchBookingOrders keeps the last results, and the day data is
    /// not reloaded.
    /// </summary>
    private void SearchCloseAsync()
    {
        IsShowSearchResult = false;
    }
    /// <summary>
    /// 获取指定日期的预订订单列表，并更新订单状态统计
    /// </summary>
    private async Task GetBookingOrderListAsync()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var result = await new BookingApi().GetBookingOrderListAsync(this.OrderListParam);
            BookingOrders = result.PagedList;
            StatusCountList = result.StatusCountList;
        });
    }


    #endregion

    #region 状态更新与选择

    /// <summary>
    /// 处理订单状态变化
    /// </summary>
    private async Task OnBookingStatusChange()
    {
        if (IsShowSearchResult)
        {
            await Search();
        }
        else
        {
            await OnOrderIndexChanged();
        }
    }

    /// <summary>
    /// Puts the selection fields back to their start values without loading anything; ActiveTab and
    /// OrderListParam are left as they are.
    /// </summary>
    private void ResetAllStates()
    {
        SelectedOrderId = 0;
        SelectedDate = DateTime.Today;
        SelectedMonth = DateTime.Today;
        SelectedTimespan = null;
        SelectedTimespanId = 0;
        WeekOffset = 0;
        SearchKeyWord = "";
        IsShowBookingSavePage = false;
        IsShowSearchResult = false;
    }

    /// <summary>
    /// Copies only the dish and status filters from the child's model; the date and timespan
    /// already in OrderListParam are kept.
    /// </summary>
    private async Task HandleSearchParamChanged(BookingOrderListParamModel param)
    {
        OrderListParam.IsOrderDish = param.IsOrderDish;
        OrderListParam.Status = param.Status;
        await GetBookingOrderListAsync();
    }
    /// <summary>
    /// OrderId -1 means no particular order: with IsShowPage true it clears the ID, so the save
    /// page opens with OrderId 0, and with false it keeps the current ID. Any other value is taken
    /// as the selection. For example, (-1, true) opens an empty save page and (5, false) shows the
    /// detail of order 5.
    /// </summary>
    private void HandleOrderIdChanged((long OrderId, bool IsShowPage) res)
    {
        if (res.OrderId == -1)
        {
            SelectedOrderId = res.IsShowPage ? 0 : SelectedOrderId;
        }
        else
        {
            SelectedOrderId = res.OrderId;
        }

        IsShowBookingSavePage = res.IsShowPage;
    }
    /// <summary>
    /// The argument may be null, which sets the dropdown ID to 0. The list is not reloaded here.
    /// </summary>
    private void HandleTimeSpanChanged(BiBusinessTimespanInfo timespan)
    {
        SelectedTimespan = timespan;
        SelectedTimespanId = timespan?.BusinessTimespanId ?? 0;
    }
    /// <summary>
    /// Only the date from the tuple is used. The list is reloaded for that day, but the month
    /// totals are not fetched again.
    /// </summary>
    private async Task HandleMonthDayChanged((DateTime date, int dayOfWeek) res)
    {
       SelectedDate=res.date;
        OrderListParam.CreatedDate = res.date;
        await GetBookingOrderListAsync();
    }
    /// <summary>
    /// Stores the selection reported by the week page or the save page; both get SelectedTables
    /// back on render, which keeps them in sync.
    /// </summary>
    private  void HandleSelectedTablesChanged((List<BookingTableItemViewModel> tables, bool isAppointTable) res)
    {
       SelectedTables=res.tables;
       IsAppointTable=res.isAppointTable;
    }
    #endregion

    private void GoBack()
    {
        NavigateToPage("navigation-menu");
    }

    #region 页面渲染

    /// <summary>
    /// 样式隔离标识
    /// </summary>
    private const string CssScope = "b-1d7sh0xmlg";

    /// <summary>
    /// Each helper is wrapped in its own region, so its sequence numbers can restart at 0 without
    /// clashing with this method's.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, "data-flag", "BookingIndexPage");
        builder.AddAttribute(3, CssScope);

        builder.OpenRegion(4);
        RenderHeader(builder);
        builder.CloseRegion();

        builder.OpenElement(5, "main");
        builder.AddAttribute(6, "class", "page__main");
        builder.AddAttribute(7, CssScope);
        builder.OpenElement(8, "section");
        builder.AddAttribute(9, "class", "booking");
        builder.AddAttribute(10, CssScope);

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "booking__main");
        builder.AddAttribute(13, CssScope);
        // Search results take priority over both tabs, whatever ActiveTab holds.
        if (IsShowSearchResult)
        {
            // 搜索结果
            builder.OpenComponent<BookingOrderSearchListPage>(14);
            builder.AddComponentParameter(15, "BookingOrders", TotalSearchBookingOrders);
            // A pick in the search list goes to the same handler the side panel uses, so it opens
            // the detail or save page beside the results.
            builder.AddComponentParameter(16, "OnOrderIdChanged", EventCallback.Factory.Create<(long, bool)>(this, HandleOrderIdChanged));
            builder.CloseComponent();
        }
        else if (ActiveTab == weekTab)
        {
            builder.OpenRegion(17);
            RenderWeekView(builder);
            builder.CloseRegion();
        }
        else if (ActiveTab == monthTab)
        {
            builder.OpenRegion(18);
            RenderMonthView(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();

        // The side panel is rendered in every mode, beside the search results as well as beside
        // either tab.
        builder.OpenRegion(19);
        RenderSide(builder);
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 顶部导航栏
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        // The header holds a back button, the tab switch, a date trigger in week view only, and
        // the search box.
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "page__header");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "nav");
        builder.AddAttribute(4, "class", "m-navbar");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-navbar__left");
        builder.AddAttribute(8, CssScope);

        // 返回
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-navbar__menu");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.AddAttribute(12, CssScope);
        builder.AddMarkupContent(13, "<i class=\"iconfont icon-back\" b-1d7sh0xmlg></i>");
        builder.AddMarkupContent(14, "<span b-1d7sh0xmlg>返回</span>");
        builder.CloseElement();

        builder.AddMarkupContent(15, "<div class=\"m-navbar__title\" b-1d7sh0xmlg>预订</div>");

        // 日期/月份切换
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "date-tabs");
        builder.AddAttribute(18, CssScope);

        builder.OpenElement(19, "div");
        // The active class follows ActiveTab, so the highlight changes on the render after
        // SwitchTabAsync sets it.
        builder.AddAttribute(20, "class", "date-tabs__tab " + (ActiveTab == weekTab ? "active" : ""));
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchTabAsync(weekTab)));
        builder.AddAttribute(22, CssScope);
        builder.AddMarkupContent(23, "<i class=\"date-tabs__icon iconfont icon-week\" b-1d7sh0xmlg></i>");
        builder.AddMarkupContent(24, "<span class=\"date-tabs__text\" b-1d7sh0xmlg>日期</span>");
        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "date-tabs__tab " + (ActiveTab == monthTab ? "active" : ""));
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchTabAsync(monthTab)));
        builder.AddAttribute(28, CssScope);
        builder.AddMarkupContent(29, "<i class=\"date-tabs__icon iconfont icon-month\" b-1d7sh0xmlg></i>");
        builder.AddMarkupContent(30, "<span class=\"date-tabs__text\" b-1d7sh0xmlg>月份</span>");
        builder.CloseElement();

        builder.CloseElement();

        // 周视图日期选择
        if (ActiveTab == weekTab)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "date-choose-trigger");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseWeekDay));
            builder.AddAttribute(34, CssScope);
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "date-choose-trigger__content");
            builder.AddAttribute(37, CssScope);
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "date-choose-trigger__month-day");
            builder.AddAttribute(40, CssScope);
            // Shows SelectedDate, which stays as it was when the week arrows only move the strip.
            builder.AddContent(41, SelectedDate.ToDateString());
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(42, "<div class=\"date-choose-trigger__suffix\" b-1d7sh0xmlg><i class=\"iconfont icon-triangle-down\" b-1d7sh0xmlg></i></div>");
            builder.CloseElement();
        }

        // 搜索框
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-navbar-search m-navbar__search");
        builder.AddAttribute(45, CssScope);
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "m-navbar-search__content");
        builder.AddAttribute(48, CssScope);
        builder.OpenComponent<DallalinInput>(49);
        builder.AddComponentParameter(50, "Class", "m-navbar-search__dallalin-input");
        builder.AddComponentParameter(51, "MaxLength", 30);
        builder.AddComponentParameter(52, "PlaceHolder", "顾客姓名/手机号/桌台号/预订单号");
        builder.AddComponentParameter(53, "ShowClear", true);
        builder.AddComponentParameter(54, "ShowButton", true);
        // Clearing the input only hides the results; the keyword itself reaches the page through
        // ValueChanged.
        builder.AddComponentParameter(55, "AfterOnClear", EventCallback.Factory.Create(this, SearchCloseAsync));
        builder.AddComponentParameter(56, "OnEnterAsync", EventCallback.Factory.Create(this, Search));
        builder.AddComponentParameter(57, "Value", SearchKeyWord);
        // Writes the keyword on each change, so Search always reads the text currently in the
        // input.
        builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { SearchKeyWord = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "m-navbar-search__suffix");
        builder.AddAttribute(61, CssScope);
        builder.OpenElement(62, "i");
        builder.AddAttribute(63, "class", "iconfont icon-search");
        // The icon and the Enter key both call Search, so its empty-keyword check covers both.
        builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
        builder.AddAttribute(65, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // 右侧工具栏
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "m-navbar__right");
        builder.AddAttribute(68, CssScope);
        builder.AddMarkupContent(69, "<div class=\"m-navbar__icon-btn\" style=\"margin-right: 0.125rem;\" b-1d7sh0xmlg><i class=\"iconfont icon-nav-refresh\" b-1d7sh0xmlg></i></div>");
        builder.OpenComponent<TopBarCommonComp>(70);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 周视图
    /// </summary>
    private void RenderWeekView(RenderTreeBuilder builder)
    {
        // The strip comes from WeekDays; the body gets the day list, the chosen timespan and the
        // shared table selection.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "booking__main-header");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "booking-date");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "week-carousel");
        builder.AddAttribute(8, CssScope);

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "week-carousel__prev");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevWeek));
        builder.AddAttribute(12, CssScope);
        builder.AddMarkupContent(13, "<i class=\"iconfont icon-prev\" b-1d7sh0xmlg></i>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "week-carousel__content");
        builder.AddAttribute(16, CssScope);
        builder.OpenElement(17, "ul");
        builder.AddAttribute(18, "class", "week-carousel__list");
        builder.AddAttribute(19, CssScope);
        foreach (var day in WeekDays)
        {
            builder.OpenElement(20, "li");
            // Both class parts are always added, with an empty string when a flag is false, so the
            // two states can be combined.
            builder.AddAttribute(21, "class", "week-carousel__item " + (day.IsChoose ? "active" : "") + " " + (day.IsToday ? "today" : ""));
            // foreach gives a new variable on each pass, so each handler captures the date of its
            // own day.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnWeekDayClickAsync(day.Date)));
            builder.AddAttribute(23, CssScope);
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "week-carousel__inner");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "week-carousel__date");
            builder.AddAttribute(29, CssScope);
            builder.AddContent(30, day.DateDesc);
            builder.CloseElement();
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "week-carousel__week");
            builder.AddAttribute(33, CssScope);
            builder.AddContent(34, day.WeekName);
            builder.CloseElement();
            // Days with a count of 0, which includes every day outside the current week, get no
            // badge.
            if (day.OrderCount > 0)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "week-carousel__badge");
                builder.AddAttribute(37, CssScope);
                builder.AddContent(38, day.OrderCount);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "week-carousel__next");
        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextWeek));
        builder.AddAttribute(42, CssScope);
        builder.AddMarkupContent(43, "<i class=\"iconfont icon-next\" b-1d7sh0xmlg></i>");
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenRegion(44);
        RenderTimespanDropdown(builder);
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "booking__main-body");
        builder.AddAttribute(47, CssScope);
        // Receives BookingOrders from the last list load, the same data the side list shows.
        builder.OpenComponent<BookingTableWeekPage>(48);
        builder.AddComponentParameter(49, "SelectedDate", SelectedDate);
        builder.AddComponentParameter(50, "SelectedTimespan", SelectedTimespan);
        builder.AddComponentParameter(51, "IsShowBookingSavePage", IsShowBookingSavePage);
        builder.AddComponentParameter(52, "BookingOrders", BookingOrders);
        builder.AddComponentParameter(53, "SelectedTables", SelectedTables);
        builder.AddComponentParameter(54, "IsAppointTable", IsAppointTable);
        builder.AddComponentParameter(55, "OnOrderIdChanged", EventCallback.Factory.Create<(long, bool)>(this, HandleOrderIdChanged));
        builder.AddComponentParameter(56, "SelectedTablesChanged", EventCallback.Factory.Create<(List<BookingTableItemViewModel>, bool)>(this, HandleSelectedTablesChanged));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 月视图
    /// </summary>
    private void RenderMonthView(RenderTreeBuilder builder)
    {
        // The month header holds the month arrows and picker, the totals from
        // MonthStatusCountList, the timespan dropdown and the quick-date buttons.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "booking__main-header");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "booking-date");
        builder.AddAttribute(5, CssScope);

        // 月份切换
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "month-carousel");
        builder.AddAttribute(8, CssScope);

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "month-carousel__prev");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevMonthAsync));
        builder.AddAttribute(12, CssScope);
        builder.AddMarkupContent(13, "<i class=\"iconfont icon-prev\" b-1d7sh0xmlg></i>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "month-carousel__content");
        // The month label opens the same picker as the week trigger; in month view the picked
        // value changes only SelectedMonth.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseWeekDay));
        builder.AddAttribute(17, CssScope);
        builder.OpenElement(18, "span");
        builder.AddAttribute(19, "class", "month-carousel__value");
        builder.AddAttribute(20, CssScope);
        builder.AddContent(21, SelectedMonth.ToString("yyyy-MM"));
        builder.CloseElement();
        builder.AddMarkupContent(22, "<i class=\"iconfont icon-triangle-down\" b-1d7sh0xmlg></i>");
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "month-carousel__next");
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonthAsync));
        builder.AddAttribute(26, CssScope);
        builder.AddMarkupContent(27, "<i class=\"iconfont icon-next\" b-1d7sh0xmlg></i>");
        builder.CloseElement();

        builder.CloseElement();

        // 本月订单统计
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "month-info");
        builder.AddAttribute(30, CssScope);

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "month-info__main");
        builder.AddAttribute(33, CssScope);
        builder.OpenElement(34, "span");
        builder.AddAttribute(35, CssScope);
        builder.AddContent(36, "本月预订单共");
        // Each total falls back to 0 when the summary has no row for that status.
        builder.AddContent(37, GetMonthStatusCount(BookingOrderStatus.All));
        builder.AddContent(38, "单");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "month-info__other");
        builder.AddAttribute(41, CssScope);

        builder.OpenElement(42, "span");
        builder.AddAttribute(43, CssScope);
        builder.AddContent(44, "已到店");
        builder.AddContent(45, GetMonthStatusCount(BookingOrderStatus.Arrived));
        builder.AddContent(46, "单");
        builder.CloseElement();

        builder.OpenElement(47, "span");
        builder.AddAttribute(48, CssScope);
        builder.AddContent(49, "已取消");
        builder.AddContent(50, GetMonthStatusCount(BookingOrderStatus.Cancelled));
        builder.AddContent(51, "单");
        builder.CloseElement();

        builder.OpenElement(52, "span");
        builder.AddAttribute(53, CssScope);
        builder.AddContent(54, "已逾期");
        builder.AddContent(55, GetMonthStatusCount(BookingOrderStatus.Overdue));
        builder.AddContent(56, "单");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenRegion(57);
        RenderTimespanDropdown(builder);
        builder.CloseRegion();

        // 快捷日期
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "quick-date");
        builder.AddAttribute(60, CssScope);
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "quick-date__list");
        builder.AddAttribute(63, CssScope);
        // Offsets in days from today, each passed to GoToTodayAsync.
        var quickDates = new (int DiffDay, string Text)[] { (-1, "昨天"), (0, "今天"), (1, "明天"), (2, "后天") };
        foreach (var quickDate in quickDates)
        {
            builder.OpenElement(64, "button");
            builder.AddAttribute(65, "class", "m-btn m-btn--default m-btn--lg quick-date__btn");
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToTodayAsync(quickDate.DiffDay)));
            builder.AddAttribute(67, CssScope);
            builder.OpenElement(68, "span");
            builder.AddAttribute(69, CssScope);
            builder.AddContent(70, quickDate.Text);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "booking__main-body");
        builder.AddAttribute(73, CssScope);
        // The month grid reports a picked day through HandleMonthDayChanged, which reloads the
        // side list for that day.
        builder.OpenComponent<BookingTableMonthPage>(74);
        builder.AddComponentParameter(75, "SelectedMonth", SelectedMonth);
        builder.AddComponentParameter(76, "SelectedDate", SelectedDate);
        builder.AddComponentParameter(77, "OnMonthDayChanged", EventCallback.Factory.Create<(DateTime, int)>(this, HandleMonthDayChanged));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 用餐时段下拉框
    /// </summary>
    private void RenderTimespanDropdown(RenderTreeBuilder builder)
    {
        // Shared by both views; the dropdown is bound to SelectedTimespanId through a Value,
        // ValueChanged and ValueExpression trio.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "timespan");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<Dropdown<long>>(3);
        builder.AddComponentParameter(4, "class", "timespan__bs-dropdown");
        builder.AddComponentParameter(5, "MenuAlignment", Alignment.Left);
        // The cast fixes the parameter to the IEnumerable type the component declares rather than
        // the List type.
        builder.AddComponentParameter(6, "Items", (IEnumerable<SelectedItem>)TimespanSelectedItems);
        builder.AddComponentParameter(7, "Value", SelectedTimespanId);
        // Stores the ID before calling OnBusinessTimespanClickAsync, which reads
        // SelectedTimespanId to set the query and look up the timespan.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<long>(this, async (long value) =>
        {
            SelectedTimespanId = value;
            await OnBusinessTimespanClickAsync();
        }));
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<long>>)(() => SelectedTimespanId));
        // The button shows the chosen item's text followed by a hand-written icon that carries the
        // scope attribute.
        builder.AddComponentParameter(10, "ButtonTemplate", (RenderFragment<SelectedItem>)(item => itemBuilder =>
        {
            itemBuilder.OpenElement(0, "span");
            itemBuilder.AddAttribute(1, CssScope);
            itemBuilder.AddContent(2, item.Text);
            itemBuilder.CloseElement();
            itemBuilder.AddMarkupContent(3, "<i class=\"iconfont icon-pack-down\" b-1d7sh0xmlg></i>");
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 右侧订单列表/详情/编辑
    /// </summary>
    private void RenderSide(RenderTreeBuilder builder)
    {
        // The three conditions below do not overlap: the save page whenever it is open, otherwise
        // the detail when an ID above 0 is set, otherwise the list when the ID is 0.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "booking__side");
        builder.AddAttribute(2, CssScope);

        // Created once here and handed to all three panels, so each reports selection changes
        // through HandleOrderIdChanged.
        var orderIdChanged = EventCallback.Factory.Create<(long, bool)>(this, HandleOrderIdChanged);

        if (SelectedOrderId == 0 && !IsShowBookingSavePage)
        {
            builder.OpenComponent<BookingOrderListPage>(3);
            builder.AddComponentParameter(4, "SelectedOrderId", SelectedOrderId);
            builder.AddComponentParameter(5, "SelectedDate", SelectedDate);
            builder.AddComponentParameter(6, "SelectedTimespan", SelectedTimespan);
            builder.AddComponentParameter(7, "BookingOrders", BookingOrders);
            builder.AddComponentParameter(8, "StatusCountList", StatusCountList);
            builder.AddComponentParameter(9, "OnSearchParamChanged", EventCallback.Factory.Create<BookingOrderListParamModel>(this, HandleSearchParamChanged));
            builder.AddComponentParameter(10, "OnOrderIdChanged", orderIdChanged);
            builder.CloseComponent();
        }

        // The detail gets IsShowSearchResult and OnBookingStatusChange, so a change made there
        // refreshes the search results or the day list, whichever is shown.
        if (SelectedOrderId > 0 && !IsShowBookingSavePage)
        {
            builder.OpenComponent<BookingOrderDetailPage>(11);
            builder.AddComponentParameter(12, "OrderId", SelectedOrderId);
            builder.AddComponentParameter(13, "IsShowSearchResult", IsShowSearchResult);
            builder.AddComponentParameter(14, "OnBookingStatusChange", EventCallback.Factory.Create(this, OnBookingStatusChange));
            builder.AddComponentParameter(15, "OnOrderIdChanged", orderIdChanged);
            builder.CloseComponent();
        }

        if (IsShowBookingSavePage)
        {
            // The save page gets the current ID, 0 for a new order, together with the day,
            // timespan, orders and tables, and reports timespan changes back through
            // HandleTimeSpanChanged.
            builder.OpenComponent<BookingOrderSavePage>(16);
            builder.AddComponentParameter(17, "OrderId", SelectedOrderId);
            builder.AddComponentParameter(18, "SelectedDate", SelectedDate);
            builder.AddComponentParameter(19, "SelectedTimespan", SelectedTimespan);
            builder.AddComponentParameter(20, "BookingOrders", BookingOrders);
            builder.AddComponentParameter(21, "SelectedTables", SelectedTables);
            builder.AddComponentParameter(22, "OnBookingStatusChange", EventCallback.Factory.Create(this, OnBookingStatusChange));
            builder.AddComponentParameter(23, "OnTimeSpanChanged", EventCallback.Factory.Create<BiBusinessTimespanInfo>(this, HandleTimeSpanChanged));
            builder.AddComponentParameter(24, "SelectedTablesChanged", EventCallback.Factory.Create<(List<BookingTableItemViewModel>, bool)>(this, HandleSelectedTablesChanged));
            builder.AddComponentParameter(25, "OnOrderIdChanged", orderIdChanged);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// 获取本月指定状态的订单数量
    /// </summary>
    private int GetMonthStatusCount(BookingOrderStatus status)
    {
        // Returns 0 when the summary list is null or has no row for the status, so the month
        // header always shows a number.
        return MonthStatusCountList?.FirstOrDefault(x => x.Status == status)?.Count ?? 0;
    }

    #endregion
}
