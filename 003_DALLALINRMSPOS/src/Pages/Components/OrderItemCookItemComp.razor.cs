/*
 * Renders the entries in Items as one inline text run under a fixed label, rather than giving each
 * entry its own row. Each entry adds its name, a count suffix only when above 1, an optional
 * price, and a separator before the next entry. No entry gets an element of its own.
 */
using System;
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
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 菜品的做法列表
    /// </summary>
    public class OrderItemCookItemComp : BaseComponent
    {
        [Parameter]
        public List<ShowOrderItemVModel> Items { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Null or empty Items skips the whole block, label included.
            if (!Items.IsNullOrEmpty())
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "cooking");
                __builder.AddAttribute(2, "b-r5336wcfir");
                __builder.AddMarkupContent(3, "<div class=\"cooking__label\" b-r5336wcfir>做法:</div>\r\n        ");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "cooking__value");
                __builder.AddAttribute(6, "b-r5336wcfir");
                foreach (var item in Items)
                {
                    // The count suffix appears only for ItemNum above 1. ItemNum 1 renders just
                    // the name, while ItemNum 3 on name "Salt" renders "Saltx3".
                    if (item.Item.ItemNum > 1)
                    {
                        __builder.AddContent(7,
                                (item.Item.ItemName + "x" + item.Item.ItemNum.ToString("g0")));
                    }
                    else
                    {
                        __builder.AddContent(8,
                                item.Item.ItemName);
                    }
                    if (item.Item.ItemOriginAmount > 0)
                    {
                        // The price text follows the name directly, with no space or wrapper, e.g.
                        // "Saltx3" then "￥2". A zero or lower amount adds nothing.
                        __builder.AddContent(9, ("￥" + item.Item.ItemOriginAmount.ToString("g0")));
                    }
                    // The separator goes after every entry except one that Equals the final list
                    // element. With entries A, B, C the output reads A、B、C with no trailing mark.
                    if (!item.Equals(Items.Last()))
                    {
                        __builder.AddMarkupContent(10, "、\r\n");
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
