/*
 * Renders a two-column second-screen page when both the displayed data and the amount logic are
 * present. The left column shows the image of one dish, falling back to a bundled default picture.
 * That dish is the selected dish's first origin item, otherwise the first Dish-type order line.
 * Its image URL is looked up in the shared dish cache. The right column hosts RightOrderInfoComp.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Caching.Memory;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class OrderingContentAndDishImagePage : BaseSecondScreenPage
    {
        private string SelectedDishImageUrl
        {
            get
            {
                // The selected dish wins, and the order's first Dish-type line is used only when
                // nothing is selected. For example, with no selection and lines [Package, Dish
                // 12], the id is 12.
                long? dishId = CurrentShowData?.SelectedDish?.FirstOriginItem?.ItemId ??
                               CurrentShowData?.AmountLogic?.OrderItems?.FirstOrDefault(t =>
                                   t.ItemType == OrderDishItemType.Dish)?.ItemId;
                // A null id compares false here, so it falls through to the empty result just like
                // 0 or negative ids.
                if (dishId > 0)
                {
                    var curDish = DataCache.Instance.Dishes?.FirstOrDefault(t => t.DishId == dishId);
                    // This is null when the cache is null or has no matching dish, unlike the
                    // empty string returned below.
                    return curDish?.ImageUrl;
                }

                return string.Empty;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // Queues a re-render after the base handling completes, so the image URL getter is
            // evaluated again against current data.
            StateHasChanged();
        }
        
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // When either value is missing the page renders nothing at all.
            if (CurrentShowData != null && AmountLogic != null)
            {
                // Read once so the emptiness check and the image attribute see the same value.
                var imgUrl = SelectedDishImageUrl;
                
                // The numeric first arguments are Blazor diff sequence numbers. Each must stay
                // fixed and unique for its position, so new markup needs new numbers, not
                // renumbering.
                __builder.OpenElement(0, "div"); // 外层div，供css使用
                __builder.AddAttribute(1, "class", "b-second-screen-page dish-image-page");
                __builder.AddAttribute(2, "data-flag", "OrderingContentAndDishImagePage");
                __builder.AddAttribute(3, "b-tkphb2itqw");
                
                
                #region 主体
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "b-second-screen-page__body");
                __builder.AddAttribute(6, "b-tkphb2itqw");
                
                #region 左侧
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "b-second-screen-page__body-left");
                __builder.AddAttribute(9, "b-tkphb2itqw");
                if (!imgUrl.IsNullOrWhiteSpace())
                {
                    __builder.OpenComponent<LocalImgComp>(10);
                    __builder.AddAttribute(11, "ImgStyle", "width: 100%; height: 100%;");
                    __builder.AddAttribute(12, nameof(LocalImgComp.ImageSource), ImageSource.Online);
                    __builder.AddAttribute(13, nameof(LocalImgComp.ImgSrc), imgUrl);
                    __builder.CloseComponent();
                }
                else
                {
                    // Fallback when the lookup yields no usable URL.
                    __builder.AddMarkupContent(14, "<img src=\"images/second_screen/default_carousel_image.png\" style=\"width: 100%; height: 100%;\" b-tkphb2itqw>");
                }

                __builder.CloseElement(); // left close
                #endregion
                
                __builder.AddMarkupContent(15, "\n            ");
                
                #region 右侧(订单部分)
                __builder.OpenElement(16, "div");
                __builder.AddAttribute(17, "class", "b-second-screen-page__body-right");
                __builder.AddAttribute(18, "b-tkphb2itqw");
                // The order panel receives no parameters from this page.
                __builder.OpenComponent<RightOrderInfoComp>(19);
                __builder.CloseComponent();
                __builder.CloseElement(); // right close
                #endregion
                __builder.CloseElement(); // b-second-screen-page__body close
                #endregion
                
                // Closes the outer div opened first, keeping every Open/Close pair balanced.
                __builder.CloseElement();
            }
        }
   
    }
}
