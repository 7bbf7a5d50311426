/*
 * Renders a two-month date-range picker with an optional hour/minute dialog, and commits a
 * start/end pair to its parent through change callbacks and OnConfirm. Opening the panel copies
 * StartValue and EndValue into draft fields. Day clicks, shortcut buttons and time picks then
 * change only the drafts, and each change rebuilds the cached day-cell lists that the render tree
 * reads. Confirm writes the drafts back to the parameters and raises the callbacks; closing
 * without it leaves the parameters untouched, and the next open reloads the drafts from them. A
 * JavaScript module is imported lazily after the time dialog first renders and is released when
 * that dialog or the panel closes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components
{
    /// <summary>
    /// Builds its markup in BuildRenderTree with fixed sequence numbers, and keeps its UI state in
    /// private fields that the event handlers below change.
    /// </summary>
    public class DateRangePickerComp : BaseComponent
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        /// <summary>
        /// Set by InitDragScroll and used by DisposeDragScroll; it stays null when the time dialog
        /// has never rendered or the import failed, and DisposeDragScroll then does nothing.
        /// </summary>
        private IJSObjectReference? dragScrollModule;

        #region 参数

        /// <summary>
        /// Both values are shown in the closed trigger and are only written back by Confirm; while
        /// the panel is open, edits live in draftStart and draftEnd.
        /// </summary>
        [Parameter] public DateTime StartValue { get; set; } = DateTime.Today;
        [Parameter] public EventCallback<DateTime> StartValueChanged { get; set; }
        [Parameter] public DateTime EndValue { get; set; } = DateTime.Today;
        [Parameter] public EventCallback<DateTime> EndValueChanged { get; set; }
        [Parameter] public bool AutoCloseOnConfirmed { get; set; } = false;
        /// <summary>
        /// Lower and upper bounds for selectable days, compared by date only and inclusive on both
        /// ends, so a day equal to either bound can still be picked.
        /// </summary>
        [Parameter] public DateTime BeginTime { get; set; } = DateTime.Parse("1900-01-01");
        [Parameter] public DateTime EndTimeLimit { get; set; } = DateTime.Parse("2900-01-01");
        [Parameter] public string Class { get; set; } = "";
        [Parameter] public bool ShowTime { get; set; } = true;
        [Parameter] public string Format { get; set; } = "yyyy-MM-dd HH:mm";
        /// <summary>
        /// With ShowTime off, the custom Format is ignored and the trigger shows dates only.
        /// </summary>
        private string DisplayFormat => ShowTime ? Format : "yyyy-MM-dd";
        /// <summary>
        /// 确定按钮事件
        /// </summary>
        [Parameter] public EventCallback<(DateTime StartValue, DateTime EndValue)> OnConfirm { get; set; }
        /// <summary>
        /// 是否显示确认按钮
        /// </summary>
        [Parameter] public bool ShowConfirmButton { get; set; } = true;

        /// <summary>下拉是否展开（外部控制）</summary>
        [Parameter] public bool Expanded { get; set; } = false;
        /// <summary>
        /// Raised with the new state by ToggleExpand and Collapse, so a two-way binding on Expanded
        /// stays in step when the user opens or closes the panel.
        /// </summary>
        [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }

        #endregion

        #region 内部状态

        /// <summary>
        /// Working copies of the range edited while the panel is open; CreateCell reads them to
        /// flag the start, end and in-range cells.
        /// </summary>
        private DateTime draftStart;
        private DateTime draftEnd;
        /// <summary>
        /// isExpanded is the state actually rendered; lastExpanded remembers the last Expanded
        /// parameter value, so only a real change of that parameter drives the panel.
        /// </summary>
        private bool isExpanded = false;
        private bool lastExpanded = false;
        /// <summary>
        /// showTimePicker shows the time dialog; timePickerRendered stops OnAfterRenderAsync from
        /// starting drag scrolling more than once per opening of the dialog.
        /// </summary>
        private bool showTimePicker = false;
        private bool timePickerRendered = false;
        /// <summary>
        /// endDisplayMonth is always one month after startDisplayMonth, because every method that
        /// sets or moves one sets or moves the other the same way.
        /// </summary>
        private DateTime startDisplayMonth;
        private DateTime endDisplayMonth;
        /// <summary>
        /// When false, the next day click sets the start; when true, it sets the end. SelectDay
        /// flips it after each click.
        /// </summary>
        private bool nextIsEnd = false;

        #endregion

        // 当前选中侧
        private SelectingSide activeSide => nextIsEnd ? SelectingSide.End : SelectingSide.Start;

        /// <summary>
        /// Fills the 24 hour and 60 minute items used by the time columns, then seeds the drafts
        /// and builds both month grids from the initial parameter values.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // 填充时间列表
            for (int i = 0; i <= 23; i++) listHours.Add(i);
            for (int i = 0; i <= 59; i++) listMinutes.Add(i);

            draftStart = StartValue;
            draftEnd = EndValue;
            // The left calendar opens on StartValue's month, and the right one shows the following
            // month.
            startDisplayMonth = new DateTime(StartValue.Year, StartValue.Month, 1);
            endDisplayMonth = startDisplayMonth.AddMonths(1);
            BuildMonthCells();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Because only a change of Expanded since the last parameter set counts, re-renders of the
        /// parent that pass the same value do not undo a user's own open or close.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // 外部参数变化时同步展开状态
            if (Expanded != lastExpanded)
            {
                lastExpanded = Expanded;
                // ToggleExpand is used for opening because isExpanded is false here, so the toggle
                // always sets it to true and also reloads the drafts.
                if (Expanded != isExpanded)
                {
                    if (Expanded) await ToggleExpand();
                    else await Collapse();
                }
            }
        }

        #region 事件逻辑

        /// <summary>切换展开/收起</summary>
        private async Task ToggleExpand()
        {
            // Opening resets the drafts to the committed values, points the next click at the
            // start side and hides the time dialog, so edits from a closed-without-confirm session
            // are dropped.
            isExpanded = !isExpanded;
            if (isExpanded) { nextIsEnd = false; showTimePicker = false; // 展开时重置为开始端
                            draftStart = StartValue; draftEnd = EndValue;
                            startDisplayMonth = new DateTime(draftStart.Year, draftStart.Month, 1);
                            endDisplayMonth = startDisplayMonth.AddMonths(1);
                            BuildMonthCells();
            }
            // Closing through this toggle leaves showTimePicker and the JS module as they are;
            // only Collapse releases them.
            if (ExpandedChanged.HasDelegate) await ExpandedChanged.InvokeAsync(isExpanded);
        }

        /// <summary>收起（取消）</summary>
        private async Task Collapse()
        {
            // The drag-scroll handlers are released before the dialog leaves the render tree,
            // while its body element still exists.
            if (showTimePicker) { await DisposeDragScroll(); showTimePicker = false; }
            isExpanded = false;
            if (ExpandedChanged.HasDelegate) await ExpandedChanged.InvokeAsync(false);
        }

        /// <summary>切换时间选择面板显示</summary>
        private async Task ToggleTimePicker()
        {
            // Disposing happens before hiding for the same reason as in Collapse; resetting
            // timePickerRendered lets the next opening start drag scrolling again.
            if (showTimePicker) await DisposeDragScroll();
            showTimePicker = !showTimePicker;
            timePickerRendered = false;
        }

        /// <summary>初始化拖拽滚动</summary>
        private async Task InitDragScroll()
        {
            // The flag is set before the first await, so a render that completes while the import
            // is in progress does not start a second import.
            if (timePickerRendered) return;
            timePickerRendered = true;
            try
            {
                // Any exception from the import or the call is swallowed, so the time dialog stays
                // usable without drag scrolling.
                dragScrollModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import",
                    "./Components/DateRangePickerComp.razor.js");
                // The string passed is the same value that RenderTimeDialog gives the dialog body
                // as its id.
                await dragScrollModule.InvokeVoidAsync("initDragScroll", "dallalin-date-range-picker__time-dialog-body");
            }
            catch { }
        }

        /// <summary>清理拖拽滚动事件</summary>
        private async Task DisposeDragScroll()
        {
            try
            {
                if (dragScrollModule != null)
                    await dragScrollModule.InvokeVoidAsync("disposeDragScroll", "dallalin-date-range-picker__time-dialog-body");
            }
            catch { }
        }

        /// <summary>
        /// Drag scrolling needs the dialog body to be in the DOM, so it starts after a render in
        /// which showTimePicker is true and not before.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (showTimePicker && !timePickerRendered)
            {
                await InitDragScroll();
            }
        }

        /// <summary>构建两个月份的日期格子</summary>
        private void BuildMonthCells()
        {
            // Both grids must be rebuilt after any change to the drafts or displayed months,
            // because the cell flags are computed once here and not on render.
            startMonthCells = BuildCellsForMonth(startDisplayMonth);
            endMonthCells = BuildCellsForMonth(endDisplayMonth);
        }

        /// <summary>构建指定月份日期格子</summary>
        private List<DayCell> BuildCellsForMonth(DateTime month)
        {
            // Always returns 42 cells (six Monday-first weeks): previous-month padding, then the
            // whole month, then next-month days filling up to 42.
            var cells = new List<DayCell>();
            var firstOfMonth = new DateTime(month.Year, month.Month, 1);
            int daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);
            // Maps DayOfWeek to a Monday-first column: a month starting on a Sunday (0) gets
            // offset 6, and one starting on a Wednesday (3) gets offset 2.
            int firstDayWeek = (int)firstOfMonth.DayOfWeek; // 0=Sun
            int startOffset = firstDayWeek == 0 ? 6 : firstDayWeek - 1; // 周一起始

            // 上月尾巴
            var prevMonth = month.AddMonths(-1);
            int prevDaysInMonth = DateTime.DaysInMonth(prevMonth.Year, prevMonth.Month);
            // Counts down so padding days come out in ascending order; with offset 3 and a
            // previous month of 30 days, p runs 2, 1, 0 and adds days 28, 29, 30.
            for (int p = startOffset - 1; p >= 0; p--)
            {
                var d = new DateTime(prevMonth.Year, prevMonth.Month, prevDaysInMonth - p);
                cells.Add(CreateCell(d, false));
            }

            // 当月
            for (int day = 1; day <= daysInMonth; day++)
            {
                var d = new DateTime(month.Year, month.Month, day);
                cells.Add(CreateCell(d, true));
            }

            // 下月开头补齐到 42 格（6周）
            int remaining = 42 - cells.Count;
            var nextMonth = month.AddMonths(1);
            // The most cells before this loop are 6 + 31 = 37, so remaining is at least 5 and the
            // result is always exactly 42; a 28-day month starting on a Monday gets 14 padding
            // days.
            for (int day = 1; day <= remaining; day++)
            {
                var d = new DateTime(nextMonth.Year, nextMonth.Month, day);
                cells.Add(CreateCell(d, false));
            }

            return cells;
        }

        /// <summary>比较日期部分是否相同</summary>
        private static bool SameDate(DateTime a, DateTime b) =>
            a.Year == b.Year && a.Month == b.Month && a.Day == b.Day;

        /// <summary>比较日期部分（不含时间）</summary>
        private static int CompareDate(DateTime a, DateTime b)
        {
            // Orders by year, then month, then day, ignoring time, so two values on the same day
            // with different times compare equal.
            int cmp = a.Year.CompareTo(b.Year);
            if (cmp != 0) return cmp;
            cmp = a.Month.CompareTo(b.Month);
            if (cmp != 0) return cmp;
            return a.Day.CompareTo(b.Day);
        }

        /// <summary>
        /// Computes each cell's flags from the current drafts and bounds; IsInRange is strictly
        /// between start and end, so the two end days carry only IsStart or IsEnd.
        /// </summary>
        private DayCell CreateCell(DateTime date, bool isCurrentMonth)
        {
            var dateOnly = date.Date;
            var cell = new DayCell
            {
                Date = date,
                Day = date.Day,
                IsCurrentMonth = isCurrentMonth,
                IsToday = SameDate(date, DateTime.Today),
                IsStart = SameDate(dateOnly, draftStart),
                IsEnd = SameDate(dateOnly, draftEnd),
                IsInRange = CompareDate(dateOnly, draftStart) > 0 && CompareDate(dateOnly, draftEnd) < 0,
                IsDisabled = CompareDate(dateOnly, BeginTime) < 0 || CompareDate(dateOnly, EndTimeLimit) > 0
            };
            try
            {
                // If any of these helper calls throws, LunarText is set to empty and any
                // solar-term or holiday text already assigned stays on the cell.
                var lunar = DALLALIN.RMS.BusinessLogicCommon.DateTimeCoreUtil.GetChinaDay(date);
                (cell.LunarText) = lunar;

                // 节气
                var solarTerm = DALLALIN.RMS.BusinessLogicCommon.DateTimeCoreUtil.GetSolarTerm(date);
                if (!string.IsNullOrEmpty(solarTerm))
                    cell.SolarTermText = solarTerm;

                // 节日
                var holiday = DALLALIN.RMS.BusinessLogicCommon.DateTimeCoreUtil.GetHoliday(date);
                if (!string.IsNullOrEmpty(holiday))
                    cell.HolidayText = holiday;

                var chinaHoliday = DALLALIN.RMS.BusinessLogicCommon.DateTimeCoreUtil.GetChinaHoliday(date);
                if (!string.IsNullOrEmpty(chinaHoliday))
                    cell.HolidayText = string.IsNullOrEmpty(cell.HolidayText) ? chinaHoliday : chinaHoliday;
            }
            catch
            {
                (cell.LunarText) = "";
            }
            return cell;
        }

        /// <summary>选择日期（开始/结束交替）</summary>
        private async Task SelectDay(DateTime date)
        {
            // 禁用判断
            var dateOnly = date.Date;
            // The same bound test as IsDisabled, so clicks on disabled cells do nothing and
            // nextIsEnd does not flip.
            if (CompareDate(dateOnly, BeginTime) < 0 || CompareDate(dateOnly, EndTimeLimit) > 0) return;

            // Only the date part of the clicked day is used, and the time of the side being set is
            // kept. If the new start falls after the end, the end moves to the same day, and the
            // reverse holds too, so start never lies after end by date.
            if (!nextIsEnd)
            {
                // 点击开始
                draftStart = dateOnly.Add(draftStart.TimeOfDay);
                if (CompareDate(draftStart, draftEnd) > 0)
                    draftEnd = dateOnly.Add(draftEnd.TimeOfDay);
            }
            else
            {
                // 点击结束
                draftEnd = dateOnly.Add(draftEnd.TimeOfDay);
                if (CompareDate(draftEnd, draftStart) < 0)
                    draftStart = dateOnly.Add(draftStart.TimeOfDay);
            }
            // After two clicks the flag is back to false, which marks a complete range: for
            // example, clicking the 3rd then the 9th gives start 3rd and end 9th with the earlier
            // times kept.
            nextIsEnd = !nextIsEnd;
            BuildMonthCells();

            // 自动关闭：确认模式下选满日期范围时关闭
            if (AutoCloseOnConfirmed && !nextIsEnd)
            {
                // Auto-close only happens when a parent listens to OnConfirm; otherwise the panel
                // stays open after a complete range.
                if (OnConfirm.HasDelegate)
                    await Confirm();
            }
        }

        /// <summary>确定按钮</summary>
        private async Task Confirm()
        {
            // Assigns the parameters directly so the trigger shows the new range at once; each
            // changed callback then lets a parent binding take the values, and OnConfirm receives
            // both as one tuple.
            StartValue = draftStart;
            EndValue = draftEnd;
            if (StartValueChanged.HasDelegate) await StartValueChanged.InvokeAsync(StartValue);
            if (EndValueChanged.HasDelegate) await EndValueChanged.InvokeAsync(EndValue);
            if (OnConfirm.HasDelegate) await OnConfirm.InvokeAsync((StartValue, EndValue));
            // Collapse runs last, after all callbacks, and also closes the time dialog if it is
            // open.
            await Collapse();
        }

        /// <summary>设置时间（小时）</summary>
        private async Task SetStartHours(int value)
        {
            // Keeps the date and minute, sets seconds to zero, and rebuilds the grids so the
            // render reflects the new draft value.
            draftStart = draftStart.Date.Add(new TimeSpan(value, draftStart.Minute, 0));
            BuildMonthCells();
        }
        /// <summary>设置时间（分钟）</summary>
        private async Task SetStartMinutes(int value)
        {
            draftStart = draftStart.Date.Add(new TimeSpan(draftStart.Hour, value, 0));
            BuildMonthCells();
        }
        /// <summary>设置时间（小时）</summary>
        private async Task SetEndHours(int value)
        {
            draftEnd = draftEnd.Date.Add(new TimeSpan(value, draftEnd.Minute, 0));
            BuildMonthCells();
        }
        /// <summary>设置时间（分钟）</summary>
        private async Task SetEndMinutes(int value)
        {
            draftEnd = draftEnd.Date.Add(new TimeSpan(draftEnd.Hour, value, 0));
            BuildMonthCells();
        }

        /// <summary>回到上一个月范围</summary>
        private void GoToPrevStartMonth()
        {
            // Both calendars move together, keeping the right one a month after the left.
            startDisplayMonth = startDisplayMonth.AddMonths(-1);
            endDisplayMonth = endDisplayMonth.AddMonths(-1);
            BuildMonthCells();
        }

        /// <summary>跳到下一个月范围</summary>
        private void GoToNextStartMonth()
        {
            startDisplayMonth = startDisplayMonth.AddMonths(1);
            endDisplayMonth = endDisplayMonth.AddMonths(1);
            BuildMonthCells();
        }

        #endregion

        #region 快捷方式

        /// <summary>今天</summary>
        private async Task SetToday()
        {
            // Sets both ends to today while keeping each side's time of day; nextIsEnd is not
            // changed by this or the other shortcuts.
            draftStart = DateTime.Today.Add(draftStart.TimeOfDay);
            draftEnd = DateTime.Today.Add(draftEnd.TimeOfDay);
            startDisplayMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            endDisplayMonth = startDisplayMonth.AddMonths(1);
            BuildMonthCells();
        }

        /// <summary>本周</summary>
        private async Task SetThisWeek()
        {
            var today = DateTime.Today;
            int dow = (int)today.DayOfWeek;
            // Monday-first offset as in BuildCellsForMonth: on a Wednesday offset is 2, so start
            // is the Monday two days earlier; on a Sunday offset is 6, so start is the Monday six
            // days earlier.
            int offset = dow == 0 ? 6 : dow - 1; // 周一起始
            draftStart = today.AddDays(-offset).Add(draftStart.TimeOfDay);
            // End is six days after the start's date, which is the Sunday of the same week, with
            // the end side's own time of day.
            draftEnd = draftStart.Date.AddDays(6).Add(draftEnd.TimeOfDay);
            startDisplayMonth = new DateTime(draftStart.Year, draftStart.Month, 1);
            endDisplayMonth = startDisplayMonth.AddMonths(1);
            BuildMonthCells();
        }

        /// <summary>本月</summary>
        private async Task SetThisMonth()
        {
            var today = DateTime.Today;
            draftStart = new DateTime(today.Year, today.Month, 1).Add(draftStart.TimeOfDay);
            // The first day plus one month minus one day gives the month's last day, for example
            // day 30 for a 30-day month, whatever the month length.
            draftEnd = draftStart.Date.AddMonths(1).AddDays(-1).Add(draftEnd.TimeOfDay);
            startDisplayMonth = new DateTime(draftStart.Year, draftStart.Month, 1);
            endDisplayMonth = startDisplayMonth.AddMonths(1);
            BuildMonthCells();
        }


        #endregion

        #region 渲染

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match frames between
        /// renders; helper methods take one number and open a region, so their internal numbering
        /// starts again at 0 without clashing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The modifier class switches between the with-time and no-time layouts according to
            // ShowTime.
            builder.AddAttribute(1, "class", $"dallalin-date-range-picker {Class} {(ShowTime ? "dallalin-date-range-picker--with-time" : "dallalin-date-range-picker--no-time")}");

            // 触发区
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dallalin-date-range-picker__trigger");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleExpand));
            // The trigger shows the committed values, not the drafts, so it changes only after
            // Confirm.
            AddTextElement(builder, 5, "span", "dallalin-date-range-picker__trigger-value", StartValue.ToString(DisplayFormat));
            AddTextElement(builder, 6, "span", "dallalin-date-range-picker__trigger-sep", "~");
            AddTextElement(builder, 7, "span", "dallalin-date-range-picker__trigger-value", EndValue.ToString(DisplayFormat));
            builder.AddMarkupContent(8, "<i class=\"fa-solid fa-calendar-days dallalin-date-range-picker__trigger-icon\"></i>");
            builder.CloseElement();

            // The backdrop, panel and time dialog exist in the render tree only while the panel is
            // expanded.
            if (isExpanded)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "dallalin-date-range-picker__backdrop");
                // A click outside the panel closes it without committing; the drafts are reloaded
                // from the parameters on the next open.
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Collapse));
                builder.CloseElement();

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "dallalin-date-range-picker__panel");
                // Stopping propagation here keeps clicks inside the panel from reaching outer
                // elements.
                builder.AddEventStopPropagationAttribute(14, "onclick", true);

                // 顶部时间摘要栏
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "dallalin-date-range-picker__summary");
                RenderSummaryItem(builder, 17, SelectingSide.Start, "开始", draftStart);
                AddTextElement(builder, 18, "span", "dallalin-date-range-picker__summary-sep", "~");
                RenderSummaryItem(builder, 19, SelectingSide.End, "结束", draftEnd);
                builder.CloseElement();

                // 双月日历
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "dallalin-date-range-picker__calendars");
                // The last argument selects which header gets the nav button: the left calendar
                // has the previous button and the right calendar has the next button.
                RenderCalendar(builder, 22, startDisplayMonth, startMonthCells, true);
                RenderCalendar(builder, 23, endDisplayMonth, endMonthCells, false);
                builder.CloseElement();

                // 时间切换行（仅时间模式）
                if (ShowTime)
                {
                    // The toggle row shows both draft times, and clicking anywhere on it opens or
                    // closes the time dialog.
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "dallalin-date-range-picker__time");
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "dallalin-date-range-picker__time-toggle");
                    builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleTimePicker));
                    RenderTimeToggleItem(builder, 29, "开始时间", draftStart);
                    AddTextElement(builder, 30, "span", "dallalin-date-range-picker__time-toggle-sep", "~");
                    RenderTimeToggleItem(builder, 31, "结束时间", draftEnd);
                    builder.AddMarkupContent(32, "<i class=\"fa-solid fa-pen dallalin-date-range-picker__time-toggle-icon\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // 快捷方式
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "dallalin-date-range-picker__shortcuts");
                AddButton(builder, 35, "dallalin-date-range-picker__shortcut-btn", "今天", SetToday);
                AddButton(builder, 36, "dallalin-date-range-picker__shortcut-btn", "本周", SetThisWeek);
                AddButton(builder, 37, "dallalin-date-range-picker__shortcut-btn", "本月", SetThisMonth);
                if (ShowConfirmButton)
                {
                    // Without this button a range can still be committed through
                    // AutoCloseOnConfirmed once a second day is picked.
                    AddButton(builder, 38, "dallalin-date-range-picker__shortcut-btn dallalin-date-range-picker__shortcut-btn--confirm", "确定", Confirm);
                }
                builder.CloseElement();

                builder.CloseElement();

                // 时间选择弹窗（两列滚动）
                if (showTimePicker)
                {
                    // Rendered inside the expanded branch, so collapsing the panel also removes
                    // the dialog.
                    RenderTimeDialog(builder, 39);
                }
            }

            builder.CloseElement();
        }

        /// <summary>带样式和文本的元素</summary>
        private static void AddTextElement(RenderTreeBuilder builder, int sequence, string tag, string cssClass, string text)
        {
            // The region gives this element its own sequence space, so callers can use this helper
            // more than once with different numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, tag);
            builder.AddAttribute(1, "class", cssClass);
            builder.AddContent(2, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>按钮</summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            // Passing this as the receiver makes the component re-render after the handler
            // completes, which is how draft changes become visible.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>摘要栏中的开始/结束项</summary>
        private void RenderSummaryItem(RenderTreeBuilder builder, int sequence, SelectingSide side, string label, DateTime value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dallalin-date-range-picker__summary-item " + (activeSide == side ? "dallalin-date-range-picker__summary-item--active" : ""));
            // Clicking a summary item chooses which side the next day click sets, without changing
            // any date.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => nextIsEnd = side == SelectingSide.End));
            AddTextElement(builder, 3, "span", "dallalin-date-range-picker__summary-label", label);
            AddTextElement(builder, 4, "span", "dallalin-date-range-picker__summary-value", value.ToString("yyyy-MM-dd"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>单个月份日历（开始月份带上一月按钮，结束月份带下一月按钮）</summary>
        private void RenderCalendar(RenderTreeBuilder builder, int sequence, DateTime month, List<DayCell> cells, bool isStartCalendar)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dallalin-date-range-picker__calendar");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dallalin-date-range-picker__calendar-header");
            // The opposite side gets an empty placeholder span, so both headers have a nav slot, a
            // title and a second slot.
            if (isStartCalendar)
            {
                builder.OpenElement(4, "button");
                builder.AddAttribute(5, "class", "dallalin-date-range-picker__calendar-nav");
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPrevStartMonth));
                builder.AddMarkupContent(7, "<i class=\"fa-solid fa-angle-left\"></i>");
                builder.CloseElement();
                AddTextElement(builder, 8, "span", "dallalin-date-range-picker__calendar-title", month.ToString("yyyy年MM月"));
                builder.AddMarkupContent(9, "<span class=\"dallalin-date-range-picker__calendar-nav dallalin-date-range-picker__calendar-nav--placeholder\"></span>");
            }
            else
            {
                builder.AddMarkupContent(10, "<span class=\"dallalin-date-range-picker__calendar-nav dallalin-date-range-picker__calendar-nav--placeholder\"></span>");
                AddTextElement(builder, 11, "span", "dallalin-date-range-picker__calendar-title", month.ToString("yyyy年MM月"));
                builder.OpenElement(12, "button");
                builder.AddAttribute(13, "class", "dallalin-date-range-picker__calendar-nav");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToNextStartMonth));
                builder.AddMarkupContent(15, "<i class=\"fa-solid fa-angle-right\"></i>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "dallalin-date-range-picker__calendar-weekdays");
            // Every weekday uses sequence 18; each call opens its own region, so the repeated
            // number does not break diffing.
            foreach (var wh in weekHeaders)
            {
                AddTextElement(builder, 18, "div", "dallalin-date-range-picker__calendar-weekday", wh);
            }
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "dallalin-date-range-picker__calendar-days");
            foreach (var cell in cells)
            {
                RenderDay(builder, 21, cell);
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>日期格子</summary>
        private void RenderDay(RenderTreeBuilder builder, int sequence, DayCell cell)
        {
            // Today, start, end and in-range styles apply only to cells of the shown month, so a
            // date that also appears as padding in the other calendar is not highlighted twice;
            // disabled styling applies to every cell.
            var css = "dallalin-date-range-picker__day"
                + (!cell.IsCurrentMonth ? " dallalin-date-range-picker__day--other-month" : "")
                + (cell.IsCurrentMonth && cell.IsToday ? " dallalin-date-range-picker__day--today" : "")
                + (cell.IsCurrentMonth && cell.IsStart ? " dallalin-date-range-picker__day--start" : "")
                + (cell.IsCurrentMonth && cell.IsEnd ? " dallalin-date-range-picker__day--end" : "")
                + (cell.IsCurrentMonth && cell.IsInRange ? " dallalin-date-range-picker__day--in-range" : "")
                + (cell.IsDisabled ? " dallalin-date-range-picker__day--disabled" : "");

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", css);
            // Padding cells also respond to clicks and select their own date, which can lie
            // outside both displayed months.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDay(cell.Date)));
            AddTextElement(builder, 3, "span", "dallalin-date-range-picker__day-num", cell.Day.ToString());
            // Only one sub-label is shown: a solar term takes priority over a holiday, and the
            // lunar text is shown only when neither is set.
            if (!string.IsNullOrEmpty(cell.SolarTermText))
            {
                AddTextElement(builder, 4, "span", "dallalin-date-range-picker__day-solar", cell.SolarTermText);
            }
            else if (!string.IsNullOrEmpty(cell.HolidayText))
            {
                AddTextElement(builder, 5, "span", "dallalin-date-range-picker__day-holiday", cell.HolidayText);
            }
            else
            {
                AddTextElement(builder, 6, "span", "dallalin-date-range-picker__day-lunar", cell.LunarText);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>时间切换行中的开始/结束项</summary>
        private static void RenderTimeToggleItem(RenderTreeBuilder builder, int sequence, string label, DateTime value)
        {
            // Always shows hours and minutes as HH:mm, whatever Format is.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dallalin-date-range-picker__time-toggle-item");
            AddTextElement(builder, 2, "span", "dallalin-date-range-picker__time-toggle-label", label);
            AddTextElement(builder, 3, "span", "dallalin-date-range-picker__time-toggle-value", value.ToString("HH:mm"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>时间选择弹窗</summary>
        private void RenderTimeDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dallalin-date-range-picker__time-backdrop");
            // Both the dialog backdrop and the close button call ToggleTimePicker, so they close
            // the dialog and release drag scrolling the same way.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleTimePicker));
            builder.CloseElement();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dallalin-date-range-picker__time-dialog");
            builder.AddEventStopPropagationAttribute(5, "onclick", true);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "dallalin-date-range-picker__time-dialog-header");
            builder.AddMarkupContent(8, "<span>选择时间</span>");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "dallalin-date-range-picker__time-dialog-close");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleTimePicker));
            builder.AddMarkupContent(12, "<i class=\"fa-solid fa-xmark\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            // This id matches the string InitDragScroll and DisposeDragScroll pass to the JS
            // module.
            builder.AddAttribute(14, "id", "dallalin-date-range-picker__time-dialog-body");
            builder.AddAttribute(15, "class", "dallalin-date-range-picker__time-dialog-body");
            RenderTimeSection(builder, 16, "开始时间", draftStart, SetStartHours, SetStartMinutes);
            RenderTimeSection(builder, 17, "结束时间", draftEnd, SetEndHours, SetEndMinutes);
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "dallalin-date-range-picker__time-dialog-footer");
            // The done button only closes the dialog; every hour or minute click has already been
            // written to the drafts.
            AddButton(builder, 20, "dallalin-date-range-picker__shortcut-btn dallalin-date-range-picker__shortcut-btn--confirm", "完成", ToggleTimePicker);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>时间区块（小时列 : 分钟列）</summary>
        private void RenderTimeSection(RenderTreeBuilder builder, int sequence, string header, DateTime value,
            Func<int, Task> setHours, Func<int, Task> setMinutes)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dallalin-date-range-picker__time-section");
            AddTextElement(builder, 2, "div", "dallalin-date-range-picker__time-section-header", header);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dallalin-date-range-picker__time-section-row");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "dallalin-date-range-picker__time-col");
            foreach (var h in listHours)
            {
                // Each lambda captures its own foreach variable, so every item passes its own hour
                // to the setter instead of the last one.
                RenderTimeItem(builder, 7, h, value.Hour == h, () => setHours(h));
            }
            builder.CloseElement();

            AddTextElement(builder, 8, "div", "dallalin-date-range-picker__time-col-sep", ":");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dallalin-date-range-picker__time-col");
            foreach (var m in listMinutes)
            {
                RenderTimeItem(builder, 11, m, value.Minute == m, () => setMinutes(m));
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>时间列中的一项</summary>
        private void RenderTimeItem(RenderTreeBuilder builder, int sequence, int value, bool selected, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dallalin-date-range-picker__time-col-item " + (selected ? "dallalin-date-range-picker__time-col-item--selected" : ""));
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            // D2 pads to two digits, so 5 renders as 05.
            builder.AddContent(3, value.ToString("D2"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        #endregion

        // 选中侧枚举
        private enum SelectingSide { Start, End }

        // 星期行
        private string[] weekHeaders = { "一", "二", "三", "四", "五", "六", "日" };

        // 日期格子
        private List<DayCell> startMonthCells = new();
        /// <summary>
        /// Rebuilt as whole new lists by BuildMonthCells rather than edited in place.
        /// </summary>
        private List<DayCell> endMonthCells = new();
        /// <summary>
        /// Filled once in OnInitializedAsync with 0 to 23 and 0 to 59; the render loops read them,
        /// and they are not changed after that.
        /// </summary>
        private List<int> listHours = new();
        private List<int> listMinutes = new();

        /// <summary>
        /// Holds the values for one grid cell; its flags are worked out at build time from the
        /// drafts, so a cell is out of date until BuildMonthCells runs again.
        /// </summary>
        private class DayCell
        {
            /// <summary>
            /// The value given to SelectDay when the cell is clicked; Day is the number shown in
            /// the cell.
            /// </summary>
            public DateTime Date { get; set; }
            public int Day { get; set; }
            public bool IsCurrentMonth { get; set; }
            public string LunarText { get; set; } = "";
            public string SolarTermText { get; set; } = "";
            public string HolidayText { get; set; } = "";
            public bool IsToday { get; set; }
            public bool IsStart { get; set; }
            public bool IsEnd { get; set; }
            public bool IsInRange { get; set; }
            public bool IsDisabled { get; set; }
        }
    }
}
