/*
 * Renders one order line as a Blazor component: the parent dish row, then, if it is a package,
 * multi, cohere or buffet parent, one row per child found in AllItems by ParentItemId.
 * BuildRenderTree picks the children, RenderSubItems wraps each child in a sub-item div, and
 * RenderDish draws the shared row layout of tags, name, quantity, price, remarks and the lunch
 * box, feed and practice items attached to that row. Everything is read from the Item and AllItems
 * parameters, and nothing is kept between renders. AllItems is searched for every rendered row, so
 * it must be set whenever Item is.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class NormalOrderItemShowComp : BaseComponent
    {
        /// <summary>
        /// Scope attribute added to every element opened here and also written inline in the raw
        /// markup labels, so the component's scoped styles match all of them.
        /// </summary>
        private const string ScopeAttribute = "b-3cls3yy26l";

        /// <summary>
        /// The top-level line to show; when null, only the empty outer dish div is rendered.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public OrderItemData Item { get; set; }
        /// <summary>
        /// Full list of order lines, searched by ParentItemId for the sub-items and attachments of
        /// each row.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public List<OrderItemData> AllItems { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "dish");
            builder.AddAttribute(79, ScopeAttribute);
            if (Item != null)
            {
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "dish__item");
                builder.AddAttribute(82, ScopeAttribute);
                RenderDish(builder, Item);
                builder.CloseElement();

                // Only the first matching parent flag is used, in the order package, multi,
                // cohere, buffet. Each branch keeps only the children whose matching child flag is
                // set.
                if (Item.PackageFlag == OrderDishPackageFlag.Package)
                {
                    RenderSubItems(builder, 83, AllItems.Where(t => t.ParentItemId == Item.Id && t.PackageFlag == OrderDishPackageFlag.PackageItem));
                }
                else if (Item.MultiFlag == OrderDishMultiFlag.Multi)
                {
                    RenderSubItems(builder, 86, AllItems.Where(t => t.ParentItemId == Item.Id && t.MultiFlag == OrderDishMultiFlag.MultiItem));
                }
                else if (Item.CohereFlag == OrderDishCohereFlag.Cohere)
                {
                    RenderSubItems(builder, 89, AllItems.Where(t => t.ParentItemId == Item.Id && t.CohereFlag == OrderDishCohereFlag.CohereItem));
                }
                else if (Item.BuffetFlag == OrderDishBuffetFlag.Buffet)
                {
                    RenderSubItems(builder, 92, AllItems.Where(t => t.ParentItemId == Item.Id && t.BuffetFlag == OrderDishBuffetFlag.BuffetItem));
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders each child as a dish__sub-item row through RenderDish, reusing the given
        /// sequence and the next two for every child. Children of a child are not expanded into
        /// rows, though RenderDish still lists each child's own attachments.
        /// </summary>
        private void RenderSubItems(RenderTreeBuilder builder, int sequence, IEnumerable<OrderItemData> subItems)
        {
            foreach (var subItem in subItems)
            {
                builder.OpenElement(sequence, "div");
                builder.AddAttribute(sequence + 1, "class", "dish__sub-item");
                builder.AddAttribute(sequence + 2, ScopeAttribute);
                RenderDish(builder, subItem);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws one row: a tag-and-name column, a quantity column and a price column inside
        /// dish__info. These are followed by optional remarks, lunch box, feed and practice lines,
        /// taken from AllItems by this item's Id.
        /// </summary>
        private void RenderDish(RenderTreeBuilder builder, OrderItemData item)
        {
            // Each tuple is (label text, colour suffix); Item2 is appended to the tag colour
            // modifier class.
            List<Tuple<string, string>> flags = LogicBiz.GetDishFlags(item);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dish__info");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dish__col");
            builder.AddAttribute(5, ScopeAttribute);
            if (!flags.IsNullOrEmpty())
            {
                foreach (var flag in flags)
                {
                    builder.OpenElement(6, "span");
                    builder.AddAttribute(7, "class", "dish__tag b-order-product-tag b-order-product-tag-color b-order-product-tag-color--" + flag.Item2);
                    builder.AddAttribute(8, ScopeAttribute);
                    builder.AddContent(9, flag.Item1);
                    builder.CloseElement();
                }
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "dish__name");
            builder.AddAttribute(12, ScopeAttribute);
            // True only for a multi child that is not also marked as a parent or as a package
            // child. For example, MultiFlag MultiItem with PackageFlag Package yields false, so
            // the plain name is shown without the part prefix.
            bool isMultiPart = item.PackageFlag != OrderDishPackageFlag.Package
                && item.MultiFlag != OrderDishMultiFlag.Multi
                && item.CohereFlag != OrderDishCohereFlag.Cohere
                && item.BuffetFlag != OrderDishBuffetFlag.Buffet
                && item.PackageFlag != OrderDishPackageFlag.PackageItem
                && item.MultiFlag == OrderDishMultiFlag.MultiItem;
            if (isMultiPart)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, ScopeAttribute);
                builder.AddMarkupContent(20, "\r\n                                [");
                // MultiPart is converted with ToInt(0) and mapped by ConvertMultiDishPartName to
                // the bracketed part label that precedes the name.
                builder.AddContent(21, LogicBiz.ConvertMultiDishPartName(item.MultiPart.ToInt(0)));
                builder.AddMarkupContent(22, "]\r\n                                ");
                builder.AddContent(23, item.ItemName);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(13, item.ItemName);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(27, "\r\n            ");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "dish__col");
            builder.AddAttribute(30, ScopeAttribute);
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "dish__num");
            builder.AddAttribute(33, ScopeAttribute);
            // Returned lines (IsReturn equal to 1) get a dash before the quantity.
            string returnMark = item.IsReturn == 1 ? " - " : "";
            // With double units, OrderUnitNum 1, OrderUnitName box, ItemNum 12 and UnitName pcs
            // give 1box12pcs, or 1box - 12pcs when returned. Otherwise SpecName Large and ItemNum
            // 2 give Large×2.
            if (item.UseDoubleUnit)
            {
                builder.AddContent(34, $"{item.OrderUnitNum}{item.OrderUnitName}{returnMark}{item.ItemNum.ToString("g0")}{item.UnitName}");
            }
            else
            {
                builder.AddContent(35, item.SpecName + "×" + returnMark + item.ItemNum.ToString("g0"));
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(36, "\r\n            ");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "dish__col");
            builder.AddAttribute(39, ScopeAttribute);
            // Package children get an empty price column. Every other row shows TotalActualAmount
            // via ToFixedStr(2), or 0 when the line is returned.
            if (item.PackageFlag != OrderDishPackageFlag.PackageItem)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "dish__price");
                builder.AddAttribute(42, ScopeAttribute);
                builder.AddContent(43, item.IsReturn == 1 ? "0" : item.TotalActualAmount.ToFixedStr(2));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Remarks are joined with commas after the label; a null or empty list renders
            // nothing.
            List<string> remarks = item.RemakList;
            if (!remarks.IsNullOrEmpty())
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "dish__second-desc");
                builder.AddAttribute(46, ScopeAttribute);
                builder.AddMarkupContent(47, "<span b-3cls3yy26l>备注:</span>\r\n                ");
                builder.AddContent(48, string.Join(",", remarks));
                builder.CloseElement();
            }

            // Lunch boxes under this item always show name x count, and show their amount only
            // when it is above zero.
            var boxes = AllItems.Where(t => t.ItemType == OrderDishItemType.LunchBox && t.ParentItemId == item.Id);
            if (boxes.Any())
            {
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "dish__second-desc");
                builder.AddAttribute(51, ScopeAttribute);
                builder.AddMarkupContent(52, "<span b-3cls3yy26l>\r\n                    餐盒：\r\n                </span>");
                foreach (var box in boxes)
                {
                    builder.OpenElement(53, "div");
                    builder.AddAttribute(54, ScopeAttribute);
                    builder.OpenElement(55, "span");
                    builder.AddAttribute(56, ScopeAttribute);
                    builder.AddContent(57, box.ItemName + "x" + box.ItemNum.ToString("g0"));
                    builder.CloseElement();
                    if (box.TotalActualAmount > 0m)
                    {
                        builder.OpenElement(58, "span");
                        builder.AddAttribute(59, ScopeAttribute);
                        builder.AddContent(60, "￥" + box.TotalActualAmount.ToString("g0"));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Feed and practice children use separate sequence ranges (61–68 and 69–76), so both
            // blocks can appear in one row.
            RenderAttachments(builder, 61, "<span b-3cls3yy26l>\r\n                    加料：\r\n                </span>",
                AllItems.Where(t => t.ItemType == OrderDishItemType.Feed && t.ParentItemId == item.Id));
            RenderAttachments(builder, 69, "<span b-3cls3yy26l>\r\n                    做法：\r\n                </span>",
                AllItems.Where(t => t.ItemType == OrderDishItemType.Practice && t.ParentItemId == item.Id));
        }

        /// <summary>
        /// Renders nothing for an empty list. Otherwise it renders one dish__second-desc block
        /// holding the title markup, with each attachment inline.
        /// </summary>
        private static void RenderAttachments(RenderTreeBuilder builder, int sequence, string titleMarkup, IEnumerable<OrderItemData> attachments)
        {
            if (!attachments.Any())
            {
                return;
            }

            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "dish__second-desc");
            builder.AddAttribute(sequence + 2, ScopeAttribute);
            builder.AddMarkupContent(sequence + 3, titleMarkup);
            foreach (var attachment in attachments)
            {
                // A count is shown only above 1, so a quantity of exactly 1 shows the bare name.
                // The amount appears only when it is positive.
                if (attachment.ItemNum > 1m)
                {
                    builder.AddContent(sequence + 4, attachment.ItemName + "x" + attachment.ItemNum.ToString("g0"));
                }
                else
                {
                    builder.AddContent(sequence + 5, attachment.ItemName);
                }
                if (attachment.TotalActualAmount > 0m)
                {
                    builder.AddContent(sequence + 6, "￥" + attachment.TotalActualAmount.ToString("g0"));
                }
                // A separator follows every entry except one that Equals the last element of the
                // sequence.
                if (!attachment.Equals(attachments.Last()))
                {
                    builder.AddMarkupContent(sequence + 7, "、\r\n");
                }
            }
            builder.CloseElement();
        }
    }
}
