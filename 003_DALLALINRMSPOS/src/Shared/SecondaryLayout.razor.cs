/*
 * A Blazor layout that wraps the current page's Body in a section element with CSS class
 * "secondary-main-page-container", built by hand in BuildRenderTree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Shared
{
    public class SecondaryLayout : LayoutComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers 0 to 2 are fixed literals, so the renderer can diff this tree
            // the same way on every render.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "secondary-main-page-container");
            builder.AddContent(2, Body);
            builder.CloseElement();
        }
    }
}
