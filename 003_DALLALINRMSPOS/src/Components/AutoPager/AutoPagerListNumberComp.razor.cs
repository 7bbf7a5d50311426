/*
 * Renders an empty div whose id is "pager_list_number_" plus the cascaded pager Id. That is the
 * page-list id AutoPagerComp passes to its script init. The div has no content of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.AutoPager;

public class AutoPagerListNumberComp : ComponentBase
{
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
        builder.AddAttribute(2, "id", "pager_list_number_" + Id);
        builder.AddAttribute(3, "style", Style);
        builder.CloseElement();
    }
}
