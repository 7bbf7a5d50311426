/*
 * Renders a secondary app shell: a BootstrapBlazorRoot wraps a Router that finds routable pages in
 * this assembly. Matched routes render through RouteView with SecondaryLayout as the default,
 * inside a CascadingValue<bool> that carries IsSecondary down to routed pages. Unmatched routes
 * show an alert paragraph in the same layout. Four DialogComp instances follow the root as
 * siblings, outside the router.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Shared;
using System.Reflection;

namespace DALLALIN.RMS.POS.Pages
{
    public class Secondary : ComponentBase
    {
        /// <summary>
        /// Cascaded unnamed below, so a descendant receives it through any [CascadingParameter] of
        /// type bool.
        /// </summary>
        [Parameter]
        public bool IsSecondary { set; get; }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match frames between renders;
        /// they must stay constant and rise in source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BootstrapBlazorRoot>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rootBuilder =>
            {
                rootBuilder.OpenComponent<Router>(2);
                rootBuilder.AddComponentParameter(3, "AppAssembly", typeof(Secondary).Assembly);
                // The Router invokes this template with the matched RouteData, which is passed on
                // to both RouteView and FocusOnNavigate.
                rootBuilder.AddAttribute(4, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
                {
                    // With no Name set, this value is matched by type alone, so a bool cascading
                    // parameter on any page will pick it up.
                    foundBuilder.OpenComponent<CascadingValue<bool>>(5);
                    foundBuilder.AddComponentParameter(6, "Value", IsSecondary);
                    foundBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(valueBuilder =>
                    {
                        valueBuilder.OpenComponent<RouteView>(8);
                        valueBuilder.AddComponentParameter(9, "RouteData", routeData);
                        valueBuilder.AddComponentParameter(10, "DefaultLayout", typeof(SecondaryLayout));
                        valueBuilder.CloseComponent();
                        valueBuilder.AddMarkupContent(11, "\n                ");
                        // After each navigation, focus moves to the first element matching the
                        // "h1" selector.
                        valueBuilder.OpenComponent<FocusOnNavigate>(12);
                        valueBuilder.AddComponentParameter(13, "RouteData", routeData);
                        valueBuilder.AddComponentParameter(14, "Selector", "h1");
                        valueBuilder.CloseComponent();
                    }));
                    foundBuilder.CloseComponent();
                }));
                rootBuilder.AddAttribute(15, "NotFound", (RenderFragment)(notFoundBuilder =>
                {
                    notFoundBuilder.OpenComponent<LayoutView>(16);
                    notFoundBuilder.AddComponentParameter(17, "Layout", typeof(SecondaryLayout));
                    notFoundBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(layoutBuilder =>
                    {
                        layoutBuilder.AddMarkupContent(19, "<p role=\"alert\">Sorry, there's nothing at this address.</p>");
                    }));
                    notFoundBuilder.CloseComponent();
                }));
                rootBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\n");
            // These dialogs render after the root closes, so they sit outside the CascadingValue
            // and do not receive IsSecondary.
            builder.OpenComponent<DialogComp>(21);
            builder.CloseComponent();
            builder.AddMarkupContent(22, "\n");
            builder.OpenComponent<DialogComp>(23);
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\n");
            builder.OpenComponent<DialogComp>(25);
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\n");
            builder.OpenComponent<DialogComp>(27);
            builder.CloseComponent();
        }
    }
}
