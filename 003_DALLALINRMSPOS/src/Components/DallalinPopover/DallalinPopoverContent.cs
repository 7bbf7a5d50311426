/*
 * Popover body that renders only while the cascaded ShowContent is true, as a div whose id is
 * "dallalin_popover_" plus the cascaded Id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.DallalinPopover;

public class DallalinPopoverContent : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Parameter] public string ClassName { get; set; } = "";

    [Parameter] public string Style { get; set; } = "";

    [CascadingParameter(Name = "Id")]
    public string? Id { get; set; }

    [CascadingParameter(Name = "ShowContent")]
    public bool ShowContent { get; set; }

    [CascadingParameter(Name = "OnDisplayContent")]
    public Func<Task>? OnDisplayContent { get; set; }

    protected override Task OnParametersSetAsync()
    {
        return base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // When false, nothing is rendered, so components inside ChildContent are disposed on close
        // and created again on the next open.
        if (ShowContent)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", "dallalin_popover_" + this.Id);
            __builder.AddAttribute(2, "class", this.ClassName);
            __builder.AddAttribute(3, "style", this.Style);
            __builder.AddContent(4, this.ChildContent);
            __builder.CloseElement();
        }
    }
}
