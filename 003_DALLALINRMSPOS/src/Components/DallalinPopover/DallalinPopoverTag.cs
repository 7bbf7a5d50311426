/*
 * Clickable div that opens or closes the enclosing popover through the cascaded toggle and then
 * raises its own OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Components.DallalinPopover;

/// <summary>
/// Trigger for the parent popover; its element id "dallalin_trigger_" + Id is what OnClickEvent
/// clicks.
/// </summary>
public class DallalinPopoverTag : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter]
    public string ClassName { get; set; } = "";

    [Parameter]
    public string Style { get; set; } = "";

    /// <summary>
    /// When true, a click neither toggles the popover nor raises OnClick.
    /// </summary>
    [Parameter]
    public bool IsDisabled { get; set; } = false;

    [CascadingParameter(Name = "Id")]
    public string? Id { get; set; }

    [CascadingParameter(Name = "ShowContent")]
    public bool ShowContent { get; set; }


    [CascadingParameter(Name = "OnDisplayContent")]
    public Func<Task>? OnDisplayContent { get; set; }

    /// <summary>
    /// The toggle runs before OnClick, so by the time OnClick runs the popover has already changed
    /// its ShowContent and queued a render.
    /// </summary>
    private async Task DisplayContent()
    {
        if (IsDisabled)
            return;

        // Throws if the tag is used outside a DallalinPopover, because the cascaded toggle is then
        // null.
        await OnDisplayContent!();

        if (OnClick.HasDelegate)
        {
            await OnClick.InvokeAsync();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", "dallalin_trigger_" + this.Id);
        // The callback is bound to this tag, so the tag re-renders after the click; the popover
        // re-renders itself inside the toggle.
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayContent));
        __builder.AddAttribute(3, "class", this.ClassName);
        __builder.AddAttribute(4, "style", this.Style);
        __builder.AddContent(5, this.ChildContent);
        __builder.CloseElement();
    }
}
