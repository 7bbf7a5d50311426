/*
 * Renders a page whose whole content is a fixed placeholder heading. Initialisation adds no work
 * of its own and returns the base page's task.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Order;

public class GroupOrderPage : BasePage
{
    
    protected override Task OnInitializedAsync()
    {
        
        return base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div>\r\n    团购在线点\r\n</div>");
    }
}
