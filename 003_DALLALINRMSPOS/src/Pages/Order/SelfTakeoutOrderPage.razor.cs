/*
 * Renders a page component whose whole markup is one fixed div holding static text. Its
 * initialization only awaits the base page's OnInitializedAsync and loads no data of its own.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Pages.Order
{
    /// <summary>
    /// 自营外卖
    /// </summary>
    public class SelfTakeoutOrderPage : POS.Components.Cores.BasePage
    {
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div b-wesngt6gyx>\r\n    自营外卖\r\n</div>");
        }
    }
}
