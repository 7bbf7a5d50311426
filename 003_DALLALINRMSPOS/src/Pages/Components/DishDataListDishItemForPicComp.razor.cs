/*
 * Renders one dish card in the POS dish list by building the Blazor render tree by hand: a top row
 * of counters and tags, an image area with the price, and a bottom line with the name. Card
 * display switches are read once from this device's local config at init. The dish image bytes are
 * looked up only when the dish id parameter changes. They are then pushed to the browser through a
 * JavaScript "setImage" call after the next render, once the target img element exists. Sale-out
 * state and the ordered count come from delegates the parent supplies, and clicks are passed
 * through to OnClick.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
namespace DALLALIN.RMS.POS.Pages.Components
{
    [ModuleAutoLoader(null, AutoInvokeInit = false, AutoInvokeDispose = true)]
    public class DishDataListDishItemForPicComp : BaseModuleComp, IAsyncDisposable
    {
        /// <summary>
        /// Attribute name put on every element, in the style of Blazor CSS isolation, so the
        /// component's scoped styles match. Markup strings embed it by hand because they bypass
        /// AddAttribute.
        /// </summary>
        private const string ScopeId = "b-wcm3nrfn2s";

        [Parameter]
        public DishPriceModel Dish { get; set; }

        [Parameter]
        public Func<GetDishOrderNumbersArg, decimal> HasOrderNum { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// 是否展示规格标识
        /// </summary>
        [Parameter]
        public bool ShowSpec { get; set; } = false;

        [Parameter]
        public bool IsMutilSelectMode { get; set; } = false;

        [Parameter]
        public bool IsSelected { get; set; } = false;

        /// <summary>
        /// Optional. When it is null, GetDishSaleoutResult falls back to SaleoutCheckResult.Empty.
        /// </summary>
        [Parameter]
        public Func<DishPriceModel, SaleoutCheckResult> CheckDishSaleout { get; set; }

        /// <summary>
        /// Kept non-null: when the device config has no card settings, OnInitializedAsync keeps a
        /// default instance, so the flag reads in BuildRenderTree cannot hit null.
        /// </summary>
        private CustomizaDishCardInformationVModel cardConfig = new CustomizaDishCardInformationVModel();

        private UIHelper.DishImageBytesItem dishImage;

        /// <summary>
        /// Starts at 0, so a missing dish (mapped to id 0) matches it and triggers no image lookup.
        /// </summary>
        private long currentImageDishId;

        private bool hasDishImage;

        /// <summary>
        /// Set when new image bytes are loaded and cleared once they have been sent to the browser.
        /// The bytes therefore go out once per dish change, not on every render.
        /// </summary>
        private bool pendingImageRender;

        protected override async Task OnInitializedAsync()
        {
            cardConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).CustomizaDishCardInformation ?? new CustomizaDishCardInformationVModel();
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            long dishId = Dish?.Dish?.DishId ?? 0;
            // A parent re-render with the same dish skips the lookup and leaves any pending image
            // send in place.
            if (dishId == currentImageDishId)
            {
                return;
            }

            currentImageDishId = dishId;
            dishImage = UIHelper.GetDishImageBytes(dishId);
            hasDishImage = dishImage != null && !dishImage.Bytes.IsNullOrEmpty();
            pendingImageRender = hasDishImage;
            if (hasDishImage)
            {
                // Asks for a render so that OnAfterRenderAsync runs with the img element carrying
                // Id already in the DOM.
                await InvokeAsync(StateHasChanged);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // If Module is not yet available, the flag stays set and the send is retried after a
            // later render.
            if (!pendingImageRender || Module == null || !hasDishImage)
            {
                return;
            }

            // Sends the element Id, the dish id as text, the raw bytes and the MIME type, which
            // the script uses to fill the img that has no src.
            await InvokeVoidAsync("setImage", Id, currentImageDishId.ToStr(), dishImage.Bytes, dishImage.MimeType);
            pendingImageRender = false;
        }

        public SaleoutCheckResult GetDishSaleoutResult(DishPriceModel dish)
        {
            return (CheckDishSaleout?.Invoke(dish)) ?? SaleoutCheckResult.Empty;
        }

        /// <summary>
        /// Builds raw HTML with the scope attribute inline. The text and modifier are concatenated
        /// as they are, and every caller passes fixed literals.
        /// </summary>
        private static string TagMarkup(string modifier, string text)
        {
            return "<div class=\"b-product-tag b-product-tag-color b-product-tag-color--" + modifier + "\" " + ScopeId + ">" + text + "</div>";
        }

        /// <summary>
        /// Uses four consecutive sequence numbers, sequence through sequence+3. Callers therefore
        /// space blocks four apart (8, 12, 16, 20/24, 62, 70) so frames never share a number.
        /// </summary>
        private static void AddTextBlock(RenderTreeBuilder builder, int sequence, string cssClass, object content)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, ScopeId);
            builder.AddContent(sequence + 3, content);
            builder.CloseElement();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no dish, the component renders nothing at all, not even the outer div.
            if (Dish == null)
            {
                return;
            }

            var dish = Dish;
            var saleoutResult = GetDishSaleoutResult(dish);
            bool isSaleout = saleoutResult.IsSaleout;
            var defaultSaleInfo = dish.DefaultSpecSaleInfo;

            string displayName = dish.Dish.DishName;
            if (dish.Dish.IsTemporary == 1)
            {
                displayName = "(临)" + displayName;
            }

            if (ShowSpec)
            {
                // Picks the default spec, but a lone spec wins even when it is not flagged
                // default. For example, [A] shows A, [A, B(default)] shows B, and [A, B] with no
                // default shows no suffix.
                var shownSpec = dish.Specs.FirstOrDefault(t => t.IsDefault);
                if (dish.Specs.Count == 1)
                {
                    shownSpec = dish.Specs.FirstOrDefault();
                }

                if (shownSpec != null)
                {
                    displayName = displayName + "[" + shownSpec.SpecName + "]";
                }
            }

            builder.OpenElement(0, "div");
            // Example: multi-select on and selected gives "product mutilSelectMode selected". With
            // multi-select off, only "product" plus blank spaces remains.
            builder.AddAttribute(1, "class", "product " + (IsMutilSelectMode ? "mutilSelectMode" : "") + " " + (IsMutilSelectMode && IsSelected ? "selected" : ""));
            builder.AddAttribute(2, "style", Style);
            // Wraps OnClick, so the mouse event arguments are dropped and the parent receives a
            // plain click.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddAttribute(4, ScopeId);

            // 顶部标签区
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "product__top");
            builder.AddAttribute(7, ScopeId);

            // The serial and the mnemonic code share one CSS class and can both appear.
            if (cardConfig.IsDisplayDishSerial)
            {
                AddTextBlock(builder, 8, "product__serial text-ellipsis", dish.Dish.DishSerial);
            }

            if (cardConfig.IsDisplayMnemonicCode)
            {
                AddTextBlock(builder, 12, "product__serial text-ellipsis", dish.Dish.MnemonicCode);
            }

            if (HasOrderNum != null)
            {
                decimal orderedNum = HasOrderNum(new GetDishOrderNumbersArg { ItemId = dish.Dish.DishId, Type = 1 });
                if (orderedNum > 0m)
                {
                    AddTextBlock(builder, 16, "product__num", orderedNum.ToString("g0"));
                }
            }

            // A missing Saleout record and a LeftNum of -1 both suppress the remaining-count tag,
            // as does a sold-out dish.
            if (!isSaleout && saleoutResult.Saleout != null && saleoutResult.LeftNum != -1m)
            {
                decimal leftNum = saleoutResult.LeftNum;
                if (leftNum > 0m)
                {
                    // Example: 1500 left gives "剩999+份", and 12 left gives "剩12份".
                    string remainText = "剩" + (leftNum > 999m ? "999+" : leftNum.ToString("g0")) + "份";
                    // The same tag is emitted under sequence 20 or 24. When the count crosses 20,
                    // the diff treats it as a different frame and replaces it rather than updating
                    // it. Each variant uses four numbers, 20–23 or 24–27.
                    int sequence = leftNum <= 20m ? 20 : 24;
                    AddTextBlock(builder, sequence, "b-product-tag b-product-tag-color b-product-tag-color--remain", remainText);
                }
            }

            if (isSaleout)
            {
                builder.AddMarkupContent(28, TagMarkup("saleout", "售罄"));
            }

            // Package, Banquet and TemporaryPackage are exclusive branches, all gated by
            // IsDisplayPackage, so at most one of these tags shows.
            if (dish.Dish.DishProperty == DishPropertyType.Package)
            {
                if (cardConfig.IsDisplayPackage)
                {
                    builder.AddMarkupContent(29, TagMarkup("package", "套餐"));
                }
            }
            else if (dish.Dish.DishProperty == DishPropertyType.Banquet)
            {
                if (cardConfig.IsDisplayPackage)
                {
                    builder.AddMarkupContent(30, TagMarkup("yanxi", "宴"));
                }
            }
            else if (dish.Dish.DishProperty == DishPropertyType.TemporaryPackage && cardConfig.IsDisplayPackage)
            {
                builder.AddMarkupContent(31, TagMarkup("package", "临套"));
            }

            if (dish.Dish.IsMultiMainDish)
            {
                builder.AddMarkupContent(32, TagMarkup("multi", "多吃"));
            }

            if (dish.Dish.IsFeedingDish == 1 && cardConfig.IsDisplayFeed)
            {
                builder.AddMarkupContent(33, TagMarkup("charge", "加料"));
            }

            if (dish.Dish.IsPackingBoxDish == 1 && cardConfig.IsDisplayBox)
            {
                builder.AddMarkupContent(34, TagMarkup("box", "餐盒"));
            }

            if (dish.Dish.IsCurrentPrice == 1 && cardConfig.IsDisplayTimePrice)
            {
                builder.AddMarkupContent(35, TagMarkup("rulingprice", "时价"));
            }

            if (dish.Dish.IsTemporary == 1 && cardConfig.IsDisplayTemporary)
            {
                builder.AddMarkupContent(36, TagMarkup("temp", "临时"));
            }

            if (dish.Specs.Count > 1 && cardConfig.IsDisplaySpecs)
            {
                builder.AddMarkupContent(37, TagMarkup("multi", "多规格"));
            }

            if (dish.Dish.IsConfirmWeight == 1 && cardConfig.IsDisplayWeight)
            {
                builder.AddMarkupContent(38, TagMarkup("weigh", "称重"));
            }

            if (cardConfig.IsDisplayPreferentialActivity)
            {
                // Example: three activities give "共3优惠活动". Exactly one activity gives a tag named
                // after its promo code. A code not listed in the switch adds no tag.
                if (dish.PromoActivites?.Count > 1)
                {
                    builder.OpenElement(39, "div");
                    builder.AddAttribute(40, "class", "b-product-tag b-product-tag-color b-product-tag-color--discount");
                    builder.AddAttribute(41, ScopeId);
                    builder.AddMarkupContent(42, "共");
                    builder.AddContent(43, dish.PromoActivites?.Count);
                    builder.AddMarkupContent(44, "优惠活动");
                    builder.CloseElement();
                }
                else if (dish.PromoActivites?.Count == 1)
                {
                    switch (dish.PromoActivites.First().PromoCode)
                    {
                        case PromotionCode.CategoryDiscount:
                            builder.AddMarkupContent(45, TagMarkup("discount", "类别折"));
                            break;
                        case PromotionCode.DishDiscount:
                            builder.AddMarkupContent(46, TagMarkup("discount", "菜品折"));
                            break;
                        case PromotionCode.WholeOrderDiscount:
                            builder.AddMarkupContent(47, TagMarkup("discount", "整单折扣"));
                            break;
                        case PromotionCode.SpecialPrice:
                            builder.AddMarkupContent(48, TagMarkup("discount", "特价优惠"));
                            break;
                        case PromotionCode.MemberDay:
                            builder.AddMarkupContent(49, TagMarkup("discount", "会员日"));
                            break;
                        case PromotionCode.MemberPrice:
                            builder.AddMarkupContent(50, TagMarkup("discount", "会员价"));
                            break;
                    }
                }
            }

            if (cardConfig.IsDisplayBusnessTime)
            {
                if (Dish.InitSaleStatus == DishPriceModelInitSaleStatus.TimeLimited)
                {
                    builder.AddMarkupContent(51, TagMarkup("time", "时段"));
                }
                else if (Dish.InitSaleStatus == DishPriceModelInitSaleStatus.OutOfSaleTime)
                {
                    builder.AddMarkupContent(52, TagMarkup("time", "非售卖时段"));
                }
            }

            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n        ");

            // 图片与价格
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "product__image");
            builder.AddAttribute(56, ScopeId);
            if (!hasDishImage)
            {
                builder.AddMarkupContent(57, "<img class=\"product__image-default\" src=\"images/product/product_empty.png\" " + ScopeId + ">");
            }
            else
            {
                // The img is emitted without a src. The image is filled in by the setImage call
                // after render, which finds the element through Id.
                builder.OpenElement(58, "img");
                builder.AddAttribute(59, "id", Id);
                builder.AddAttribute(60, "class", "product__image-dish");
                builder.AddAttribute(61, ScopeId);
                builder.CloseElement();
            }

            if (cardConfig.IsDisplaySalePrice)
            {
                string priceText = "未设置价格";
                // priceSpec only decides whether any price is shown. With no specs the text stays
                // "未设置价格". Otherwise the text is "￥" plus DefaultSpecSaleInfo.SalePrice, whichever
                // spec was found.
                var priceSpec = dish.Specs.Find(p => p.IsDefault);
                if (priceSpec == null && dish.Specs != null && dish.Specs.Count > 0)
                {
                    priceSpec = dish.Specs[0];
                }

                if (priceSpec != null)
                {
                    priceText = "￥" + defaultSaleInfo.SalePrice.ToString("g0");
                }

                AddTextBlock(builder, 62, "product__price", priceText);
            }

            builder.CloseElement();
            builder.AddMarkupContent(66, "\r\n        ");

            // 底部名称
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "product__bottom");
            builder.AddAttribute(69, ScopeId);
            // The name carries the "(临)" prefix and the spec suffix worked out at the top of this
            // method.
            AddTextBlock(builder, 70, "product__name text-ellipsis", displayName);
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
