/*
 * Wraps a text input that a global JS function, renderDateTime, turns into a time-range picker
 * after the first render. The input is located by a per-instance id. When the input changes, its
 * text is split on "-" into a start and an end TimeSpan and passed to ValueChanged as a tuple.
 * Cleared text reports (00:00:00, 00:00:00).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Components
{
    /// <summary>
    /// 时间段选择组件
    /// </summary>
    public class TimeSpanRangeComp : BaseComponent
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every instance gets a distinct
        /// element id for the JS lookup.
        /// </summary>
        private String Id = "timespan-range-" + Guid.NewGuid().ToString("N");
        [Parameter]
        public String Value { get; set; }

        [Parameter]
        public Boolean ReadOnly { get; set; }

        [Parameter]
        public EventCallback<(TimeSpan, TimeSpan)> ValueChanged { get; set; }


        [Parameter]
        public bool IsDisabled { get; set; }

        private String ReadOnlyStr
        {
            get
            {
                if (this.ReadOnly)
                {
                    return "readonly";
                }
                else
                {
                    // A null attribute value makes Blazor leave the attribute off entirely, so an
                    // editable input has no readonly attribute.
                    return null;
                }
            }
        }
        private String Disabled
        {
            get
            {
                if (this.IsDisabled)
                {
                    return "disabled";
                }
                else
                {
                    return null;
                }
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Only the first render calls renderDateTime. Later renders do not set up the picker
            // again.
            if (firstRender)
            {
                await Task.Delay(100);//这边等待100，使用ui线程优先渲染
                await this.JSRuntime.InvokeVoidAsync("renderDateTime", this.Id,"time","true");
            }

        }

        private async Task OnChangeValue(ChangeEventArgs ev)
        {
            // Value is updated even when the text fails to parse, so the input keeps what the user
            // typed.
            this.Value = ev.Value.ToStr();
            if (String.IsNullOrWhiteSpace(this.Value))
            {
                await this.ValueChanged.InvokeAsync((TimeSpan.Zero, TimeSpan.Zero));
            }
            else
            {
                // Example: "08:00-17:30" splits into "08:00" and "17:30", giving (08:00:00,
                // 17:30:00). Text with fewer than two parts, or a part TimeSpan cannot parse,
                // raises no callback.
                var arr = this.Value.Split("-", StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length >= 2 && TimeSpan.TryParse(arr[0], out var start) && TimeSpan.TryParse(arr[1], out var end))
                {
                    await this.ValueChanged.InvokeAsync((start, end));
                }
            }
           
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "select datetime-picker");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "class", "dropdown-toggle form-control datetime-picker-input");
            builder.AddAttribute(4, "placeholder", " - ");
            builder.AddAttribute(5, "value", this.Value);
            builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeValue));
            builder.AddAttribute(7, "id", this.Id);
            builder.AddAttribute(8, "readonly", this.ReadOnlyStr);
            builder.AddAttribute(9, "disabled", this.Disabled);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n    <i class=\"datetime-picker-bar fa-regular fa-calendar-days\"></i>");
            builder.CloseElement();
        }
    }
}
