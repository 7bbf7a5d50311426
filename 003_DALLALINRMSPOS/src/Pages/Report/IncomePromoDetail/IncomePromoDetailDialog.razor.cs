/*
 * Renders only a heading with the component's own name. It takes no parameters and holds no state,
 * deriving directly from ComponentBase rather than the project's page or dialog bases.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.Report.IncomePromoDetail;

public class IncomePromoDetailDialog : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<h3>IncomePromoDetailDialog</h3>");
    }
}
