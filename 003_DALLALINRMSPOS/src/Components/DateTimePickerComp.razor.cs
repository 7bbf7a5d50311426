/*
 * Renders a text input with a calendar icon for picking a date and time. After the first render, a
 * browser script named renderDateTime attaches to that input by its per-instance id. Each changed
 * input value goes back to the parent as a DateTime through ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components
{
    public class DateTimePickerComp : BaseComponent
    {
        #region Fields

        /// <summary>
        /// A new GUID in compact N format per instance keeps each input's id unique, so the
        /// first-render script call reaches only this picker's input.
        /// </summary>
        private string Id = "dtp-" + Guid.NewGuid().ToString("N");

        #endregion

        #region Properties

        [Parameter]
        public DateTime Value { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public bool IsDisabled { get; set; }

        [Parameter]
        public string Format { get; set; }

        [Parameter]
        public EventCallback<DateTime> ValueChanged { get; set; }

        /// <summary>
        /// Null rather than an empty string makes Blazor leave the readonly attribute off entirely;
        /// Disabled below works the same way for the disabled attribute.
        /// </summary>
        private string ReadOnlyStr => ReadOnly ? "readonly" : null;

        private string Disabled => IsDisabled ? "disabled" : null;

        #endregion

        #region Method

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The script call happens only on the first render; later renders do not repeat it.
            if (firstRender)
            {
                await Task.Delay(100);
                await JSRuntime.InvokeVoidAsync("renderDateTime", Id, "datetime");
            }
        }

        private Task OnChangeValue(ChangeEventArgs ev)
        {
            // Value is updated locally before ValueChanged is invoked, so the component and a
            // two-way bound parent hold the same date.
            Value = ev.Value.ToStr().ToDateTime();
            return ValueChanged.InvokeAsync(Value);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "select datetime-picker");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "class", "dropdown-toggle form-control datetime-picker-input");
            builder.AddAttribute(4, "value", DateTimeCoreUtil.IsDefaultDateTime(Value) || Value == DateTime.MaxValue ? " " : Value.ToString(Format));
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeValue));
            builder.AddAttribute(6, "id", Id);
            builder.AddAttribute(7, "readonly", ReadOnlyStr);
            builder.AddAttribute(8, "disabled", Disabled);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n    <i class=\"datetime-picker-bar fa-regular fa-calendar-days\"></i>");
            builder.CloseElement();
        }

        #endregion
    }
}
