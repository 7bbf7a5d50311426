/*
 * Renders the last step of copying dishes. It names the target tables, offers three radio choices
 * for how the copy is applied, and closes with the chosen number. The choice is held only in
 * selectType, which the RadioList writes back through its ValueChanged callback. The confirm
 * button returns that value. The cancel button returns 0, which CopyOrderItemsDialog reads as "do
 * not copy" and uses to keep its table picker open.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public class CopyOrderItemsConfirmDialog : BaseDialog<int>
    {
        /// <summary>
        /// Scope attribute added to every element so isolated CSS rules match. The same attribute
        /// is also written literally inside the markup strings below, so the two must be changed
        /// together.
        /// </summary>
        private const string ScopeId = "b-ytpbodlkb7";

        [Parameter]
        public List<TableOrderVModel> Tables { get; set; }

        /// <summary>
        /// Option values are strings that RadioList&lt;int&gt; maps onto int. 1 places the order
        /// and prints the kitchen ticket, 2 places the order without a ticket, and 3 only copies
        /// the dishes to the cart. 0 stays free to mean cancel.
        /// </summary>
        private readonly List<SelectedItem> selectedItems=new()
        {
            new(){Value="1",Text="复制后直接下单，并打印后厨小票" },
            new(){Value="2",Text="复制后直接下单，不打印后厨小票" },
            new(){Value="3",Text="仅复制至购物车，暂不下单" }
        };

        /// <summary>
        /// Starts at 1 so the first option is preselected, which means the confirm button can never
        /// return 0.
        /// </summary>
        private int selectType = 1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal copyconfirm-modal");
            builder.AddAttribute(2, "data-flag", "CopyOrderItemsConfirmDialog");
            builder.AddAttribute(3, ScopeId);
            builder.AddMarkupContent(4, "<div class=\"m-modal__header\" b-ytpbodlkb7><div class=\"m-modal__title\" b-ytpbodlkb7>\r\n            确认复制菜品\r\n        </div></div>\r\n    ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__body");
            builder.AddAttribute(7, ScopeId);
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "copyconfirm-table");
            builder.AddAttribute(10, ScopeId);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "copyconfirm-table__head");
            builder.AddAttribute(13, ScopeId);
            // The head sentence is written only when tables were passed. With tables displayed as
            // A1 and A2 it reads 所选菜品将复制到“A1,A2”.
            if (!Tables.IsNullOrEmpty())
            {
                builder.AddMarkupContent(14, "所选菜品将复制到“");
                builder.AddContent(15, string.Join(",", Tables.Select(t => t.DisplayTableName)));
                builder.AddMarkupContent(16, "”\r\n");
            }
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n            ");

            builder.OpenComponent<RadioList<int>>(18);
            builder.AddComponentParameter(19, "Class", "copyconfirm-table__bs-radio-list");
            builder.AddComponentParameter(20, "Items", selectedItems);
            builder.AddComponentParameter(21, "IsVertical", true);
            // Value, ValueChanged and ValueExpression together form a two-way binding. A click
            // sets selectType, and the next render passes it back as Value.
            builder.AddComponentParameter(22, "Value", selectType);
            builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<int>(this, value => selectType = value));
            builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<int>>)(() => selectType));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n    ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "m-modal__footer");
            builder.AddAttribute(28, ScopeId);
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(31, ScopeId);

            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "class", "m-modal__btn m-modal__btn--default");
            // Cancel closes with 0, the result the calling dialog treats as an abort.
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(0)));
            builder.AddAttribute(35, ScopeId);
            builder.AddMarkupContent(36, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n            ");

            builder.OpenElement(38, "button");
            builder.AddAttribute(39, "class", "m-modal__btn m-modal__btn--primary");
            // Confirm returns the current choice, 1 to 3.
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(selectType)));
            builder.AddAttribute(41, ScopeId);
            builder.AddMarkupContent(42, "确定");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
