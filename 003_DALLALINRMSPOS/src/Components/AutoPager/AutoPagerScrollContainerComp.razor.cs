/*
 * Renders the scrolling container div around the items. Its id, "pager_" plus the cascaded Id, is
 * the key AutoPagerComp passes both to the script's init and to its dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.AutoPager;

/// <summary>
/// 滚动容器
/// </summary>
public class AutoPagerScrollContainerComp : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string ClassName { get; set; }

    [CascadingParameter(Name = nameof(Id))]
    public string Id { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ClassName);
        builder.AddAttribute(2, "id", "pager_" + Id);
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
