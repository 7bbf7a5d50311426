/*
 * Shows a modal listing the order items grouped by dish category, lets the user tick items, and
 * closes with the list of ticked item keys. Each checkbox handler edits the shared SelectedKeys
 * set and then runs SetChildParentSelected, which marks a set-meal or multi-flavour parent as
 * selected exactly when all its children are. BuildRenderTree reads the same set on every render
 * to decide each checkbox's state, so the set is the only selection state. Submit hands the set's
 * contents back through Close. CurrentBusiness sets the title text, whether child rows can be
 * ticked on their own, and whether called-up items start out ticked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// Dialog whose result is the list of GroupUniFlag strings the user ticked. Items must be
    /// supplied, because every method dereferences it with the null-forgiving operator.
    /// </summary>
    public class SelectShopCartItemsDialog : BaseDialog<List<string>>
    {
        /// <summary>
        /// Added as a valueless attribute on every rendered element, including the markup icon, so
        /// that selectors scoped to this attribute match the dialog's markup.
        /// </summary>
        private const string CssScope = "b-v2tprmdhns";
        private const string DishRowClass = "b-dish-checkbox-table__tr b-dish-checkbox-table__dish";
        private const string SubDishRowClass = "b-dish-checkbox-table__tr b-dish-checkbox-table__sub-dish";

        /// <summary>
        /// The full flat list of order lines. It holds top-level dishes, set-meal children and
        /// multi-flavour subs side by side; children are reached again through PackageChildItems
        /// and MutilChildItems.
        /// </summary>
        [Parameter]
        public List<ShowOrderItemVModel>? Items { get; set; }
        /// <summary>
        /// When true, Submit refuses to close while nothing is ticked.
        /// </summary>
        [Parameter]
        public bool MustSelect { get; set; }
        /// <summary>
        /// 业务
        /// </summary>
        [Parameter]
        public BusinessType CurrentBusiness { get; set; } = BusinessType.WaitCall;
        /// <summary>
        /// Keys of ticked items. It can hold top-level, parent and child keys at once. Being a set,
        /// repeated Add calls are harmless.
        /// </summary>
        private HashSet<string> SelectedKeys = [];
        /// <summary>
        /// Top-level items only (no package children, no multi-flavour subs), keyed by category
        /// name. It is built once in OnInitializedAsync, so later changes to Items are not
        /// reflected.
        /// </summary>
        Dictionary<string, List<ShowOrderItemVModel>> itemTypeGroupData = [];
        /// <summary>
        /// In part-order mode, child rows are shown disabled and a parent's tick follows its own
        /// key rather than its children's keys.
        /// </summary>
        private bool AllowChildSelect => CurrentBusiness != BusinessType.PartOrderDish;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Children are excluded here because they are rendered under their parent row instead
            // of as rows of their own.
            itemTypeGroupData = Items!.Where(t => t.Item.PackageFlag != OrderDishPackageFlag.PackageChildren && t.Item.MultiFlag != OrderDishMultiFlag.Sub)
                .GroupBy(g => g.Item.ItemTypeExtraVm.SmallDishTypeName).ToDictionary(k => k.Key, v => v.ToList());
            // Only the wait-call mode pre-ticks lines. It scans every item, children included, for
            // IsCallUp == 1. In other modes the dialog opens with nothing ticked.
            if (CurrentBusiness == BusinessType.WaitCall)
            {
                SelectedKeys = Items!.Where(t => t.Item.IsCallUp == 1).Select(t => t.Item.GroupUniFlag).ToHashSet();
            }
        }
        /// <summary>
        /// 全选/取消全选
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private Task OnCheckAll(bool value)
        {
            if (value)
            {
                // Takes keys from every item, children included, so that the header checkbox's All
                // test over Items becomes true afterwards.
                SelectedKeys = Items!.Select(t => t.Item.GroupUniFlag).ToHashSet();
            }
            else
            {
                SelectedKeys.Clear();
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// 选择菜品类型
        /// </summary>
        /// <param name="check"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private Task OnItemSelectType(bool check, string typeName)
        {
            // An unknown category name changes nothing in the set, but parent states are still
            // recomputed below.
            if (itemTypeGroupData.TryGetValue(typeName, out var items))
            {
                if (check)
                {
                    foreach (var item in items)
                    {
                        if (item.Item.PackageFlag == OrderDishPackageFlag.PackageMain)
                        {
                            // For a parent, only its children are added here. The parent's own key
                            // is added afterwards by SetChildParentSelected once all its children
                            // are in the set.
                            SetBatchSelected(item.PackageChildItems, check);
                        }
                        else if (item.Item.MultiFlag == OrderDishMultiFlag.Main)
                        {
                            SetBatchSelected(item.MutilChildItems, check);
                        }
                        else if (item.Item.PackageFlag != OrderDishPackageFlag.PackageChildren && item.Item.MultiFlag != OrderDishMultiFlag.Sub)
                        {
                            if (!SelectedKeys.Contains(item.Item.GroupUniFlag))
                            {
                                SelectedKeys.Add(item.Item.GroupUniFlag);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in items)
                    {
                        if (item.Item.PackageFlag == OrderDishPackageFlag.PackageMain)
                        {
                            SetBatchSelected(item.PackageChildItems, check);
                        }
                        else if (item.Item.MultiFlag == OrderDishMultiFlag.Main)
                        {
                            SetBatchSelected(item.MutilChildItems, check);
                        }
                        else if (item.Item.PackageFlag != OrderDishPackageFlag.PackageChildren && item.Item.MultiFlag != OrderDishMultiFlag.Sub)
                        {
                            SelectedKeys.Remove(item.Item.GroupUniFlag);
                        }
                    }
                }
            }
            // Needed after both branches. For example, unticking a category that holds a set meal
            // with children A and B removes A and B, and this step then removes the set meal's
            // key, so its row and the category checkbox both show unticked.
            SetChildParentSelected();
            return Task.CompletedTask;
        }
        /// <summary>
        /// 选中事件
        /// </summary>
        /// <param name="state"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private Task OnItemSelectChanged(bool state, ShowOrderItemVModel item)
        {
            // Handles top-level rows and child rows alike. A child row is neither PackageMain nor
            // a multi Main, so it falls to the plain branch and only its own key is added.
            if (state)
            {
                if (item.Item.PackageFlag == OrderDishPackageFlag.PackageMain)
                {
                    SetBatchSelected(item.PackageChildItems, state);
                }
                else if (item.Item.MultiFlag == OrderDishMultiFlag.Main)
                {
                    SetBatchSelected(item.MutilChildItems, state);
                }
                else
                {
                    // Adding the key of a plain dish or a single child is enough. A parent of that
                    // child gets its key later in SetChildParentSelected if all its siblings are
                    // also in the set.
                    SelectedKeys.Add(item.Item.GroupUniFlag);
                }
            }
            else
            {
                if (item.Item.PackageFlag == OrderDishPackageFlag.PackageMain)
                {
                    SetBatchSelected(item.PackageChildItems, state);
                }
                else if (item.Item.MultiFlag == OrderDishMultiFlag.Main)
                {
                    SetBatchSelected(item.MutilChildItems, state);
                }
                // Runs for every kind of item. A parent's key is therefore removed even before
                // SetChildParentSelected recomputes it, and a child's key is removed directly.
                SelectedKeys.Remove(item.Item.GroupUniFlag);
            }
            SetChildParentSelected();
            return Task.CompletedTask;
        }
        /// <summary>
        /// 父菜品如果子菜品都点了 则父菜品选中
        /// </summary>
        private void SetChildParentSelected()
        {
            // Walks the whole Items list, not only top-level items, so every parent is brought
            // into line with its children after each change. A parent with an empty child list
            // passes All and is marked selected.
            foreach (var item in Items!)
            {
                if (item.Item.PackageFlag == OrderDishPackageFlag.PackageMain)
                {
                    // Example: a set meal with children A and B, with only A in the set. All is
                    // false, so the set meal's key is removed; ticking B makes it true and the key
                    // is added.
                    if (item.PackageChildItems.All(t => SelectedKeys.Contains(t.Item.GroupUniFlag)))
                    {
                        SelectedKeys.Add(item.Item.GroupUniFlag);
                    }
                    else
                    {
                        SelectedKeys.Remove(item.Item.GroupUniFlag);
                    }
                }
                else if (item.Item.MultiFlag == OrderDishMultiFlag.Main)
                {
                    if (item.MutilChildItems.All(t => SelectedKeys.Contains(t.Item.GroupUniFlag)))
                    {
                        SelectedKeys.Add(item.Item.GroupUniFlag);
                    }
                    else
                    {
                        SelectedKeys.Remove(item.Item.GroupUniFlag);
                    }
                }
            }
        }
        /// <summary>
        /// 批量操作菜品状态
        /// </summary>
        /// <param name="items"></param>
        /// <param name="check"></param>
        private void SetBatchSelected(List<ShowOrderItemVModel> items, bool check)
        {
            // Adds or removes the given items' keys only. Parent keys are left for
            // SetChildParentSelected to settle.
            if (check)
            {
                foreach (var t in items)
                {
                    if (!SelectedKeys.Contains(t.Item.GroupUniFlag))
                    {
                        SelectedKeys.Add(t.Item.GroupUniFlag);
                    }
                }
            }
            else
            {
                foreach (var t in items)
                {
                    SelectedKeys.Remove(t.Item.GroupUniFlag);
                }
            }
        }
        /// <summary>
        /// 提交
        /// </summary>
        public override async Task Submit()
        {
            // Shows an error and returns without closing, so the user can keep choosing.
            if (MustSelect && SelectedKeys.Distinct().IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择菜品");
                return;
            }
            // The returned list can contain parent keys alongside their children's keys, since
            // both are kept in the set.
            await Close([.. SelectedKeys.Distinct()]);
        }
        /// <summary>
        /// 业务名称
        /// </summary>
        private string GetBusinessName()
        {
            // Supplies the middle word of the title. Any value not listed gives an empty string,
            // so the title shows only the fixed words around it.
            return CurrentBusiness switch
            {
                BusinessType.WaitCall => "等叫",
                BusinessType.CallUp => "起菜",
                BusinessType.Reminder => "催菜",
                BusinessType.PartOrderDish => "下单",
                _ => ""
            };
        }
        /// <summary>
        /// Builds the markup by hand with fixed sequence numbers. Rows produced inside loops reuse
        /// the same numbers, and the helper methods wrap their output in regions so that their own
        /// numbering can restart at zero.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal waitcall-modal");
            builder.AddAttribute(2, "data-flag", "SelectWaitCallItemsDialog");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, "选择");
            builder.AddContent(11, GetBusinessName());
            builder.AddContent(12, "商品");
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__close-btn dialog__close-btn");
            // The header close button and the cancel button both call Close with no result,
            // whereas the confirm button goes through Submit.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(16, CssScope);
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-modal-close\" " + CssScope + "></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__body waitcall-modal__body");
            builder.AddAttribute(20, CssScope);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "b-dish-checkbox-table");
            builder.AddAttribute(23, CssScope);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "b-dish-checkbox-table__head");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "b-dish-checkbox-table__tr");
            builder.AddAttribute(29, CssScope);
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "b-dish-checkbox-table__td");
            builder.AddAttribute(32, CssScope);
            // The select-all box tests every item, children included. An empty Items list makes
            // All true, so it then shows as ticked.
            RenderCheckbox(builder, 33, Items!.All(t => SelectedKeys.Contains(t.Item.GroupUniFlag)), OnCheckAll, "全选");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "b-dish-checkbox-table__body");
            builder.AddAttribute(36, CssScope);
            // With no top-level items the body renders empty, leaving only the header row.
            if (!itemTypeGroupData.IsNullOrEmpty())
            {
                foreach (var (typeName, items) in itemTypeGroupData)
                {
                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "b-dish-checkbox-table__tr b-dish-checkbox-table__tr--category");
                    builder.AddAttribute(39, CssScope);
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "b-dish-checkbox-table__td");
                    builder.AddAttribute(42, CssScope);
                    // A category shows ticked when each top-level item in it has its own key in
                    // the set. For parents, that key is kept in step with their children by
                    // SetChildParentSelected.
                    RenderCheckbox(builder, 43, items.All(t => SelectedKeys.Contains(t.Item.GroupUniFlag)), v => OnItemSelectType(v, typeName), typeName);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "b-dish-checkbox-table__category");
                    builder.AddAttribute(46, CssScope);
                    foreach (var item in items.Where(t => t.Item.PackageFlag != OrderDishPackageFlag.PackageChildren && t.Item.MultiFlag != OrderDishMultiFlag.Sub))
                    {
                        bool selected;
                        if (item.Item.PackageFlag == OrderDishPackageFlag.PackageMain) // 套餐
                        {
                            // When child selection is allowed, the tick is derived from the
                            // children. Otherwise the parent's own key decides, because its
                            // children cannot be ticked individually.
                            selected = AllowChildSelect ? item.PackageChildItems.All(t => SelectedKeys.Contains(t.Item.GroupUniFlag)) : SelectedKeys.Contains(item.Item.GroupUniFlag);
                        }
                        else if (item.Item.MultiFlag == OrderDishMultiFlag.Main) // 多口味
                        {
                            selected = AllowChildSelect ? item.MutilChildItems.All(t => SelectedKeys.Contains(t.Item.GroupUniFlag)) : SelectedKeys.Contains(item.Item.GroupUniFlag);
                        }
                        else // 非套餐
                        {
                            selected = SelectedKeys.Contains(item.Item.GroupUniFlag);
                        }
                        // The top-level row shows the line's original amount. The row's checkbox
                        // calls OnItemSelectChanged for this item.
                        RenderDishRow(builder, 47, DishRowClass, item, selected, "￥" + item.Item.ItemOriginAmount.ToString("g0"));
                        if (!item.PackageChildItems.IsNullOrEmpty())
                        {
                            foreach (var childItem in item.PackageChildItems)
                            {
                                // Each set-meal child row shows the parent's PackageAddPrice only
                                // when it is above zero. Otherwise the price is null and
                                // RenderCell leaves that cell empty.
                                RenderDishRow(builder, 48, SubDishRowClass, childItem, SelectedKeys.Contains(childItem.Item.GroupUniFlag),
                                    item.Item.PackageAddPrice > 0 ? " ￥+" + item.Item.PackageAddPrice.ToString("g0") : null,
                                    !AllowChildSelect);
                            }
                        }
                        if (!item.MutilChildItems.IsNullOrEmpty())
                        {
                            foreach (var childItem in item.MutilChildItems)
                            {
                                // Multi-flavour child rows show their own original amount, unlike
                                // set-meal children.
                                RenderDishRow(builder, 49, SubDishRowClass, childItem, SelectedKeys.Contains(childItem.Item.GroupUniFlag),
                                    "￥" + childItem.Item.ItemOriginAmount.ToString("g0"),
                                    !AllowChildSelect);
                            }
                        }
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-modal__footer");
            builder.AddAttribute(52, CssScope);
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(55, CssScope);
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(59, CssScope);
            builder.AddContent(60, "取消");
            builder.CloseElement();
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddAttribute(64, CssScope);
            builder.AddContent(65, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        /// <summary>
        /// 菜品行
        /// </summary>
        private void RenderDishRow(RenderTreeBuilder builder, int sequence, string rowClass, ShowOrderItemVModel item, bool selected, string? priceText, bool? isDisabled = null)
        {
            // The region gives this row its own sequence scope, so the numbers 0 to 8 below cannot
            // clash with the caller's numbers or with other rows.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "b-dish-checkbox-table__td");
            builder.AddAttribute(5, CssScope);
            RenderCheckbox(builder, 6, selected, v => OnItemSelectChanged(v, item), item.Item.ItemName + "(" + item.Item.SpecName + ")", true, isDisabled);
            builder.CloseElement();
            RenderCell(builder, 7, "×" + item.Item.ItemNum.ToString("g0"));
            RenderCell(builder, 8, priceText);
            builder.CloseElement();
            builder.CloseRegion();
        }
        /// <summary>
        /// 单元格
        /// </summary>
        private static void RenderCell(RenderTreeBuilder builder, int sequence, string? text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-dish-checkbox-table__td");
            builder.AddAttribute(2, CssScope);
            // A null text still renders the cell div, which keeps the row's column layout intact.
            if (text != null)
            {
                builder.AddContent(3, text);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
        /// <summary>
        /// 复选框
        /// </summary>
        private void RenderCheckbox(RenderTreeBuilder builder, int sequence, bool value, Func<bool, Task> onChanged, string text, bool? showAfterLabel = null, bool? isDisabled = null)
        {
            // The label is passed as the checkbox's ChildContent and is wrapped in a span that
            // carries the scope attribute.
            RenderFragment content = child =>
            {
                child.OpenElement(0, "span");
                child.AddAttribute(1, CssScope);
                child.AddContent(2, text);
                child.CloseElement();
            };
            // Each checkbox sits in its own region, so one method can render the header, category
            // and row checkboxes with the same inner numbering.
            builder.OpenRegion(sequence);
            builder.OpenComponent<Checkbox<bool>>(0);
            builder.AddComponentParameter(1, "Class", "b-dish-checkbox-table__bs-checkbox");
            builder.AddComponentParameter(2, "Size", Size.Small);
            // Creating the callback with this as receiver makes the dialog re-render after the
            // handler changes SelectedKeys, and the next render then reads the new ticks.
            builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, onChanged));
            // Optional parameters are only passed when a value is given, so the checkbox keeps its
            // own defaults otherwise. Top-level rows pass no isDisabled and stay enabled.
            if (showAfterLabel.HasValue)
            {
                builder.AddComponentParameter(4, "ShowAfterLabel", showAfterLabel.Value);
            }
            builder.AddComponentParameter(5, "Value", value);
            if (isDisabled.HasValue)
            {
                builder.AddComponentParameter(6, "IsDisabled", isDisabled.Value);
            }
            builder.AddComponentParameter(7, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }
        /// <summary>
        /// Nested in the dialog. It drives the title word, the initial ticks and AllowChildSelect;
        /// WaitCall is the default when no value is supplied.
        /// </summary>
        public enum BusinessType
        {
            WaitCall,
            CallUp,
            Reminder,
            /// <summary>
            /// 下单
            /// </summary>
            PartOrderDish,
        }
    }
}
