/*
 * Shows an order's promotion summary as a list of rows. Each row has a tag, a display name, and
 * the promotion total prefixed by a minus sign. The rows come from
 * OrderPromoSummaryHelper.BuildOrderDishPromoSummary applied to the OrderLogic parameter. The
 * component holds no state and rebuilds the list from that logic object on every render.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Common;
using DALLALIN.RMS.POS.Shared;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Log;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 订单优惠汇总组件：按菜品维度统一展示支持转移的优惠摘要。
    /// </summary>
    public class OrderPromoSummaryComp : BaseComponent
    {
        [Parameter]
        public ConsumptionLogic OrderLogic { get; set; }

        [Parameter]
        public string ClassName { get; set; }

        /// <summary>
        /// Expression-bodied property: each read calls the helper again and builds a new list, and
        /// nothing is cached between reads.
        /// </summary>
        private List<OrderPromoSummaryVModel> Items => OrderPromoSummaryHelper.BuildOrderDishPromoSummary(OrderLogic);
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Reading Items once into a local keeps the helper to one call per render. Without it
            // there would be one call for the count check and another for the loop.
            var itemList = this.Items;
            // An empty summary renders nothing, not even the outer container.
            if (itemList.Count > 0)
            {
                __builder.OpenElement(0, "div");
                // ClassName is appended after the base class with a space, so a parent can add
                // modifier classes. A null ClassName leaves just the base class followed by a
                // space.
                __builder.AddAttribute(1, "class", "order-promo-summary " + this.ClassName);
                __builder.AddAttribute(2, "b-y4b7f45yi5");
                foreach (var item in itemList)
                {
                    __builder.OpenElement(3, "div");
                    __builder.AddAttribute(4, "class", "order-promo-summary__item");
                    __builder.AddAttribute(5, "b-y4b7f45yi5");
                    __builder.OpenElement(6, "div");
                    __builder.AddAttribute(7, "class", "order-promo-summary__tag");
                    __builder.AddAttribute(8, "b-y4b7f45yi5");
                    __builder.AddContent(9, item.TagName);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(10, "\n                ");
                    __builder.OpenElement(11, "div");
                    __builder.AddAttribute(12, "class", "order-promo-summary__name");
                    __builder.AddAttribute(13, "b-y4b7f45yi5");
                    __builder.AddContent(14, item.DisplayName);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(15, "\n                ");
                    __builder.OpenElement(16, "div");
                    __builder.AddAttribute(17, "class", "order-promo-summary__amount");
                    __builder.AddAttribute(18, "b-y4b7f45yi5");
                    __builder.AddMarkupContent(19, "\n                    - ");
                    // The amount follows a literal "- " in the markup, so a value of 5 displays as
                    // "- 5". The value itself is passed through without formatting.
                    __builder.AddContent(20, item.TotalPromoAmount);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
        }
    }
}
