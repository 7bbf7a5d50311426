/*
 * Second-screen ordering page that splits the screen into an image carousel on the left and the
 * order panel on the right. It inherits its state from BaseSecondScreenPage and renders nothing
 * until both CurrentShowData and AmountLogic are set. It passes no order data to either child
 * itself.
 */
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class OrderingContentAndCarouseImagePage : BaseSecondScreenPage
    {
        /// <summary>
        /// Adds nothing to the base parameter handling and only forwards to it.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // If either base-class value is still null, the render tree is left completely empty,
            // with no placeholder.
            if (CurrentShowData != null && AmountLogic != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "b-second-screen-page ordering-content-page");
                builder.AddAttribute(2, "data-flag", "OrderingContentAndCarouseImagePage");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "b-second-screen-page__body");

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "b-second-screen-page__body-left");
                builder.OpenComponent<CarouselImagePage>(7);
                // The carousel is told it is running in the ordering layout by setting this flag
                // to true.
                builder.AddComponentParameter(8, "IsOrderingCarouselImage", true);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "b-second-screen-page__body-right");
                // The order panel receives no parameters from this page.
                builder.OpenComponent<RightOrderInfoComp>(11);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
