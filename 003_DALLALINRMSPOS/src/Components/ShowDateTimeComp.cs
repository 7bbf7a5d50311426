/*
 * Shows a live clock made of the time, the date and a weekday name taken from RMSDateTime.Now. A
 * System.Threading.Timer refreshes the two cached strings every second and asks the renderer to
 * redraw. Dispose stops the timer when the component leaves the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Components
{
    public class ShowDateTimeComp : ComponentBase,IDisposable
    {
        /// <summary>
        /// Initialised at construction, so the first render has text before the timer's first tick.
        /// </summary>
        private string currentDate = RMSDateTime.Now.ToDateString();
        private string currentTime = RMSDateTime.Now.ToTimeString();
        System.Threading.Timer timer;
        [Parameter]
        public string Class { get; set; }
        [Parameter]
        public string Style { get; set; }

        public void Dispose()
        {
            try
            {
                // Any exception from disposing the timer is swallowed, so teardown of the
                // component continues.
                if (this.timer != null)
                {
                    this.timer.Dispose();
                }
            }
            catch
            {
            }
        }

        protected override Task OnInitializedAsync()
        {
            this.timer?.Dispose();
            // With a due time of 0 the callback runs at once and then every 1000 ms on a
            // thread-pool thread. InvokeAsync moves StateHasChanged back onto the renderer's
            // context.
            timer = new System.Threading.Timer(async (stateInfo) =>
            {
                SetCurrentTime();
               await this.InvokeAsync(StateHasChanged);
            }, new System.Threading.AutoResetEvent(false), 0, 1000);
            return base.OnInitializedAsync();
        }

        private void SetCurrentTime()
        {
            this.currentDate = RMSDateTime.Now.ToDateString();
            this.currentTime = RMSDateTime.Now.ToTimeString();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "date-time " + this.Class);
            builder.AddAttribute(2, "style", this.Style);

            // 时间
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "date-time__left");
            builder.AddContent(7, this.currentTime);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n    ");

            // 日期和星期
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "date-time__right");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "date-time__value");
            builder.AddContent(15, this.currentDate);
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n        ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "date-time__value");
            // The weekday is read at render time as DayOfWeek's number in text form (Sunday is
            // "0"). FirstOrDefault takes the first name returned, or null if there is none.
            builder.AddContent(20, DateTimeUtil.GetWeekenDayNames(((int)RMSDateTime.Now.DayOfWeek).ToString()).FirstOrDefault());
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

    }
}
