/*
 * Renders one order line for the customer-facing second screen as a hand-built Blazor render tree.
 * A root div holds the main dish row. When the item is a package, multi, cohere or buffet parent,
 * the root also holds one row for each child found in AllItems by ParentItemId. RenderDish draws
 * every row the same way: flag tags, name, optional unit price, quantity and total, then the
 * remarks and the lunchbox, feeding and practice items attached to that dish. Every element
 * carries ScopeAttribute so the component's scoped styles match it, and AllItems must be set
 * whenever Item is set because it is filtered directly.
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

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class SecondScreenOrderItemShowComp : BaseComponent
    {
        /// <summary>
        /// The markup literals below write this same attribute name inline, so a change here must
        /// also be made in those strings.
        /// </summary>
        private const string ScopeAttribute = "b-g6hh012e0j";

        /// <summary>
        /// 当前需要显示的菜品
        /// </summary>
        [Parameter]
        public OrderItemData Item { get; set; }
        /// <summary>
        /// 显示菜品价格
        /// </summary>
        [Parameter]
        public bool ShowDishPrice { get; set; }
        /// <summary>
        /// 所有菜品
        /// </summary>
        [Parameter]
        public List<OrderItemData> AllItems { get; set; }

        /// <summary>
        /// Each sequence number stands for one fixed position in the source, which Blazor's diff
        /// uses to match nodes between renders. For that reason the four child branches each get
        /// their own base.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "dish");
            builder.AddAttribute(102, ScopeAttribute);
            // When Item is null, only the empty outer "dish" div is rendered.
            if (Item != null)
            {
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "dish__item");
                builder.AddAttribute(105, ScopeAttribute);
                RenderDish(builder, Item);
                builder.CloseElement();

                // The flags are tested in this order, and only the first match picks the children,
                // so an item marked both package and multi shows only its package dishes. A child
                // must point back through ParentItemId and carry the matching child flag, such as
                // PackageDish or MultiDish.
                if (Item.PackageFlag == OrderDishPackageFlag.Package)
                {
                    RenderSubItems(builder, 106, t => t.ParentItemId == Item.Id && t.PackageFlag == OrderDishPackageFlag.PackageDish);
                }
                else if (Item.MultiFlag == OrderDishMultiFlag.Multi)
                {
                    RenderSubItems(builder, 109, t => t.ParentItemId == Item.Id && t.MultiFlag == OrderDishMultiFlag.MultiDish);
                }
                else if (Item.CohereFlag == OrderDishCohereFlag.Cohere)
                {
                    RenderSubItems(builder, 112, t => t.ParentItemId == Item.Id && t.CohereFlag == OrderDishCohereFlag.CohereDish);
                }
                else if (Item.BuffetFlag == OrderDishBuffetFlag.Buffet)
                {
                    RenderSubItems(builder, 115, t => t.ParentItemId == Item.Id && t.BuffetFlag == OrderDishBuffetFlag.BuffetDish);
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders each AllItems entry that matches the predicate as a "dish__sub-item" row, in
        /// list order. It uses sequence, sequence + 1 and sequence + 2, so callers space their
        /// bases three apart (106, 109, 112, 115).
        /// </summary>
        private void RenderSubItems(RenderTreeBuilder builder, int sequence, Func<OrderItemData, bool> predicate)
        {
            foreach (var subItem in AllItems.Where(predicate))
            {
                builder.OpenElement(sequence, "div");
                builder.AddAttribute(sequence + 1, "class", "dish__sub-item");
                builder.AddAttribute(sequence + 2, ScopeAttribute);
                RenderDish(builder, subItem);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Builds a single dish row. The dish__info div opened here stays open across the name,
        /// price, quantity and total columns and is closed only after the total column; the remark,
        /// lunchbox, feeding and practice blocks follow as its siblings. Sequence numbers 0 to 83
        /// are used here, and 84 to 99 by the two RenderSecondDesc calls.
        /// </summary>
        private void RenderDish(RenderTreeBuilder builder, OrderItemData item)
        {
            // Each flag is a pair: Item1 is the tag text, and Item2 is appended to the colour
            // modifier class, so Item2 "x" gives class "b-order-product-tag-color--x".
            var flags = LogicBiz.GetDishFlags(item);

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
            // Every branch prints ItemName, and only a multi child adds a bracketed part name.
            // Separate sequence numbers per branch keep Blazor from treating content from
            // different branches as the same node.
            if (item.PackageFlag == OrderDishPackageFlag.Package)
            {
                builder.AddContent(13, item.ItemName);
            }
            else if (item.MultiFlag == OrderDishMultiFlag.Multi)
            {
                builder.AddContent(14, item.ItemName);
            }
            else if (item.CohereFlag == OrderDishCohereFlag.Cohere)
            {
                builder.AddContent(15, item.ItemName);
            }
            else if (item.BuffetFlag == OrderDishBuffetFlag.Buffet)
            {
                builder.AddContent(16, item.ItemName);
            }
            else if (item.PackageFlag == OrderDishPackageFlag.PackageDish)
            {
                builder.AddContent(17, item.ItemName);
            }
            else if (item.MultiFlag == OrderDishMultiFlag.MultiDish)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, ScopeAttribute);
                builder.AddMarkupContent(20, "\r\n                                [");
                // MultiPart is converted with ToInt(0), and then LogicBiz maps the number to the
                // part label shown inside the brackets.
                builder.AddContent(21, LogicBiz.ConvertMultiDishPartName(item.MultiPart.ToInt(0)));
                builder.AddMarkupContent(22, "]\r\n                                ");
                builder.AddContent(23, item.ItemName);
                builder.CloseElement();
            }
            else if (item.CohereFlag == OrderDishCohereFlag.CohereDish)
            {
                builder.AddContent(24, item.ItemName);
            }
            else if (item.BuffetFlag == OrderDishBuffetFlag.BuffetDish)
            {
                builder.AddContent(25, item.ItemName);
            }
            else
            {
                builder.AddContent(26, item.ItemName);
            }
            // Closes dish__name, then the first dish__col.
            builder.CloseElement();
            builder.CloseElement();

            // When ShowDishPrice is false the unit price column is left out entirely, so the row
            // has one column fewer.
            if (ShowDishPrice)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "dish__col");
                builder.AddAttribute(29, ScopeAttribute);
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "dish__price");
                builder.AddAttribute(32, ScopeAttribute);
                // Children of a package show "-" instead of a unit price; all other items show the
                // original price per unit.
                if (item.PackageFlag != OrderDishPackageFlag.PackageDish)
                {
                    // Double-unit items label the price with UnitName, and the others with
                    // SpecName.
                    if (item.UseDoubleUnit)
                    {
                        builder.OpenElement(33, "div");
                        builder.AddAttribute(34, ScopeAttribute);
                        builder.AddMarkupContent(35, "￥");
                        builder.AddContent(36, item.ItemOriginPrice.ToString("g0"));
                        builder.AddContent(37, "/");
                        builder.AddContent(38, item.UnitName);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(39, "div");
                        builder.AddAttribute(40, ScopeAttribute);
                        builder.AddMarkupContent(41, "￥");
                        builder.AddContent(42, item.ItemOriginPrice.ToString("g0"));
                        builder.AddContent(43, "/");
                        builder.AddContent(44, item.SpecName);
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.AddMarkupContent(45, "<div b-g6hh012e0j>-</div>");
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "dish__col");
            builder.AddAttribute(48, ScopeAttribute);
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "dish__num");
            builder.AddAttribute(51, ScopeAttribute);
            // Double-unit quantity joins the order quantity and unit with the item quantity and
            // unit. For example, OrderUnitNum 2, OrderUnitName "box", ItemNum 24 and UnitName
            // "pcs" give "2box24pcs", or "2box - 24pcs" when IsReturn is 1.
            if (item.UseDoubleUnit)
            {
                builder.AddContent(52, $"{item.OrderUnitNum.ToString("g0")}{item.OrderUnitName}{(item.IsReturn == 1 ? " - " : "")}{item.ItemNum.ToString("g0")}{item.UnitName}");
            }
            else
            {
                // Single-unit items show "×" and then the count, with " - " in front of the count
                // when IsReturn is 1, as in "× - 3".
                builder.AddMarkupContent(53, "<span b-g6hh012e0j>×</span>\r\n                        ");
                builder.OpenElement(54, "span");
                builder.AddAttribute(55, "style", "color:#5D5E68");
                builder.AddAttribute(56, ScopeAttribute);
                builder.AddContent(57, (item.IsReturn == 1 ? " - " : "") + item.ItemNum.ToString("g0"));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(58, "\r\n            ");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "dish__col");
            builder.AddAttribute(61, ScopeAttribute);
            // The total column div is always rendered, but package children leave it empty.
            // Returned items (IsReturn 1) show ￥0 instead of their amount.
            if (item.PackageFlag != OrderDishPackageFlag.PackageDish)
            {
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "dish__total");
                builder.AddAttribute(64, ScopeAttribute);
                builder.AddMarkupContent(65, "￥");
                builder.AddContent(66, item.IsReturn == 1 ? "0" : item.TotalOriginAmount.ToFixedStr(2));
                builder.CloseElement();
            }
            builder.CloseElement();
            // Closes the last dish__col and then the dish__info div opened at the start of this
            // method.
            builder.CloseElement();

            var remarks = item.RemakList;
            // Remarks are joined with plain commas after the label, so ["less salt", "no ice"]
            // gives "less salt,no ice".
            if (!remarks.IsNullOrEmpty())
            {
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "dish__second-desc");
                builder.AddAttribute(69, ScopeAttribute);
                builder.AddMarkupContent(70, "<span b-g6hh012e0j>备注:</span>\r\n                ");
                builder.AddContent(71, string.Join(",", remarks));
                builder.CloseElement();
            }

            // Lunchboxes are separate items linked to this dish by ParentItemId. Each one gets its
            // own line "namexcount", plus a price only when its total is above zero.
            var boxes = AllItems.Where(t => t.ItemType == OrderDishItemType.Lunchbox && t.ParentItemId == item.Id);
            if (boxes.Any())
            {
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "dish__second-desc");
                builder.AddAttribute(74, ScopeAttribute);
                builder.AddMarkupContent(75, "<span b-g6hh012e0j>\r\n                    餐盒：\r\n                </span>");
                foreach (var box in boxes)
                {
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, ScopeAttribute);
                    builder.OpenElement(78, "span");
                    builder.AddAttribute(79, ScopeAttribute);
                    builder.AddContent(80, box.ItemName + "x" + box.ItemNum.ToString("g0"));
                    builder.CloseElement();
                    if (box.TotalOriginAmount > decimal.Zero)
                    {
                        builder.OpenElement(81, "span");
                        builder.AddAttribute(82, ScopeAttribute);
                        builder.AddContent(83, "￥" + box.TotalOriginAmount.ToString("g0"));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Feeding and practice items use the same parent link. Their bases 84 and 92 leave
            // room for the eight sequence numbers each call needs.
            RenderSecondDesc(builder, 84, "<span b-g6hh012e0j>\r\n                    加料：\r\n                </span>",
                AllItems.Where(t => t.ItemType == OrderDishItemType.Feeding && t.ParentItemId == item.Id));

            RenderSecondDesc(builder, 92, "<span b-g6hh012e0j>\r\n                    做法：\r\n                </span>",
                AllItems.Where(t => t.ItemType == OrderDishItemType.Practice && t.ParentItemId == item.Id));
        }

        /// <summary>
        /// Renders a labelled block that lists the details, or nothing when there are none. details
        /// is a deferred query over AllItems, so Any, the loop and Last each run the filter again.
        /// Example: A with ItemNum 2 and amount 5, then B with ItemNum 1 and amount 0, gives
        /// "Ax2￥5、" followed by "B".
        /// </summary>
        private static void RenderSecondDesc(RenderTreeBuilder builder, int sequence, string labelMarkup, IEnumerable<OrderItemData> details)
        {
            if (!details.Any())
            {
                return;
            }
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "dish__second-desc");
            builder.AddAttribute(sequence + 2, ScopeAttribute);
            builder.AddMarkupContent(sequence + 3, labelMarkup);
            foreach (var detail in details)
            {
                // The count suffix appears only when the count is above one, so a single portion
                // shows just the name.
                if (detail.ItemNum > decimal.One)
                {
                    builder.AddContent(sequence + 4, detail.ItemName + "x" + detail.ItemNum.ToString("g0"));
                }
                else
                {
                    builder.AddContent(sequence + 5, detail.ItemName);
                }
                if (detail.TotalOriginAmount > decimal.Zero)
                {
                    builder.AddContent(sequence + 6, "￥" + detail.TotalOriginAmount.ToString("g0"));
                }
                // Each entry except the one equal to the final element is followed by an
                // ideographic comma and a line break.
                if (!detail.Equals(details.Last()))
                {
                    builder.AddMarkupContent(sequence + 7, "、\r\n");
                }
            }
            builder.CloseElement();
        }
    }
}
