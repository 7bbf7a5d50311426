/*
 * Renders a fixed placeholder page whose only body is the "more settings" heading text, with no
 * state, parameters or events; both print index screens show it for the MoreSetting nav value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.POS.Components.Cores;
namespace DALLALIN.RMS.POS.Pages.Print;

public class MoreSettingPage : BasePage
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<section class=\"page\" data-flag=\"MoreSettingPage\"><main>\r\n        更多设置\r\n    </main></section>");
    }
}
