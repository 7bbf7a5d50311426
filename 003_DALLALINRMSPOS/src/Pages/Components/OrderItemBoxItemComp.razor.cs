/*
 * Renders a list of order entries as a labelled block: a caption cell, then one row per entry in
 * Items. Each row shows the entry's name joined to its count and, when positive, its original
 * amount. The component keeps no state of its own and re-renders whatever list the parent passes.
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
    /// 外卖打包盒列表
    /// </summary>
    public class OrderItemBoxItemComp : BaseComponent
    {
        [Parameter]
        public List<ShowOrderItemVModel> Items { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // A null or empty Items list renders nothing at all, not even the label, so no empty
            // block appears.
            if (!Items.IsNullOrEmpty())
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "box");
                // The bare b-... attribute on each element scopes it to this component's isolated
                // stylesheet; elements without it would not pick up those style rules.
                __builder.AddAttribute(2, "b-wa46kz5a9r");
                __builder.AddMarkupContent(3, "<div class=\"box__label\" b-wa46kz5a9r>餐盒:</div>\r\n        ");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "box__value");
                __builder.AddAttribute(6, "b-wa46kz5a9r");
                foreach (var item in Items)
                {
                    __builder.OpenElement(7, "div");
                    __builder.AddAttribute(8, "b-wa46kz5a9r");
                    __builder.OpenElement(9, "span");
                    __builder.AddAttribute(10, "b-wa46kz5a9r");
                    // Name and count are joined with a literal "x" and no spaces. Unlike the two
                    // inline lists, the count is shown here even when it is 1. For example, name
                    // "Rice" with ItemNum 2 gives "Ricex2". 'g0' is the general numeric format
                    // with no fixed precision.
                    __builder.AddContent(11,
                            (item.Item.ItemName + "x" + item.Item.ItemNum.ToString("g0")));
                    __builder.CloseElement();
                    // The price span is written only for amounts above zero; a zero or negative
                    // ItemOriginAmount leaves the row with just the name span.
                    if (item.Item.ItemOriginAmount > 0)
                    {
                        __builder.OpenElement(12, "span");
                        __builder.AddAttribute(13, "b-wa46kz5a9r");
                        __builder.AddContent(14, ("￥" + item.Item.ItemOriginAmount.ToString("g0")));
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
