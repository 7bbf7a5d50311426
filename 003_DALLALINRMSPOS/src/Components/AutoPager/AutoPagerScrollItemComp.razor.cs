/*
 * Renders one carousel item as a div around ChildContent. The item class cascaded from
 * AutoPagerComp is put first in its class list; that same class name is the one passed to the
 * script's init.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Components.AutoPager;

/// <summary>
/// 輪播項目
/// </summary>
public class AutoPagerScrollItemComp : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string ClassName { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [CascadingParameter(Name = nameof(Id))]
    public string Id { get; set; }

    [CascadingParameter(Name = nameof(ItemClassName))]
    public string ItemClassName { get; set; }

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // With item class "slide" and ClassName "active" this gives "slide active"; a null
        // ClassName leaves "slide " with a trailing space.
        builder.AddAttribute(1, "class", ItemClassName + " " + ClassName);
        builder.AddAttribute(2, "style", Style);
        // Wraps OnClick as a mouse-event callback; when no handler is supplied, the default
        // EventCallback makes a click do nothing.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
