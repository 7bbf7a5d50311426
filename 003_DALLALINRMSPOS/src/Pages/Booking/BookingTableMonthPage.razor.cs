/*
 * Shows a Monday-first month calendar for SelectedMonth, filled with each day's booking orders. A
 * clicked day is reported with its booking count through OnMonthDayChanged. When parameters
 * change, OnParametersSetAsync rebuilds the grid in CalendarWeeksInit, which sets StartDate and
 * EndDate to whole weeks around the month. MonthListSearch then fetches bookings for that range
 * and attaches them to the matching day cells. lastSelectedMonth and isBusy make the rebuild run
 * only for a new month and keep loads from overlapping. The selected highlight is read from
 * SelectedDate at render time, while the today and past flags are fixed when the grid is built.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Booking;

public class BookingTableMonthPage : BasePage
{
    /// <summary>
    /// Scoping attribute for isolated styles; the same name is written literally inside the markup
    /// strings, so both must change together.
    /// </summary>
    private const string ScopeAttribute = "b-653878aor1";

    /// <summary>
    /// Compared at render time with each cell's date to mark the selected cell; changing it alone
    /// does not rebuild the grid.
    /// </summary>
    [Parameter]
    public DateTime SelectedDate { get; set; }

    /// <summary>
    /// Only its year and month shape the grid, but a change in any part of the value, day or time
    /// included, triggers a reload.
    /// </summary>
    [Parameter]
    public DateTime SelectedMonth { get; set; }

    [Parameter]
    public Task<(DateTime BeginTime, DateTime EndTime, Task refreshSearch)> Set { get; set; } = null!;

    /// <summary>
    /// Raised on a day click with the cell's date and the booking count loaded for it.
    /// </summary>
    [Parameter]
    public EventCallback<(DateTime date, int bookingCount)> OnMonthDayChanged { get; set; }

    /// <summary>
    /// Monday that opens the grid, possibly in the previous month; set by CalendarWeeksInit and
    /// used as the query's BeginTime.
    /// </summary>
    DateTime StartDate;

    /// <summary>
    /// Sunday that closes the grid, possibly in the next month; used as the query's EndTime.
    /// </summary>
    DateTime EndDate;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Monday to Sunday, matching the grid, which always starts on a Monday.
    /// </summary>
    private readonly string[] Weekdays = ["周一", "周二", "周三", "周四", "周五", "周六", "周日"];

    /// <summary>
    /// Rows of seven day cells, cleared and rebuilt on each month load and read directly by the
    /// render.
    /// </summary>
    private List<List<MonthDayViewModel>> MonthWeekDays = new List<List<MonthDayViewModel>>();

    /// <summary>
    /// Month most recently loaded; it starts as default DateTime, so the first parameter set with
    /// any other SelectedMonth triggers a load.
    /// </summary>
    private DateTime lastSelectedMonth;

    private bool isBusy = false;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Loops rather than loading once, so a SelectedMonth that changed during the previous load
        // is loaded next without waiting for another parameter set.
        while (lastSelectedMonth != SelectedMonth)
        {
            // A month change that arrives while a load is running is dropped here. lastSelectedMonth
            // holds the month that was loaded, so the running load loops and loads the new month.
            if (isBusy)
            {
                return;
            }

            try
            {
                isBusy = true;

                await Task.Delay(25);

                // Read after the delay and before building, so lastSelectedMonth records the month
                // actually loaded even if SelectedMonth changes while the search is awaited.
                var loadingMonth = SelectedMonth;

                CalendarWeeksInit();

                await MonthListSearch();

                lastSelectedMonth = loadingMonth;
            }
            finally
            {
                // Cleared even if the search throws; the exception then leaves the loop with
                // lastSelectedMonth unchanged, so the same month loads again on the next parameter
                // set.
                isBusy = false;
            }
        }
    }

    /// <summary>
    /// Pads the month to whole Monday-to-Sunday weeks. Example: a 30-day month whose 1st is a
    /// Wednesday gives daysToMonday 2; its 30th is a Thursday, so daysToLastWeekday is 4 and
    /// EndDate falls 3 days later; (EndDate - StartDate).Days is 34, the loop runs 35 times and
    /// yields 5 full weeks.
    /// </summary>
    private void CalendarWeeksInit()
    {
        MonthWeekDays.Clear();

        // 当前月的第一天和最后一天
        var firstDayOfMonth = new DateTime(SelectedMonth.Year, SelectedMonth.Month, 1);
        // Sunday is DayOfWeek 0, so both offsets below special-case it: a month starting on Sunday
        // steps back 6 days, and one ending on Sunday adds none.
        var lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);

        // 计算到周一的偏移天数
        var daysToMonday = firstDayOfMonth.DayOfWeek == DayOfWeek.Sunday ? 7 - 1 :
                          (int)firstDayOfMonth.DayOfWeek - 1;

        // 计算周几的偏移天数
        var daysToLastWeekday = lastDayOfMonth.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)lastDayOfMonth.DayOfWeek;

        // 起始日期（周一）
        StartDate = firstDayOfMonth.AddDays(-daysToMonday);

        // 结束日期
        EndDate = lastDayOfMonth.AddDays(7 - daysToLastWeekday);

        // 按周分组显示
        var currentDay = StartDate;
        var week = new List<MonthDayViewModel>();

        // Start is a Monday and end a Sunday, so totalDays + 1 is a multiple of 7 and every week
        // list fills; the <= includes EndDate itself.
        var totalDays = (EndDate - StartDate).Days;

        for (int d = 0; d <= totalDays; d++)
        {
            var day = CreateDayViewModel(currentDay);

            week.Add(day);

            if (week.Count == 7)
            {
                MonthWeekDays.Add(week);

                // A fresh list, so the week just added is neither cleared nor appended to.
                week = [];
            }

            currentDay = currentDay.AddDays(1);
        }
    }

    /// <summary>
    /// IsCurrentMonth compares only the month number, which suffices because the grid spans just
    /// the selected month and its two neighbours; today and past flags use DateTime.Today at build
    /// time and are not refreshed until the next month load.
    /// </summary>
    private MonthDayViewModel CreateDayViewModel(DateTime date)
    {
        // 判断是否当前月
        bool isCurrentMonth = date.Month == SelectedMonth.Month;

        // 判断是否今天
        bool isToday = date.Date == DateTime.Today.Date;

        // 判断是否为用户当前选择的日期
        bool isSelected = date.Date == SelectedDate.Date;

        // 判断是否在今天之前
        var isBeforeToday = date.Date < DateTime.Today.Date;

        // The first non-empty of GetHoliday, GetChinaHoliday and GetSolarTerm wins, and the render
        // shows it in place of the lunar date.
        string holidayStr = DateTimeUtil.GetHoliday(date);

        if (string.IsNullOrEmpty(holidayStr))
        {
            holidayStr = DateTimeUtil.GetChinaHoliday(date);
        }

        if (string.IsNullOrEmpty(holidayStr))
        {
            holidayStr = DateTimeUtil.GetSolarTerm(date);
        }

        // BookingOrders starts empty, so a day with no matching search result renders no orders.
        return new MonthDayViewModel()
        {
            IsEmpty = false,
            Date = date,
            Day = date.Day,
            LunarDate = DateTimeUtil.GetChinaDay(date),
            IsCurrentMonth = isCurrentMonth,
            IsToday = isToday,
            IsBeforeToday = isBeforeToday,
            IsSelected = isSelected,
            BookingOrders = [],
            IsSpecialDay = !string.IsNullOrEmpty(holidayStr),
            SpecialDayName = holidayStr,
        };
    }

    /// <summary>
    /// Queries the whole visible range, so padding days from adjacent months also show bookings;
    /// each cell takes the first result whose Date equals its midnight date, so a result carrying a
    /// time of day matches no cell.
    /// </summary>
    private async Task MonthListSearch()
    {
        // 获取当前月份数据
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Must run after CalendarWeeksInit, which sets StartDate, EndDate and the cells filled
            // below.
            var bookingList = await new BookingApi().GetBookingOrderMonthSimpleListAsync(new BookingOrderListParamModel()
            {
                BeginTime = StartDate,

                EndTime = EndDate,
            });

            foreach (var weeks in MonthWeekDays)
            {
                foreach (var day in weeks)
                {
                    if (bookingList.Any(x => x.Date == day.Date))
                    {
                        var orderList = bookingList.Where(x => x.Date == day.Date).FirstOrDefault()!;

                        day.BookingOrders = orderList.Items;
                        day.BookingCount = orderList.BookingCount;
                    }
                }
            }
        }, "加载中，请稍候...", null, null, 200);
    }

    private string GetDayClass(MonthDayViewModel day)
    {
        var classes = new List<string>();

        if (!day.IsCurrentMonth)
        {
            classes.Add("other-month");
        }
        if (day.IsToday)
        {
            classes.Add("today");
        }

        return string.Join(" ", classes);
    }

    /// <summary>
    /// Only notifies the parent; the highlight moves when the parent passes back a new
    /// SelectedDate.
    /// </summary>
    private async Task OnDayClick(MonthDayViewModel day)
    {
        await OnMonthDayChanged.InvokeAsync((day.Date, day.BookingCount));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "calendar");
        builder.AddAttribute(2, ScopeAttribute);
        builder.OpenElement(3, "table");
        builder.AddAttribute(4, ScopeAttribute);
        // Seven columns, one per weekday.
        builder.AddMarkupContent(5, "<colgroup b-653878aor1><col b-653878aor1><col b-653878aor1><col b-653878aor1><col b-653878aor1><col b-653878aor1><col b-653878aor1><col b-653878aor1></colgroup>\r\n        ");

        // 星期表头
        builder.OpenElement(6, "thead");
        builder.AddAttribute(7, ScopeAttribute);
        foreach (var weekday in Weekdays)
        {
            builder.OpenElement(8, "th");
            builder.AddAttribute(9, ScopeAttribute);
            builder.AddContent(10, weekday);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n        ");

        builder.OpenElement(12, "tbody");
        builder.AddAttribute(13, ScopeAttribute);
        foreach (var week in MonthWeekDays)
        {
            builder.OpenElement(14, "tr");
            builder.AddAttribute(15, ScopeAttribute);

            foreach (var day in week)
            {
                builder.OpenElement(16, "td");
                builder.AddAttribute(17, ScopeAttribute);

                builder.OpenElement(18, "div");
                // The selected class compares full DateTime values and every cell date is at
                // midnight, so a SelectedDate with another time of day highlights no cell.
                builder.AddAttribute(19, "class", "calendar__item " + (day.IsBeforeToday ? "beforeDay" : string.Empty) + " " + (day.IsToday ? "today" : string.Empty) + " " + (SelectedDate == day.Date ? "selected" : string.Empty));
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDayClick(day)));
                builder.AddAttribute(21, ScopeAttribute);

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "calendar__item-header");
                builder.AddAttribute(24, ScopeAttribute);
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "d-flex justify-content-between align-items-center");
                builder.AddAttribute(27, ScopeAttribute);

                if (day.IsSpecialDay)
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "calendar__holiday");
                    builder.AddAttribute(30, ScopeAttribute);
                    builder.AddContent(31, day.SpecialDayName);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(32, "div");
                    builder.AddAttribute(33, "class", "calendar__lunar");
                    builder.AddAttribute(34, ScopeAttribute);
                    builder.AddContent(35, day.LunarDate);
                    builder.CloseElement();
                }

                // The count badge appears only above three bookings; e.g. 4 shows 4单, while 3
                // shows no badge.
                if ((day.BookingOrders?.Any() ?? false) && day.BookingCount > 3)
                {
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "calendar__order-count");
                    builder.AddAttribute(38, ScopeAttribute);
                    builder.AddContent(39, day.BookingCount);
                    builder.AddMarkupContent(40, "单");
                    builder.CloseElement();
                }

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "calendar__day");
                builder.AddAttribute(43, ScopeAttribute);
                builder.OpenElement(44, "span");
                builder.AddAttribute(45, "class", "calendar__day-num");
                builder.AddAttribute(46, ScopeAttribute);
                builder.AddContent(47, day.Day);
                builder.CloseElement();
                builder.AddMarkupContent(48, "\r\n                                            ");
                builder.AddMarkupContent(49, "<span class=\"calendar__day-suffix\" b-653878aor1>日</span>");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(50, "\r\n\r\n                                ");

                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "calendar__item-body");
                builder.AddAttribute(53, ScopeAttribute);
                // Every loaded order for the day is listed with its customer name and time text.
                if (day.BookingOrders?.Any() ?? false)
                {
                    builder.OpenElement(54, "div");
                    builder.AddAttribute(55, "class", "orders");
                    builder.AddAttribute(56, ScopeAttribute);
                    foreach (var order in day.BookingOrders)
                    {
                        builder.OpenElement(57, "div");
                        builder.AddAttribute(58, "class", "orders__item");
                        builder.AddAttribute(59, ScopeAttribute);
                        builder.OpenElement(60, "div");
                        builder.AddAttribute(61, "class", "orders__content");
                        builder.AddAttribute(62, ScopeAttribute);
                        builder.OpenElement(63, "span");
                        builder.AddAttribute(64, "class", "orders__customer");
                        builder.AddAttribute(65, ScopeAttribute);
                        builder.AddContent(66, order.CustomerName);
                        builder.CloseElement();
                        builder.AddMarkupContent(67, "\r\n                                                        ");
                        builder.OpenElement(68, "span");
                        builder.AddAttribute(69, "class", "orders__time");
                        builder.AddAttribute(70, ScopeAttribute);
                        builder.AddContent(71, order.ShowTimeDesc);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
