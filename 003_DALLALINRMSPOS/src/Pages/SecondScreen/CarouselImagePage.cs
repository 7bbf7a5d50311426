/*
 * Reads the carousel settings while the page initializes. IsOrderingCarouselImage decides whether
 * the image list, interval and swiper options come from the ordering image config or from the
 * no-order config. The razor partial passes these fields to CarouselImageComp and captures a
 * reference to it, and DisposeAsync later disposes that component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    /// <summary>
    /// 第二屏图片轮播页面
    /// </summary>
    public partial class CarouselImagePage : BaseSecondScreenPage, System.IAsyncDisposable
    {
        /// <summary>
        /// 判断客显配置文件中应该显示哪个
        /// </summary>
        [Parameter]
        public bool IsOrderingCarouselImage { get; set; }
        /// <summary>
        /// 轮播图片url集合 结合在一起时必须用,拼接
        /// </summary>
        private List<string> carouselImages = new List<string>();
        /// <summary>
        /// 轮播时间间隔 单位:毫秒
        /// </summary>
        private int interval = 5 * 1000;
        private CarouselImageComp refCarouselImage;
        private string swiperOptionsJson;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Any exception is swallowed, and the fields keep whatever values were assigned before
            // the failure, such as the default 5000 ms interval and an empty list.
            try
            {
                if (IsOrderingCarouselImage)
                {
                    // Falls back to 5 seconds when any link in the chain is null. A setting of 3
                    // gives 3000 ms.
                    interval = (CurrentSecondScreenConfig?.OrderingConfigObj?.ImageConfig?.IntervalSeconds ?? 5) * 1000;

                    // A value like "a.png,,b.png" yields two URLs because empty entries are
                    // dropped. A missing URL string gives null, which the next step replaces with
                    // an empty list so the child never receives null.
                    this.carouselImages = CurrentSecondScreenConfig?.OrderingConfigObj?.ImageConfig?.CarouselImageUrl?.Split(",", System.StringSplitOptions.RemoveEmptyEntries)?.ToList();
                    if (carouselImages == null)
                    {
                        carouselImages = new List<string>();
                    }

                    swiperOptionsJson = CurrentSecondScreenConfig?.OrderingConfigObj?.ImageConfig?.SwiperOptionsJson;
                }
                else
                {
                    interval = (CurrentSecondScreenConfig?.WhitoutOrderConfigObj?.IntervalSeconds ?? 5) * 1000;

                    this.carouselImages = CurrentSecondScreenConfig?.WhitoutOrderConfigObj?.CarouselImageUrl?.Split(",", System.StringSplitOptions.RemoveEmptyEntries)?.ToList();
                    if (carouselImages == null)
                    {
                        carouselImages = new List<string>();
                    }

                    swiperOptionsJson = CurrentSecondScreenConfig?.WhitoutOrderConfigObj?.SwiperOptionsJson;
                }
            }
            catch
            {
            }
        }

        public async ValueTask DisposeAsync()
        {
            // The reference is set only after the child has rendered, so disposing before the
            // first render does nothing.
            if (refCarouselImage != null)
            {
                await refCarouselImage.DisposeAsync();
            }
        }
    }
}
