/*
 * Renders a fixed placeholder page whose only body is the ticket style management heading text,
 * with no state or events; the print index screens show it for the TicketStyle value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.POS.Components.Cores;
namespace DALLALIN.RMS.POS.Pages.Print;

public class TicketStylePage : BasePage
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<section class=\"page\" data-flag=\"TicketStylePage\"><main>\r\n        票据样式管理\r\n    </main></section>");
    }
}
