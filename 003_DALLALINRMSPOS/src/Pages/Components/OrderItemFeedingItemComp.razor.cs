/*
 * Renders the entries in Items as a single labelled text run. It uses the same layout as the
 * cooking list, but under its own label and CSS scope. Each entry writes its name, a count suffix
 * when above 1, an optional price, and a separator before the next entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class OrderItemFeedingItemComp : BaseComponent
    {
        [Parameter]
        public List<ShowOrderItemVModel> Items { get; set; }

        [Parameter]
        public Func<ShowOrderItemVModel, bool> IsSelected { get; set; }

        [Parameter]
        public EventCallback<ShowOrderItemVModel> OnDishClick { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Null or empty Items skips the whole block, label included, so nothing is rendered.
            if (!Items.IsNullOrEmpty())
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "feeding");
                __builder.AddAttribute(2, "b-rnx7jb5sbj");
                __builder.AddMarkupContent(3, "<div class=\"feeding__label\" b-rnx7jb5sbj>加料:</div>\r\n        ");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "feeding__value");
                __builder.AddAttribute(6, "b-rnx7jb5sbj");
                foreach (var item in Items)
                {
                    // ItemNum 1 or less shows only the name; ItemNum 2 on name "Egg" shows
                    // "Eggx2".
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
                    // A positive ItemOriginAmount is appended right after the name text with a
                    // currency sign. Otherwise no price is shown for that entry.
                    if (item.Item.ItemOriginAmount > 0)
                    {
                        __builder.AddContent(9, ("￥" + item.Item.ItemOriginAmount.ToString("g0")));
                    }
                    // Each entry is compared with Items.Last() via Equals. The separator is
                    // therefore written between entries, but not after the one equal to the final
                    // element.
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
