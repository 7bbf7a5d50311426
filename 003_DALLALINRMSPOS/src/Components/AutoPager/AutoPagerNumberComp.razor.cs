/*
 * Renders the page-number display as a div around ChildContent. Its id is "pager_number_" plus the
 * cascaded Id, which AutoPagerComp passes as a separate argument to init. ClassName and Style go
 * straight onto the div.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.AutoPager;

public class AutoPagerNumberComp : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string ClassName { get; set; }

    [Parameter]
    public string Style { get; set; }

    [CascadingParameter(Name = nameof(Id))]
    public string Id { get; set; }

    [CascadingParameter(Name = nameof(ItemClassName))]
    public string ItemClassName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ClassName);
        // With Id "a1" this becomes "pager_number_a1", the fifth argument of the init call.
        builder.AddAttribute(2, "id", "pager_number_" + Id);
        builder.AddAttribute(3, "style", Style);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
