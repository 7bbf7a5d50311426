/*
 * Maps the /test route to a page whose render tree contains only one FloatingBallComp component,
 * given no parameters or child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages
{
    [Route("/test")]
    public class Test : BasePage
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FloatingBallComp>(0);
            builder.CloseComponent();
        }
    }
}
