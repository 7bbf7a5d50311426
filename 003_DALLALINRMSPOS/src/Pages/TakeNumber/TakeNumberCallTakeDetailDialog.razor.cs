/*
 * Renders a modal dialog with the details of one take-number order, building the render tree by
 * hand instead of from markup. `Type` picks the variant: 1 titles it as awaiting call and shows
 * the order time, and 2 titles it as already picked up and shows pickup time and operator. The
 * left column lists order fields through `RenderItem`, under a header drawn by `RenderHeader`. The
 * right column shows top-level dish lines. `OpenScoped` puts the class and the `ScopeId` attribute
 * on each element, and the two helpers wrap their output in regions so their inner sequence
 * numbers start at zero.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using System;
using OrderAmountLogic = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.POS.Pages.TakeNumber
{
    /// <summary>
    /// 取号待叫号详情
    /// </summary>
    public class TakeNumberCallTakeDetailDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute to every element and embedded in every markup string, so
        /// the component's scoped CSS selectors match the hand-built output.
        /// </summary>
        private const string ScopeId = "b-jt5m9tcsvs";

        /// <summary>
        /// 默认待叫号详情
        /// </summary>
        [Parameter]
        public int Type { get; set; } = 1;

        [Parameter]
        public TakeNumberViewModel SelectedOrder { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenScoped(builder, 0, "div", "m-modal call-cake-detail-modal");
            builder.AddAttribute(3, "data-flag", "TakeNumberCallTakeDetailDialog");

            OpenScoped(builder, 4, "div", "m-modal__header");
            OpenScoped(builder, 7, "div", "m-modal__title");
            if (Type == 1)
            {
                builder.AddMarkupContent(10, $"<span {ScopeId}>待叫号订单详情</span>");
            }
            if (Type == 2)
            {
                builder.AddMarkupContent(11, $"<span {ScopeId}>已取餐订单详情</span>");
            }
            builder.CloseElement();
            OpenScoped(builder, 12, "div", "m-modal__close-btn");
            // The header close icon and the footer button both bind to the same `Close` handler.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(16, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
            builder.CloseElement();
            builder.CloseElement();

            OpenScoped(builder, 17, "div", "m-modal__body call-cake-detail-modal__body");
            // With no order selected, only the empty body is rendered, between the header and the
            // footer.
            if (SelectedOrder != null)
            {
                OpenScoped(builder, 20, "div", "content-layout");

                OpenScoped(builder, 23, "div", "content-layout__left");
                OpenScoped(builder, 26, "div", "part-content");
                // Numbers 29 and 30 sit next to each other because a region takes a single
                // sequence number in the outer scope, while `OpenScoped` needs three.
                RenderHeader(builder, 29, "订单信息", "已叫号", SelectedOrder.CallNumberTimes, "次");
                OpenScoped(builder, 30, "div", "part-content__body");
                RenderItem(builder, 33, "取餐号", SelectedOrder.SnackTakeNumber);
                RenderItem(builder, 34, "取餐状态", SelectedOrder.TakeMeelStatusDesc);
                RenderItem(builder, 35, "订单类型", SelectedOrder.OrderTypeDesc);
                RenderItem(builder, 36, "订单来源", SelectedOrder.SourceDesc);
                if (Type == 1)
                {
                    RenderItem(builder, 37, "下单时间", SelectedOrder.OrderCreateTime);
                }
                // Elapsed time is measured against `DateTime.Now` at render time, so the value
                // only changes when the dialog re-renders.
                RenderItem(builder, 38, "下单时长", DateTimeCoreUtil.GetTimeDifferenceFormatted(SelectedOrder.OrderCreateTime, DateTime.Now, 0));
                RenderItem(builder, 39, "下单人", SelectedOrder.CreatedByName);
                if (Type == 2)
                {
                    RenderItem(builder, 40, "取餐时间", SelectedOrder.TakeMeelTime.ToDateHHmmssString());
                    RenderItem(builder, 41, "取餐操作人", SelectedOrder.TakeMeelOperatorName);
                }
                RenderItem(builder, 42, "订单编号", SelectedOrder.ConsumptionSerialNumber);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                OpenScoped(builder, 43, "div", "content-layout__right");
                OpenScoped(builder, 46, "div", "part-content");
                // The count comes from `MainDishItems`, not from the lines that the loop below
                // actually renders.
                RenderHeader(builder, 49, "菜品信息", "共", SelectedOrder.MainDishItems.Count, "份");
                OpenScoped(builder, 50, "div", "part-content__body");
                foreach (OrderAmountLogic.OrderItemData d in SelectedOrder.DishItems)
                {
                    // A line is drawn only if it is a dish and is not a child in a multi, cohere,
                    // package or buffet grouping.
                    if (d.ItemType == OrderDishItemType.Dish
                        && d.MultiFlag != OrderDishMultiFlag.Child
                        && d.CohereFlag != OrderDishCohereFlag.Child
                        && d.PackageFlag != OrderDishPackageFlag.Child
                        && d.BuffetFlag != OrderDishBuffetFlag.Child)
                    {
                        builder.OpenComponent<NormalOrderItemShowComp>(53);
                        builder.AddComponentParameter(54, "Item", d);
                        // The whole `DishItems` list is also passed, so the item component can see
                        // lines other than its own.
                        builder.AddComponentParameter(55, "AllItems", SelectedOrder.DishItems);
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            OpenScoped(builder, 56, "div", "m-modal__footer");
            OpenScoped(builder, 59, "div", "m-modal__btns m-modal__btns--avg");
            OpenScoped(builder, 62, "button", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(66, "关闭");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 打开带样式类和作用域标记的元素
        /// </summary>
        private static void OpenScoped(RenderTreeBuilder builder, int sequence, string element, string cssClass)
        {
            // Takes `sequence`, `sequence+1` and `sequence+2`, so callers step by three. For
            // example, 4, 7 and 10 are used for nested elements.
            builder.OpenElement(sequence, element);
            builder.AddAttribute(sequence + 1, "class", cssClass);
            // The name-only overload of `AddAttribute` adds an attribute with no value.
            builder.AddAttribute(sequence + 2, ScopeId);
        }

        /// <summary>
        /// 分区标题及数量
        /// </summary>
        private static void RenderHeader(RenderTreeBuilder builder, int sequence, string title, string prefix, object number, string suffix)
        {
            // Opening a region gives the helper its own numbering, so its literal numbers 0 to 18
            // cannot clash with the caller's, such as 29 or 49.
            builder.OpenRegion(sequence);
            OpenScoped(builder, 0, "div", "part-content__header");
            OpenScoped(builder, 3, "div", "part-content__item");
            builder.AddMarkupContent(6, $"<div class=\"part-content__label part-content__label--title\" {ScopeId}>{title}</div>");
            OpenScoped(builder, 7, "div", "part-content__control");
            OpenScoped(builder, 10, "div", "part-content__value");
            // `prefix` and `title` go in as raw markup, while `number` goes through `AddContent`,
            // which emits it as encoded text.
            builder.AddMarkupContent(13, $"<span {ScopeId}>{prefix}</span> ");
            OpenScoped(builder, 14, "span", "part-content__number");
            builder.AddContent(17, number);
            builder.CloseElement();
            builder.AddMarkupContent(18, $" <span {ScopeId}>{suffix}</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 单行标签和值
        /// </summary>
        private static void RenderItem(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            // Each call takes one outer number, so the field rows use consecutive numbers from 33
            // to 42. A row skipped for the current `Type` leaves a gap in that run.
            builder.OpenRegion(sequence);
            OpenScoped(builder, 0, "div", "part-content__item");
            builder.AddMarkupContent(3, $"<div class=\"part-content__label\" {ScopeId}>{label}</div>");
            OpenScoped(builder, 4, "div", "part-content__control");
            OpenScoped(builder, 7, "div", "part-content__value");
            // `value` is rendered as text through `AddContent`, not as markup.
            builder.AddContent(10, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
