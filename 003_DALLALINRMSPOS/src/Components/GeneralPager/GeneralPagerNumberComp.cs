/*
 * Wraps the pager's number display in a div with id "pager_number_" plus the Id cascaded by
 * GeneralPagerComp, which is the id that component passes to its script.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.GeneralPager;

public class GeneralPagerNumberComp : ComponentBase
{

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string ClassName { get; set; } = "";

    [Parameter]
    public string Style { get; set; } = "";

    [CascadingParameter(Name = "Id")]
    public string? Id { get; set; }

    [CascadingParameter(Name = "ItemClassName")]
    public string? ItemClassName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", this.ClassName);
        // Without an enclosing GeneralPagerComp, Id is null and the element id becomes just
        // "pager_number_".
        __builder.AddAttribute(2, "id", "pager_number_" + Id);
        __builder.AddAttribute(3, "style", this.Style);
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }

    
}
