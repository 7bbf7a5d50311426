/*
 * Empty placeholder div for the pager's number list; GeneralPagerComp's init passes its id,
 * "pager_list_number_" + cascaded Id, to the script.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Components.GeneralPager;

public class GeneralPagerListNumberComp : ComponentBase
{
    [Parameter]
    public string ClassName { get; set; } = "";

    [Parameter]
    public string Style { get; set; } = "";

    [CascadingParameter(Name = "Id")]
    public string? Id { get; set; }

    /// <summary>
    /// Has no child content; only its class, style and id are rendered.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", this.ClassName);
        __builder.AddAttribute(2, "id", "pager_list_number_" + Id);
        __builder.AddAttribute(3, "style", this.Style);
        __builder.CloseElement();
    }
}
