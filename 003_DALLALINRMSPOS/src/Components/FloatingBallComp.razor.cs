/*
 * Renders a floating-ball div holding a scan icon image, identified by the Id from the base module
 * component.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components;

[ModuleAutoLoader(JSObjectReference = true)]
public class FloatingBallComp : BaseModuleComp
{
    #region Method

    /// <summary>
    /// Browser script can call this through JS interop; each call shows an informational message
    /// via AlertDialog.
    /// </summary>
    [JSInvokable]
    public async Task ClickCallback()
    {
        await AlertDialog.ShowInfoMessage("触发单击事件！");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "floating-ball");
        builder.AddAttribute(2, "id", Id);
        builder.AddAttribute(3, "b-9sgwp5y04j");
        builder.AddMarkupContent(4, "<img class=\"floating-ball__icon\" src=\"/images/scan.png\" b-9sgwp5y04j>");
        builder.CloseElement();
    }

    #endregion
}
