/*
 * Combines a BootstrapBlazor Calendar for the day with three clickable columns for hour, minute
 * and second, and edits a single DateTime Value. The selected date and time of day are held
 * separately, in selectDay and selectTime. Each click changes one of them and then rebuilds Value
 * by formatting the date with ToDateString, appending the TimeSpan text and parsing the result.
 * The new Value is then sent through ValueChanged. Days outside BeginTime..EndTime are drawn as
 * disabled and ignored on click.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Components
{
    public class SelectDateTimeComp:ComponentBase
    {
        [Parameter]
        public DateTime BeginTime { get; set; } = DateTime.Parse("1900-01-01");

        [Parameter]
        public DateTime EndTime { get; set; } = DateTime.Parse("2900-01-01");

        [Parameter]
        public DateTime Value { get; set; }

        [Parameter]
        public EventCallback<DateTime> ValueChanged { get; set; }

        /// <summary>
        /// selectDay and selectTime are seeded from Value only in OnInitializedAsync. A Value the
        /// parent changes later does not reset them.
        /// </summary>
        DateTime selectDay;
        TimeSpan selectTime = TimeSpan.Zero;
        List<int> listHours = new List<int>();
        List<int> listMinutes = new List<int>();
        List<int> listSeconds = new List<int>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            this.selectDay = this.Value.Date;
            this.selectTime = this.Value.TimeOfDay;
            // The option lists are filled once: 0-23 for hours and 0-59 for minutes and seconds.
            for (var i = 0; i <= 23; i++)
            {
                this.listHours.Add(i);
            }
            for (var i = 0; i <= 59; i++)
            {
                this.listMinutes.Add(i);
            }
            for (var i = 0; i <= 59; i++)
            {
                this.listSeconds.Add(i);
            }
        }

        private bool CanSelect(DateTime day )
        {
            // The comparison uses dates only and is inclusive at both ends. With EndTime
            // 2024-05-10 23:00, the day 2024-05-10 is still selectable.
            if (day.Date >= this.BeginTime.Date && day.Date <= this.EndTime.Date)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private  async Task SelectDate(DateTime day)
        {
            if (CanSelect(day))
            {
                try
                {
                    // selectDay is updated before parsing. If the parse throws, the error is only
                    // logged, and Value and the callback are skipped while the new day stays
                    // selected.
                    this.selectDay = day;
                    // The time keeps TimeSpan's default text. For example, 9:05 renders as
                    // "09:05:00", which is appended after a space to the date text before parsing.
                    this.Value = DateTime.Parse(day.Date.ToDateString() + " " + this.selectTime.ToString());
                    if (this.ValueChanged.HasDelegate)
                    {
                        await this.ValueChanged.InvokeAsync(this.Value);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("选择时间错误", ex);
                }
                
            }
            
        }

        /// <summary>
        /// 设置小时
        /// </summary>
        /// <param name="value"></param>
        private async Task SetHours(int value)
        {
            try
            {
                // The minutes and seconds are kept from the current selection. Choosing hour 14
                // while at 09:05:30 gives 14:05:30.
                this.selectTime = new TimeSpan(value, this.selectTime.Minutes, this.selectTime.Seconds);

                this.Value = DateTime.Parse(this.selectDay.Date.ToDateString() + " " + this.selectTime.ToString());
                if (this.ValueChanged.HasDelegate)
                {
                    await this.ValueChanged.InvokeAsync(this.Value);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("选择时间错误", ex);
            }
        }
        /// <summary>
        /// 设置分钟
        /// </summary>
        /// <param name="value"></param>
        private async Task SetMinutes(int value)
        {
            try
            {
                // This works like SetHours but replaces only the minutes component, keeping the
                // hour and second.
                this.selectTime = new TimeSpan(this.selectTime.Hours, value, this.selectTime.Seconds);
                this.Value = DateTime.Parse(this.selectDay.Date.ToDateString() + " " + this.selectTime.ToString());
                if (this.ValueChanged.HasDelegate)
                {
                    await this.ValueChanged.InvokeAsync(this.Value);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("选择时间错误", ex);
            }
        }
        /// <summary>
        /// 设置秒
        /// </summary>
        /// <param name="value"></param>
        private async Task SetSeconds(int value)
        {
            try
            {
                // This replaces only the seconds. The value always comes from listSeconds, so it
                // stays within 0-59.
                this.selectTime = new TimeSpan(this.selectTime.Hours, this.selectTime.Minutes, value);
                this.Value = DateTime.Parse(this.selectDay.Date.ToDateString() + " " + this.selectTime.ToString());
                if (this.ValueChanged.HasDelegate)
                {
                    await this.ValueChanged.InvokeAsync(this.Value);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("选择时间错误", ex);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "select-datetime-comp");
            builder.AddAttribute(2, "data-flag", "SelectDateTimeComp");

            // 日历
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "select-datetime-comp__calendar calendar-container");
            builder.OpenComponent<Calendar>(7);
            builder.AddAttribute(8, "class", "calendar-container__bs-calendar");
            // The template is invoked once per calendar cell. Each cell's handler captures that
            // cell's own date through `context`.
            builder.AddAttribute(9, "CellTemplate", (RenderFragment<CalendarCellValue>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(10, "td");
                // A cell can carry both classes. For example, the selected day outside the allowed
                // range gets "disabled" and "selected".
                cellBuilder.AddAttribute(11, "class", "calendar-container__td " + (CanSelect(context.CellValue) ? "" : "disabled") + " " + (context.CellValue.Date == this.selectDay.Date ? "selected" : ""));
                cellBuilder.OpenElement(13, "div");
                cellBuilder.AddAttribute(14, "class", "calendar-day");
                cellBuilder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDate(context.CellValue)));
                cellBuilder.OpenElement(17, "div");
                cellBuilder.AddContent(19, context.CellValue.Day);
                cellBuilder.CloseElement();
                cellBuilder.CloseElement();
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n    ");

            // 时间选择
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "select-datetime-comp__time select-time");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "select-time__title");
            // The header shows the raw TimeSpan text of the current selection, such as "14:05:30".
            builder.AddContent(27, this.selectTime.ToString());
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n        ");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "select-time__content");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "time-cell");

            // 小时
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "time-cell__item j-mouse-y-scorll j-wheel-y-scroll");
            foreach (var hour in this.listHours)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "time-cell__text " + (this.selectTime.Hours == hour ? "selected" : ""));
                // `hour` is the foreach variable, so each handler captures its own value.
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetHours(hour)));
                builder.AddContent(42, hour);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n                ");

            // 分钟
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "time-cell__item j-mouse-y-scorll j-wheel-y-scroll");
            foreach (var minutes in this.listMinutes)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "time-cell__text " + (this.selectTime.Minutes == minutes ? "selected" : ""));
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMinutes(minutes)));
                builder.AddContent(51, minutes);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n                ");

            // 秒
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "time-cell__item j-mouse-y-scorll j-wheel-y-scroll");
            foreach (var seconds in this.listSeconds)
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "time-cell__text " + (this.selectTime.Seconds == seconds ? "selected" : ""));
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSeconds(seconds)));
                builder.AddContent(60, seconds);
                builder.CloseElement();
            }
            builder.CloseElement();

            // These close, in order, the time-cell, select-time__content, time column and root
            // divs opened above.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
