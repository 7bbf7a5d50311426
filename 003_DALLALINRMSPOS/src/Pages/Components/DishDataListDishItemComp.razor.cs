/*
 * Renders one dish card for the point-of-sale dish list as a hand-built Blazor render tree, rather
 * than from Razor markup. The card's top area shows the serial, the mnemonic code, the remaining
 * stock and the ordered count. The middle shows the name and status tags, and the bottom shows the
 * price. What appears is driven by the per-device card display settings loaded at initialization,
 * and by two optional callbacks supplied by the parent: one for the sold-out check and one for the
 * ordered quantity. The card is greyed out when the dish is sold out or outside its sale period,
 * and it reports clicks through OnClick.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Caching.Memory;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class DishDataListDishItemComp : BaseComponent
    {
        /// <summary>
        /// Added as a value-less attribute to every element this component emits, including the
        /// raw-markup tags, so all of them carry the same marker.
        /// </summary>
        private const string CssScope = "b-gf3rsyz9og";

        /// <summary>
        /// Starts as a default instance so rendering before initialization finishes still has
        /// settings to read; replaced once in OnInitializedAsync.
        /// </summary>
        CustomizaDishCardInformationVModel cardConfig = new();

        [Parameter]
        public DishPriceModel Dish { get; set; }

        [Parameter]
        public Func<GetDishOrderNumbersArg, decimal> HasOrderNum { get; set; }

        [Parameter]
        public string? Style { get; set; }

        [Parameter]
        public EventCallback OnClick { get; set; }

        [Parameter]
        public bool ShowSpec { get; set; }

        /// <summary>
        /// 是否是批量选择模式
        /// </summary>
        [Parameter]
        public bool IsMutilSelectMode { get; set; } = false;

        /// <summary>
        /// 是否已选中
        /// </summary>
        [Parameter]
        public bool IsSelected { get; set; } = false;

        /// <summary>
        /// 菜品沽清检查
        /// </summary>
        [Parameter]
        public Func<DishPriceModel, SaleoutCheckResult>? CheckDishSaleout { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Loaded only once per component instance, keyed by this device's serial number, so
            // later changes to the settings show only on a new instance; a missing section falls
            // back to all defaults.
            cardConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).CustomizaDishCardInformation ?? new CustomizaDishCardInformationVModel();

            await base.OnInitializedAsync();
        }

        public SaleoutCheckResult GetDishSaleoutResult(DishPriceModel dish)
        {
            // Without a parent-supplied check, every dish gets SaleoutCheckResult.Empty.
            return CheckDishSaleout?.Invoke(dish) ?? SaleoutCheckResult.Empty;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no dish bound, the component renders nothing at all.
            if (Dish == null)
            {
                return;
            }

            var dish = Dish;
            var saleoutResult = GetDishSaleoutResult(dish);
            var isSaleout = saleoutResult.IsSaleout;
            // Prefers the precomputed default-spec sale info and otherwise asks the dish for the
            // sale info of its first spec; the price at the bottom is taken from this value.
            var saleInfo = dish.DefaultSpecSaleInfo ?? dish.GetSaleInfo(dish.Specs.FirstOrDefault());
            var displayName = dish.Dish.DishName;
            // A dish counts as disabled when it is sold out, or when business-time display is on
            // and the dish is outside its sale period; the latter only greys the card when that
            // setting is enabled.
            var isDisabled = isSaleout || (cardConfig.IsDisplayBusnessTime && Dish.InitSaleStatus == DishPriceModelInitSaleStatus.NotInSalePeriod);

            if (ShowSpec)
            {
                // The default spec is the first choice, but a dish with exactly one spec always
                // shows that spec. For example, dish "X" with a single spec "大" displays as
                // "X[大]".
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

            // Sequence numbers are fixed per source position so Blazor's diff can match frames
            // between renders. OpenScopedDiv uses three numbers each time, which is why the
            // literals here step by three.
            builder.OpenElement(0, "div");
            // Modifier classes are concatenated with spaces even when empty. "selected" is only
            // applied in multi-select mode, so IsSelected has no effect otherwise.
            builder.AddAttribute(1, "class", "product " + (isDisabled ? "disabled" : "") + " " + (IsMutilSelectMode ? "mutilSelectMode" : "") + " " + (IsMutilSelectMode && IsSelected ? "selected" : ""));
            builder.AddAttribute(2, "data-flag", "DishDataListDishItemComp");
            builder.AddAttribute(3, "style", Style);
            // Wraps the parameterless OnClick so it can be bound to the DOM click event; the mouse
            // event arguments are discarded.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddAttribute(5, CssScope);

            // 顶部：编号、助记码、剩余数量、已点数量
            OpenScopedDiv(builder, 6, "product__top");
            if (cardConfig.IsDisplayDishSerial)
            {
                OpenScopedDiv(builder, 9, "product__serial text-ellipsis");
                builder.AddContent(12, dish.Dish.DishSerial);
                builder.CloseElement();
            }
            if (cardConfig.IsDisplayMnemonicCode)
            {
                OpenScopedDiv(builder, 13, "product__serial text-ellipsis");
                builder.AddContent(16, dish.Dish.MnemonicCode);
                builder.CloseElement();
            }

            OpenScopedDiv(builder, 17, "product__tags");
            // Stock is shown only for dishes that are not sold out and have sale-out data, with -1
            // excluded. A LeftNum of 1500 renders as "剩999+份"; zero or negative renders nothing.
            if (!isSaleout && saleoutResult.Saleout != null && saleoutResult.LeftNum != -1m)
            {
                var leftNum = saleoutResult.LeftNum;
                if (leftNum > 0m)
                {
                    var remainText = "剩" + (leftNum > 999m ? "999+" : leftNum.ToString("g0")) + "份";
                    OpenScopedDiv(builder, 20, "b-product-tag b-product-tag-color b-product-tag-color--remain");
                    builder.AddContent(23, remainText);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // The ordered count appears only when the parent supplies the lookup and the count is
            // positive.
            if (HasOrderNum != null)
            {
                var orderNum = HasOrderNum(new GetDishOrderNumbersArg { ItemId = dish.Dish.DishId, Type = 1 });
                if (orderNum > 0m)
                {
                    OpenScopedDiv(builder, 28, "product__num");
                    builder.AddContent(31, orderNum.ToString("g0"));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // 中部：名称与标签
            OpenScopedDiv(builder, 33, "product__middle");
            OpenScopedDiv(builder, 36, "product__name text-ellipsis");
            builder.AddContent(39, displayName);
            builder.CloseElement();

            OpenScopedDiv(builder, 41, "product__tags");
            if (isSaleout)
            {
                AddTag(builder, 44, "saleout", "售罄");
            }

            // Package, banquet and temporary-package dishes share the IsDisplayPackage switch;
            // other properties add no tag here.
            switch (dish.Dish.DishProperty)
            {
                case DishPropertyType.Package:
                    if (cardConfig.IsDisplayPackage)
                    {
                        AddTag(builder, 45, "package", "套餐");
                    }
                    break;
                case DishPropertyType.Banquet:
                    if (cardConfig.IsDisplayPackage)
                    {
                        AddTag(builder, 46, "yanxi", "宴席");
                    }
                    break;
                case DishPropertyType.TemporaryPackage:
                    if (cardConfig.IsDisplayPackage)
                    {
                        AddTag(builder, 47, "package", "临套");
                    }
                    break;
            }

            if (dish.Dish.IsMultiMainDish)
            {
                AddTag(builder, 48, "multipackage", "多吃");
            }
            if (dish.Dish.IsFeedingDish == 1 && cardConfig.IsDisplayFeed)
            {
                AddTag(builder, 49, "charge", "加料");
            }
            if (dish.Dish.IsPackingBoxDish == 1 && cardConfig.IsDisplayBox)
            {
                AddTag(builder, 50, "box", "餐盒");
            }
            if (dish.Dish.IsCurrentPrice == 1 && cardConfig.IsDisplayTimePrice)
            {
                AddTag(builder, 51, "rulingprice", "时价");
            }
            if (dish.Dish.IsTemporary == 1 && cardConfig.IsDisplayTemporary)
            {
                AddTag(builder, 52, "temp", "临时");
            }
            if (dish.Specs.Count > 1 && cardConfig.IsDisplaySpecs)
            {
                AddTag(builder, 53, "multi", "多规格");
            }
            if (dish.Dish.IsConfirmWeight == 1 && cardConfig.IsDisplayWeight)
            {
                AddTag(builder, 54, "weigh", "称重");
            }

            if (cardConfig.IsDisplayPreferentialActivity)
            {
                // Nullable count: when PromoActivites is null, both comparisons below are false
                // and no promotion tag is shown.
                var promoCount = dish.PromoActivites?.Count;
                if (promoCount > 1)
                {
                    // With several activities, only their total is shown, not their names.
                    OpenScopedDiv(builder, 55, "b-product-tag b-product-tag-color b-product-tag-color--discount");
                    builder.AddMarkupContent(58, "共");
                    builder.AddContent(59, promoCount);
                    builder.AddMarkupContent(60, "优惠活动");
                    builder.CloseElement();
                }
                else if (promoCount == 1)
                {
                    // Promotion codes with no text in GetPromoTagText produce no tag.
                    var promoText = GetPromoTagText(dish.PromoActivites.First().PromoCode);
                    if (promoText != null)
                    {
                        AddTag(builder, 61, "discount", promoText);
                    }
                }
            }

            if (cardConfig.IsDisplayBusnessTime)
            {
                // Tag shown when business-time display is on: "时段" marks a dish restricted to sale
                // periods, "非售卖时段" a dish currently outside them.
                if (Dish.InitSaleStatus == DishPriceModelInitSaleStatus.SalePeriodLimited)
                {
                    AddTag(builder, 67, "time", "时段");
                }
                else if (Dish.InitSaleStatus == DishPriceModelInitSaleStatus.NotInSalePeriod)
                {
                    AddTag(builder, 68, "time", "非售卖时段");
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // 底部：价格
            OpenScopedDiv(builder, 70, "product__bottom");
            if (cardConfig.IsDisplaySalePrice)
            {
                // Stays "未设置价格" only when the dish has no specs. Otherwise the price comes from
                // saleInfo computed earlier, not from priceSpec, which only decides whether a
                // price exists.
                var priceText = "未设置价格";
                var priceSpec = dish.Specs.Find(p => p.IsDefault);
                if (priceSpec == null && dish.Specs != null && dish.Specs.Count > 0)
                {
                    priceSpec = dish.Specs[0];
                }
                if (priceSpec != null)
                {
                    priceText = "￥" + saleInfo.SalePrice.ToString("g0");
                }
                OpenScopedDiv(builder, 73, "product__price");
                builder.AddContent(76, priceText);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Opens a div and leaves it open; every call must be matched by a CloseElement from the
        /// caller. It takes sequence, sequence+1 and sequence+2.
        /// </summary>
        private static void OpenScopedDiv(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        private static void AddTag(RenderTreeBuilder builder, int sequence, string modifier, string text)
        {
            // Emits the whole tag as a single markup frame, so it needs just one sequence number;
            // the modifier selects the colour class suffix.
            builder.AddMarkupContent(sequence, $"<div class=\"b-product-tag b-product-tag-color b-product-tag-color--{modifier}\" {CssScope}>{text}</div>");
        }

        /// <summary>
        /// Maps only six promotion codes to tag text; any other code returns null.
        /// </summary>
        private static string? GetPromoTagText(PromotionCode code)
        {
            return code switch
            {
                PromotionCode.CategoryDiscount => "类别折",
                PromotionCode.DishDiscount => "菜品折",
                PromotionCode.WholeOrderDiscount => "整单折扣",
                PromotionCode.SpecialPrice => "特价优惠",
                PromotionCode.MemberDay => "会员日",
                PromotionCode.MemberPrice => "会员价",
                _ => null
            };
        }
    }
}
