/*
 * Renders the pager's previous control: a div around ChildContent with id "pager_prev_" plus the
 * cascaded Id, matching the id AutoPagerComp passes to init. Outside an AutoPagerComp the Id is
 * null, so the id is just "pager_prev_".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.AutoPager;

public class AutoPagerPrevComp : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string ClassName { get; set; }

    [Parameter]
    public string Style { get; set; }

    [CascadingParameter(Name = nameof(Id))]
    public string Id { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ClassName);
        builder.AddAttribute(2, "id", "pager_prev_" + Id);
        builder.AddAttribute(3, "style", Style);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
