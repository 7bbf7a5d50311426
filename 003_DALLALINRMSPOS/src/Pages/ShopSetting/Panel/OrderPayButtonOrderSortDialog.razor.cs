/*
 * Shows a dialog where the user picks a display mode for the order/checkout page buttons and sets
 * their order and visibility, then saves both to the POS config. On initialization,
 * LoadInitialData aligns localConfig.OrderPayButtonOrderSort with the SnackOrderDishFuncType
 * values. It copies that list into dragDropItemList, which the SortableList renders. Dragging
 * (OnSortChanged) and the top button (MoveToTop) reorder the config list and renumber SortIndex,
 * then refill dragDropItemList so the rendered rows follow. Save persists the order and the mode
 * under the device serial number, while Cancel closes with DialogResult.No.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel
{
    public class OrderPayButtonOrderSortDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// The same attribute is written into every element here, including inside the literal
        /// markup strings, so the scoped stylesheet selectors match this dialog's elements;
        /// changing it here alone would leave the markup strings out of step.
        /// </summary>
        private const string CssScope = "b-fiy5ezuxpc";

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Runs after the base initialization so the loading helper from BaseDialog is ready;
            // the sync happens once per dialog instance, before the first render that shows the
            // list.
            await LoadInitialData();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        private async Task LoadInitialData()
        {
            // The work inside is synchronous, and the message is the loading text shown while it
            // runs.
            await InvokeInLoading(async () =>
             {
                 // A missing config gets an empty list, so on first use every button comes from
                 // the loop below.
                 localConfig.OrderPayButtonOrderSort ??= new TableCardInformationVModel
                 {
                     DragDropItems = new List<DragDropItemVModel>()
                 };
                 // Builds the list of valid buttons: every enum value except 0, in numeric order;
                 // its positions also give the initial SortIndex of newly added buttons.
                 var enumTypes = Enum.GetValues(typeof(SnackOrderDishFuncType))
                                     .Cast<SnackOrderDishFuncType>()
                                     .Where(t => t != 0)
                                     .OrderBy(e => (int)e)
                                     .ToList();
                 // Ids already saved in the config; an enum value found here keeps its saved
                 // position and IsShow, and only its name is refreshed.
                 var existingItems = localConfig.OrderPayButtonOrderSort.DragDropItems
                                               .Select(item => item.Id)
                                               .ToList();

                 var itemsToAdd = new List<DragDropItemVModel>();
                 foreach (var func in enumTypes)
                 {
                     int id = (int)func;

                     if (!existingItems.Contains(id))
                     {
                         // New buttons are visible and take their 0-based position in the enum
                         // list as SortIndex. For example, with enum values 1, 2, 3 and only 2
                         // saved, items 1 and 3 get SortIndex 0 and 2.
                         itemsToAdd.Add(new DragDropItemVModel
                         {
                             Id = id,
                             Name = func.GetDescription(),
                             IsShow = true,
                             SortIndex = enumTypes.IndexOf(func)
                         });
                     }
                     else
                     {
                         // 名称仍可能有变化，更新一下
                         var existingItem = localConfig.OrderPayButtonOrderSort.DragDropItems.First(item => item.Id == id);
                         // Refreshes the display name from the enum description, so the label
                         // follows the enum even though the saved item keeps its old order.
                         existingItem.Name = func.GetDescription();
                     }
                 }

                 // New buttons are appended after the saved ones, so existing user order stays
                 // first regardless of the SortIndex just assigned.
                 localConfig.OrderPayButtonOrderSort.DragDropItems.AddRange(itemsToAdd);

                 //删除无效的按钮排序
                 var enumIds = enumTypes.Select(e => (long)e).ToList();
                 // Drops saved items whose Id no longer matches any enum value, so removed buttons
                 // disappear from the list and from the next save.
                 localConfig.OrderPayButtonOrderSort.DragDropItems = localConfig.OrderPayButtonOrderSort.DragDropItems.Where(item => enumIds.Contains(item.Id)).ToList();

                 // 更新绑定源
                 dragDropItemList.Clear();
                 // dragDropItemList receives references to the same item objects, so toggling
                 // IsShow on a rendered row changes the config item directly.
                 dragDropItemList.AddRange(localConfig.OrderPayButtonOrderSort.DragDropItems);
                 await Task.CompletedTask;
             }, "加载中，请稍候...");
        }

        /// <summary>
        /// Called by SortableList after a drag ends; it mirrors the move in the data so the next
        /// render matches what the user sees.
        /// </summary>
        private async Task OnSortChanged(SortableEvent @event)
        {
            // 交换数据源顺序（根据event中的NewIndex和OldIndex来定位）
            var items = localConfig.OrderPayButtonOrderSort.DragDropItems;
            // NewIndex is applied to the list after the item has been removed. For example,
            // [A,B,C,D] with old 0 and new 2 becomes [B,C,A] + D with A inserted at 2, giving
            // [B,C,A,D]. Indices outside the list make RemoveAt or Insert throw.
            int oldIndex = @event.OldIndex;
            int newIndex = @event.NewIndex;

            // 将拖拽的项从旧位置删掉，并插入到新位置
            var movedItem = items[oldIndex];
            items.RemoveAt(oldIndex);
            items.Insert(newIndex, movedItem);

            // 更新SortIndex
            int i = 1;
            // Renumbers from 1 in list order, so after any drag SortIndex equals position plus
            // one.
            foreach (var item in items)
            {
                item.SortIndex = i;
                i++;
            }

            // 赋值给绑定的数据源
            localConfig.OrderPayButtonOrderSort.DragDropItems = items;
            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.OrderPayButtonOrderSort.DragDropItems);

            await Task.CompletedTask;
        }

        /// <summary>
        /// Moves every item whose Name equals the clicked item's name to the front. Matching by
        /// name means items sharing a name all move together.
        /// </summary>
        private void MoveToTop(DragDropItemVModel context)
        {
            int i = 1;
            // The matched item gets 0 and the others get 1, 2, … in their current order. For
            // example, clicking C in [A,B,C] gives A=1, B=2, C=0.
            foreach (var item in localConfig.OrderPayButtonOrderSort.DragDropItems)
            {
                if (item.Name != context.Name)
                {
                    item.SortIndex = i;
                    i++;
                }
                else
                {
                    item.SortIndex = 0;
                }
            }

            // OrderBy is a stable sort, so the items numbered 1..n keep their relative order and
            // [A,B,C] becomes [C,A,B].
            localConfig.OrderPayButtonOrderSort.DragDropItems = localConfig.OrderPayButtonOrderSort.DragDropItems.OrderBy(x => x.SortIndex).ToList();
            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.OrderPayButtonOrderSort.DragDropItems);
        }

        /// <summary>
        /// Closes without saving; the edits already made to localConfig objects stay in memory,
        /// because the dialog changes them in place.
        /// </summary>
        private async Task OnCancel()
        {
            await Close(DialogResult.No);
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var posConfigService = new PosConfigService();
                // Passes the device serial number and the names of the two properties this dialog
                // edits, the button order and the display mode.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(localConfig.OrderPayButtonOrderSort), nameof(localConfig.OrderPayButtonOrderSortMode));

                // Reached only if the save call returns without throwing.
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }

        /// <summary>
        /// Sequence numbers are fixed constants per source position, so Blazor can diff renders.
        /// The loop below reuses 62–89 for every row on purpose, since each row comes from the same
        /// code position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal sort-modal");
            builder.AddAttribute(2, "data-flag", "OrderPayButtonOrderSortDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-fiy5ezuxpc>点单/结账页按钮自定义排序</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-fiy5ezuxpc></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            // 内容
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body sort-modal__body");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "b-setting-modes-layout");
            builder.AddAttribute(19, CssScope);

            // 模式预览
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "b-setting-modes-layout__preview");
            builder.AddAttribute(22, CssScope);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "b-setting-modes-layout__preview__header");
            builder.AddAttribute(25, CssScope);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "b-setting-mode-tabs");
            builder.AddAttribute(28, CssScope);
            builder.OpenElement(29, "div");
            // The mode is 0 or 1 here, and the tab whose value matches gets the selected class.
            builder.AddAttribute(30, "class", "b-setting-mode-tabs__item " + (localConfig.OrderPayButtonOrderSortMode == 0 ? "selected" : ""));
            // Clicking a tab only changes localConfig in memory; the event callback triggers a
            // re-render, which swaps the preview below.
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { localConfig.OrderPayButtonOrderSortMode = 0; }));
            builder.AddAttribute(32, CssScope);
            builder.AddMarkupContent(33, "\r\n                            展开模式\r\n                        ");
            builder.CloseElement();
            builder.AddMarkupContent(34, "\r\n                        ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "b-setting-mode-tabs__item " + (localConfig.OrderPayButtonOrderSortMode == 1 ? "selected" : ""));
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { localConfig.OrderPayButtonOrderSortMode = 1; }));
            builder.AddAttribute(38, CssScope);
            builder.AddMarkupContent(39, "\r\n                            滑动模式\r\n                        ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n                ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "b-setting-modes-layout__preview__body");
            builder.AddAttribute(43, CssScope);
            // A mode value other than 0 or 1 renders an empty preview area.
            if (localConfig.OrderPayButtonOrderSortMode == 0)
            {
                builder.AddMarkupContent(44, "<div class=\"b-setting-mode-preview\" b-fiy5ezuxpc><div class=\"b-setting-mode-preview__title\" b-fiy5ezuxpc><label b-fiy5ezuxpc>展开模式：</label>\r\n                                <span b-fiy5ezuxpc>操作栏按钮过多时，点击“更多操作”查看</span></div>\r\n                            <div class=\"b-setting-mode-preview__content\" b-fiy5ezuxpc><img class=\"b-setting-mode-preview__image\" src=\"/images/setting/order_page_btn_sort_expand.png\" b-fiy5ezuxpc></div></div>");
            }
            else if (localConfig.OrderPayButtonOrderSortMode == 1)
            {
                builder.AddMarkupContent(45, "<div class=\"b-setting-mode-preview\" b-fiy5ezuxpc><div class=\"b-setting-mode-preview__title\" b-fiy5ezuxpc><label b-fiy5ezuxpc>滑动模式：</label>\r\n                                <span b-fiy5ezuxpc>操作栏按钮过多时，通过上下滑动查看</span></div>\r\n                            <div class=\"b-setting-mode-preview__content\" b-fiy5ezuxpc><img class=\"b-setting-mode-preview__image\" src=\"/images/setting/order_page_btn_sort_scroll.png\" b-fiy5ezuxpc></div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, "\r\n            ");

            // 排序列表
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "b-setting-modes-layout__form");
            builder.AddAttribute(49, CssScope);
            builder.AddMarkupContent(50, "<div class=\"b-setting-modes-layout__form__header\" b-fiy5ezuxpc><div class=\"b-setting-modes-layout__form__title\" b-fiy5ezuxpc>\r\n                        可[点击名称上下拖拽]或[置顶]，调整点单页按钮排序\r\n                    </div></div>\r\n                ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "b-setting-modes-layout__form__body");
            builder.AddAttribute(53, CssScope);
            // Option sets where dragging applies, and OnUpdate routes each completed drag to
            // OnSortChanged.
            builder.OpenComponent<SortableList>(54);
            builder.AddComponentParameter(55, "Class", "b-setting-drop j-mouse-y-scroll");
            builder.AddComponentParameter(56, "Option", _option);
            builder.AddComponentParameter(57, "OnUpdate", new Func<SortableEvent, Task>(OnSortChanged));
            builder.AddAttribute(58, "ChildContent", (RenderFragment)(listBuilder =>
            {
                listBuilder.OpenElement(59, "div");
                listBuilder.AddAttribute(60, "class", "b-setting-drop__list");
                listBuilder.AddAttribute(61, CssScope);
                // Rows are rendered from dragDropItemList, not from the config list, so changes to
                // order only appear once that list is refilled.
                foreach (var context in dragDropItemList)
                {
                    listBuilder.OpenElement(62, "div");
                    listBuilder.AddAttribute(63, "class", "b-setting-drop__item");
                    listBuilder.AddAttribute(64, CssScope);
                    listBuilder.OpenElement(65, "div");
                    listBuilder.AddAttribute(66, "class", "b-setting-drop__label drag-handle");
                    listBuilder.AddAttribute(67, CssScope);
                    listBuilder.AddMarkupContent(68, "<i class=\"b-setting-drop__icon iconfont icon-drop\" b-fiy5ezuxpc></i>\r\n                                        ");
                    listBuilder.OpenElement(69, "span");
                    listBuilder.AddAttribute(70, CssScope);
                    listBuilder.AddContent(71, context.Name);
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();
                    listBuilder.AddMarkupContent(72, "\r\n                                    ");
                    listBuilder.OpenElement(73, "div");
                    listBuilder.AddAttribute(74, "class", "b-setting-drop__actions");
                    listBuilder.AddAttribute(75, CssScope);
                    // Buttons with Id 1, 3 or 4 get no show/hide toggle, so their IsShow cannot be
                    // changed from this dialog.
                    if (context.Id != 1L && context.Id != 4L && context.Id != 3L)
                    {
                        listBuilder.OpenElement(76, "button");
                        listBuilder.AddAttribute(77, "class", "b-setting-drop__action-btn");
                        // Flips IsShow on the shared item object; nothing is saved until Save
                        // runs.
                        listBuilder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { context.IsShow = !context.IsShow; }));
                        listBuilder.AddAttribute(79, CssScope);
                        listBuilder.OpenElement(80, "i");
                        listBuilder.AddAttribute(81, "class", "iconfont " + (context.IsShow ? "icon-show" : "icon-hide"));
                        listBuilder.AddAttribute(82, CssScope);
                        listBuilder.CloseElement();
                        listBuilder.CloseElement();
                    }
                    listBuilder.OpenElement(83, "button");
                    listBuilder.AddAttribute(84, "class", "b-setting-drop__action-btn");
                    listBuilder.AddAttribute(85, CssScope);
                    listBuilder.OpenElement(86, "i");
                    listBuilder.AddAttribute(87, "class", "iconfont icon-top");
                    // The click handler sits on the icon inside the button, so only a click on the
                    // icon moves the row to the top.
                    listBuilder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { MoveToTop(context); }));
                    listBuilder.AddAttribute(89, CssScope);
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();
                }
                listBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(90, "\r\n    ");

            // 底部按钮
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "m-modal__footer");
            builder.AddAttribute(93, CssScope);
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "m-modal__btns m-modal__btns--end");
            builder.AddAttribute(96, CssScope);
            builder.OpenElement(97, "button");
            builder.AddAttribute(98, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(100, CssScope);
            builder.AddMarkupContent(101, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(102, "\r\n            ");
            builder.OpenElement(103, "button");
            builder.AddAttribute(104, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(106, CssScope);
            builder.AddMarkupContent(107, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Edits happen directly on this object, so the caller's instance sees every change whether
        /// or not Save is pressed.
        /// </summary>
        [Parameter]
        public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

        //拖拽列表的绑定源
        public readonly List<DragDropItemVModel> dragDropItemList = [];
        /// <summary>
        /// RootSelector targets the list element built in ChildContent, and Handle limits drag
        /// start to the label marked drag-handle, so clicks on the action buttons do not start a
        /// drag.
        /// </summary>
        private readonly SortableOption _option = new()
        {
            RootSelector = ".b-setting-drop__list",
            Handle = ".drag-handle"
        };
    }
}
