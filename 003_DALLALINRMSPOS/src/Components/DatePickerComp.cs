/*
 * Renders a date input whose picker widget is attached by the script function renderDateTime after
 * the first render, and reports edits through ValueChanged. The value is written with ToDateString
 * and parsed back with ToStr().ToDateTime() when the input's change event fires.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components;
public class DatePickerComp : BaseComponent
{
    [Parameter]
    public DateTime Value { get; set; }

    /// <summary>
    /// Unique per instance, so the id attribute and the renderDateTime call refer to this input.
    /// </summary>
    string Id = $"datepicker-{Guid.NewGuid():N}";

    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// A null attribute value makes Blazor omit the attribute, so readonly appears only when
    /// ReadOnly is true; Disabled works the same way.
    /// </summary>
    private string ReadOnlyStr => ReadOnly ? "readonly" : null;

    [Parameter]
    public EventCallback<DateTime> ValueChanged { get; set; }

    [Parameter]
    public bool IsDisabled { get; set; }

    private string Disabled => IsDisabled ? "disabled" : null;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Waits briefly, then calls the script once with this instance's id and the "date"
            // mode.
            await Task.Delay(100);
            await JSRuntime.InvokeVoidAsync("renderDateTime", Id, "date");
        }
    }

    private Task OnChangeValue(ChangeEventArgs ev)
    {
        // Value is updated here before the callback, so the next render shows the parsed date even
        // when no parent binds ValueChanged.
        Value = ev.Value.ToStr().ToDateTime();
        return ValueChanged.InvokeAsync(Value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "select datetime-picker");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "dropdown-toggle form-control datetime-picker-input");
        builder.AddAttribute(4, "value", Value.ToDateString());
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeValue));
        builder.AddAttribute(6, "id", Id);
        builder.AddAttribute(7, "readonly", ReadOnlyStr);
        builder.AddAttribute(8, "disabled", Disabled);
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n    <i class=\"datetime-picker-bar fa-regular fa-calendar-days\"></i>");
        builder.CloseElement();
    }
}
