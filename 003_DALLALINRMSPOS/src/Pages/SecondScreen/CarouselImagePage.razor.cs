/*
 * Renders a single CarouselImageComp with navigation turned off, feeding it the fields set in
 * OnInitializedAsync.
 */
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.POS.Components;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    /// <summary>
    /// 第二屏图片轮播页面
    /// </summary>
    public partial class CarouselImagePage
    {
        /// <summary>
        /// 渲染
        /// </summary>
        /// <param name="__builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<CarouselImageComp>(0);
            __builder.AddAttribute(1, "Images", carouselImages);
            __builder.AddAttribute(2, "Interval", interval);
            __builder.AddAttribute(3, "SwiperOptionsJson", swiperOptionsJson);
            __builder.AddAttribute(4, "ShowNavigation", false);
            // Stores the child instance so DisposeAsync can dispose it when this page is torn
            // down.
            __builder.AddComponentReferenceCapture(5, __value => refCarouselImage = (CarouselImageComp)__value);
            __builder.CloseComponent();
        }
    }
}
