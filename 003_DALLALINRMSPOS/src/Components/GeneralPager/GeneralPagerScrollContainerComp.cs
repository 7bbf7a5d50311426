using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.GeneralPager;

/// <summary>
/// Scrolling container that the pager pages; the script finds it by the id "pager_" + Id (the first
/// id GeneralPagerComp passes to init).
/// </summary>
public class GeneralPagerScrollContainerComp : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string ClassName { get; set; } = "";

    [Parameter]
    public string Style { get; set; } = "";

    [CascadingParameter(Name = "Id")]
    public string? Id { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", this.ClassName);
        __builder.AddAttribute(2, "id", "pager_" + Id);
        __builder.AddAttribute(3, "style", this.Style);
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }
}
