/*
 * Lets the user check dishes of an order and then choose destination tables, and returns a
 * CopyOrderItemParamVModel to whoever opened it. Items arrives as a parameter and is split once
 * into cart lines and ordered lines, which are drawn as two checkbox groups. Every checkbox reads
 * and writes the shared SelectedIds set. The 选桌台 button runs SelectTable, which opens a table
 * picker; inside the picker's BeforeConfirm hook it opens CopyOrderItemsConfirmDialog to get the
 * copy mode. This dialog closes with item ids, copy mode and table/order pairs only after both
 * dialogs confirm.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Restaurant;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public class CopyOrderItemsDialog : BaseDialog<CopyOrderItemParamVModel>
    {
        /// <summary>
        /// Scope attribute for isolated CSS. It is repeated literally inside the markup strings, so
        /// both must change together.
        /// </summary>
        private const string ScopeId = "b-b39ll4h2dk";

        [Parameter]
        public List<OrderItemData> Items { get; set; }
        /// <summary>
        /// Ids of the checked items and the only selection state. Checkbox values are recomputed
        /// from it on each render. Items with the same Id share one entry.
        /// </summary>
        private HashSet<long> SelectedIds = new HashSet<long>();

        private List<OrderItemData> unDoneItems = new List<OrderItemData>();
        private List<OrderItemData> doneItems = new List<OrderItemData>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // IsShopCart items (still in the cart, listed under 未下单) and the rest (already
            // ordered, listed under 已下单) are split once here. Between them they hold every element
            // of Items.
            unDoneItems = Items.Where(t => t.IsShopCart).ToList();
            doneItems = Items.Where(t => !t.IsShopCart).ToList();
        }

        /// <summary>
        /// Checking select-all replaces the set with the id of every item in both groups.
        /// Unchecking clears the set, including items that were checked one by one.
        /// </summary>
        private Task OnCheckAll(bool value)
        {
            if (value)
            {
                SelectedIds = Items.Select(t => t.Id).ToHashSet();
            }
            else
            {
                SelectedIds.Clear();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds or removes a single id. Removing an id that is not in the set changes nothing.
        /// </summary>
        private Task OnItemSelectChanged(bool state, OrderItemData item)
        {
            if (state)
            {
                SelectedIds.Add(item.Id);
            }
            else
            {
                SelectedIds.Remove(item.Id);
            }
            return Task.CompletedTask;
        }

        private Task SelectTable() => Invoke(async () =>
        {
            // With nothing checked, an error is shown and this dialog stays open.
            if (SelectedIds.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请选择要复制的菜品");
                return;
            }
            // param is captured by the BeforeConfirm closure below, which fills CopyType before
            // the code after the picker adds the tables.
            var param = new CopyOrderItemParamVModel();
            param.ItemIds = SelectedIds.ToList();

            // The table picker opens full screen in multi-select mode. LockOrderIds carries the
            // order of the first item under the title 原桌台. BeforeConfirm runs when the user
            // confirms a set of tables.
            var option = new DialogCompOption()
            {
                Title = "",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass= "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "复制菜品",
                    ["SelectedTitle"] = "待接收",
                    ["LockOrderTitle"] = "原桌台",
                    ["Multiple"] = true,
                    ["LockOrderIds"] = new List<long>() { Items.FirstOrDefault().OrderId },
                    ["BeforeConfirm"] = new Func<SelectTableDialog, List<TableOrderVModel>, Task>(async (SelectTableDialog sender, List<TableOrderVModel> tableOrders) =>
                    {
                        // Asks how to copy onto the chosen tables while the picker is still open.
                        var type=await AlertDialog.ShowDialog<CopyOrderItemsConfirmDialog, int>(new DialogCompOption
                        {
                            Title = "确认复制菜品",
                            Size = Size.Large,
                            ComponentParamters = new Dictionary<string, object>()
                            {
                                ["Tables"] = tableOrders,
                            },
                        });
                        // 0 means the confirm dialog was cancelled. The method returns without
                        // closing the picker, so the user can change tables or leave.
                        if (type==0)
                        {
                            return;
                        }
                        // Stores 1, 2 or 3 first, then closes the picker with the chosen tables,
                        // which become the value awaited into selectedTables.
                        param.CopyType = type;
                        await sender.Close(tableOrders);

                    })
                }
            };

            // Waits here until the picker closes, either through BeforeConfirm or by its own
            // cancel.
            var selectedTables = await AlertDialog.ShowDialog<SelectTableDialog, List<TableOrderVModel>>(option);
            // A null result leaves this dialog open. Otherwise each table becomes a (TableId,
            // OrderId) pair; for example, table 12 holding order 345 gives Tuple(12, 345).
            if (selectedTables!=null)
            {
                param.TableOrderIdMaps = selectedTables.Select(t=>Tuple.Create(t.TableId,t.OrderId)).ToList();
                // Returns item ids, copy type and table pairs to the opener.
                await Close(param);
            }

        }, null);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal copydish-modal");
            builder.AddAttribute(2, "data-flag", "CopyOrderItemsDialog");
            builder.AddAttribute(3, ScopeId);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, ScopeId);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-b39ll4h2dk>\r\n            选择复制菜品\r\n        </div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn dialog__close-btn");
            // The header close button, like the footer cancel, calls Close() without a result.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(11, ScopeId);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-b39ll4h2dk></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body copydish-modal__body");
            builder.AddAttribute(16, ScopeId);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "b-dish-checkbox-table");
            builder.AddAttribute(19, ScopeId);

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "b-dish-checkbox-table__head");
            builder.AddAttribute(22, ScopeId);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "b-dish-checkbox-table__tr");
            builder.AddAttribute(25, ScopeId);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "b-dish-checkbox-table__td");
            builder.AddAttribute(28, ScopeId);
            builder.OpenComponent<Checkbox<bool>>(29);
            builder.AddComponentParameter(30, "Class", "b-dish-checkbox-table__bs-checkbox");
            builder.AddComponentParameter(31, "Size", Size.Small);
            builder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnCheckAll));
            // Select-all shows as checked when every item's id is in SelectedIds. For an empty
            // Items list All returns true, so it also shows as checked.
            builder.AddComponentParameter(33, "Value", Items.All(t => SelectedIds.Contains(t.Id)));
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(35, "<span b-b39ll4h2dk>全选</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n            ");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "b-dish-checkbox-table__body");
            builder.AddAttribute(39, ScopeId);

            // Regions give each group its own sequence-number space, so RenderItemGroup can reuse
            // the same numbers for both calls.
            builder.OpenRegion(40);
            RenderItemGroup(builder, "<div class=\"b-dish-checkbox-table__title b-dish-checkbox-table__title--unordered\" b-b39ll4h2dk>\r\n                        未下单\r\n                    </div>", unDoneItems);
            builder.CloseRegion();

            builder.OpenRegion(41);
            RenderItemGroup(builder, "<div class=\"b-dish-checkbox-table__title b-dish-checkbox-table__title--ordered\" b-b39ll4h2dk>\r\n                        已下单\r\n                    </div>", doneItems);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(42, "\r\n\r\n    ");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-modal__footer");
            builder.AddAttribute(45, ScopeId);
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(48, ScopeId);

            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(52, ScopeId);
            builder.AddMarkupContent(53, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n            ");

            builder.OpenElement(55, "button");
            builder.AddAttribute(56, "class", "m-modal__btn m-modal__btn--primary");
            // SelectTable drives the table picker and the confirm dialog in turn.
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectTable));
            builder.AddAttribute(58, ScopeId);
            builder.AddMarkupContent(59, "选桌台");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one titled group of rows. A null or empty list writes nothing, not even the
        /// title.
        /// </summary>
        private void RenderItemGroup(RenderTreeBuilder builder, string titleMarkup, List<OrderItemData> items)
        {
            if (items.IsNullOrEmpty())
            {
                return;
            }

            builder.AddMarkupContent(0, titleMarkup);
            // Every row reuses sequence numbers 1 to 27. Rows carry no key, so re-renders match
            // them by position.
            foreach (var item in items)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "b-dish-checkbox-table__tr");
                builder.AddAttribute(3, ScopeId);

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "b-dish-checkbox-table__td");
                builder.AddAttribute(6, ScopeId);
                builder.OpenComponent<Checkbox<bool>>(7);
                builder.AddComponentParameter(8, "Class", "b-dish-checkbox-table__bs-checkbox");
                builder.AddComponentParameter(9, "Size", Size.Small);
                // Each checkbox captures its own item, so a change adds or removes only that
                // item's id.
                builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => OnItemSelectChanged(v, item)));
                // Checked state is derived from SelectedIds, so select-all and single clicks agree
                // after the next render.
                builder.AddComponentParameter(11, "Value", SelectedIds.Contains(item.Id));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(13, "span");
                    content.AddAttribute(14, ScopeId);
                    // Label is the dish name followed by its spec in parentheses, such as
                    // Cola(Large).
                    content.AddContent(15, item.ItemName + "(" + item.SpecName + ")");
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n                            ");

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "b-dish-checkbox-table__td");
                builder.AddAttribute(19, ScopeId);
                builder.AddMarkupContent(20, "×");
                // Quantity follows a × sign, and the original amount follows a ￥ sign, both
                // formatted with g0.
                builder.AddContent(21, item.ItemNum.ToString("g0"));
                builder.CloseElement();
                builder.AddMarkupContent(22, "\r\n                            ");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "b-dish-checkbox-table__td");
                builder.AddAttribute(25, ScopeId);
                builder.AddMarkupContent(26, "\r\n                                ￥");
                builder.AddContent(27, item.ItemOriginAmount.ToString("g0"));
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }
}
