/*
 * Shows a dialog in which the order-page buttons can be reordered, hidden or shown, pinned to the
 * top, and given one of two display modes, all stored in the localConfig parameter. On
 * initialisation, LoadInitialData reconciles the stored DragDropItems with the values of
 * RestaurantOrderDishFuncType, leaving out None and OrderPageFreeRange. It adds missing values,
 * refreshes the names of existing ones and drops items no longer listed. Every edit changes the
 * config list, or the items in it, in place and then refills dragDropItemList, which is the only
 * list the hand-written BuildRenderTree reads. Save sends just the sort list and mode for this
 * device's serial number to PosConfigService.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel
{
    public class OrderPageButtonCustomSortDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// This attribute is added to every element and written into every raw markup string below,
        /// so CSS rules scoped by this attribute match the dialog's elements.
        /// </summary>
        private const string CssScope = "b-e9o3wcgwzf";

        /// <summary>
        /// The dialog edits this object directly: loading, dragging, pinning, the show/hide toggles
        /// and the mode tabs all write into it, and Save persists it. A blank instance is used if
        /// the host passes none.
        /// </summary>
        [Parameter]
        public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

        /// <summary>
        /// RootSelector matches the list div rendered inside SortableList's ChildContent, and
        /// Handle limits dragging to the element with class drag-handle, so the action buttons do
        /// not start a drag. These selectors must stay in step with the class names in
        /// BuildRenderTree.
        /// </summary>
        private readonly SortableOption _option = new() { RootSelector = ".b-setting-drop__list", Handle = ".drag-handle" };

        /// <summary>
        /// Holds the same item objects as localConfig.OrderPageButtonCustomSort.DragDropItems, in
        /// the same order. Because the field is readonly it is cleared and refilled after each
        /// change rather than replaced.
        /// </summary>
        public readonly List<DragDropItemVModel> dragDropItemList = new List<DragDropItemVModel>();

        /// <summary>
        /// 初始化
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Runs after the base initialisation so the dialog shows the reconciled list on its
            // first render.
            await LoadInitialData();
        }

        /// <summary>
        /// 首次加载组件后执行完成 - onAfterRender
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        #region 加载初始数据
        private async Task LoadInitialData()
        {
            // The lambda does only synchronous work; the await Task.CompletedTask at its end just
            // gives the async lambda something to await.
            await InvokeInLoading(async () =>
            {
                // With no saved sort, an empty container is created, so every listed button is
                // added below as a new, visible item.
                if (localConfig.OrderPageButtonCustomSort == null)
                {
                    localConfig.OrderPageButtonCustomSort = new TableCardInformationVModel();
                    localConfig.OrderPageButtonCustomSort.DragDropItems = new List<DragDropItemVModel>();
                }

                // The listed values are sorted by numeric value, so the position of a value in
                // enumList is stable and is used as the default SortIndex of a new item.
                var enumList = Enum.GetValues(typeof(RestaurantOrderDishFuncType))
                    .Cast<RestaurantOrderDishFuncType>()
                    .Where(t =>
                        t != RestaurantOrderDishFuncType.None &&
                        t != RestaurantOrderDishFuncType.OrderPageFreeRange)
                    .OrderBy(e => (int)e)
                    .ToList();

                // These are the ids of the stored items and are used only to decide, per enum
                // value, whether to add or update an item.
                var enumIds = localConfig.OrderPageButtonCustomSort.DragDropItems.Select(item => item.Id).ToList();
                var newItems = new List<DragDropItemVModel>();

                foreach (var enumItem in enumList)
                {
                    int enumValue = (int)enumItem;
                    // Example: if the filtered values are 1, 2 and 5 and only 2 is stored, items
                    // for 1 and 5 are created with SortIndex 0 and 2 (their zero-based positions
                    // in enumList), while item 2 only has its name refreshed.
                    if (!enumIds.Contains(enumValue))
                    {
                        // 对象不存在，创建新对象并添加到新列表中
                        var newItem = new DragDropItemVModel
                        {
                            Id = enumValue,
                            Name = enumItem.GetDescription(),
                            IsShow = true,
                            SortIndex = enumList.IndexOf(enumItem)
                        };
                        newItems.Add(newItem);
                    }
                    else
                    {
                        // 对象已存在，更新属性值
                        var existingItem = localConfig.OrderPageButtonCustomSort.DragDropItems.First(item => item.Id == enumValue);
                        existingItem.Name = enumItem.GetDescription();
                    }
                }

                // 将新对象添加到原列表中
                localConfig.OrderPageButtonCustomSort.DragDropItems.AddRange(newItems);
                // The ids are rebuilt from the listed enum values as long, so the filter that
                // follows removes any stored item whose Id is not among them, including None and
                // OrderPageFreeRange.
                enumIds = enumList.Select(e => (long)e).ToList();
                //过滤掉最新罗列的项目中不存在的项目
                localConfig.OrderPageButtonCustomSort.DragDropItems = localConfig.OrderPageButtonCustomSort.DragDropItems.Where(item => enumIds.Contains(item.Id)).ToList();
                dragDropItemList.Clear();
                // The render list is filled only after the filter, so it never shows a dropped
                // item.
                dragDropItemList.AddRange(localConfig.OrderPageButtonCustomSort.DragDropItems);
                await Task.CompletedTask;
            });
        }
        #endregion

        #region 拖拽选择排序
        // 拖动排序事件
        private async Task OnSortChanged(SortableEvent @event)
        {
            // list is the config list itself, so the move below changes the config in place. The
            // event indices match positions in this list because the rendered items come from
            // dragDropItemList, which mirrors it.
            var list = localConfig.OrderPageButtonCustomSort.DragDropItems;
            int oldIndex = @event.OldIndex;
            int newIndex = @event.NewIndex;

            // 移动列表项，更新列表
            var movedItem = list[oldIndex];
            list.RemoveAt(oldIndex);
            // Example: [A,B,C,D] with OldIndex 3 and NewIndex 1 becomes [A,B,C] after the removal
            // and [A,D,B,C] after the insert.
            list.Insert(newIndex, movedItem);

            // 更新每个选项的排序索引
            for (int i = 0; i < list.Count; i++)
            {
                // SortIndex is renumbered from 1 in list order, so in the example above A, D, B
                // and C get 1 to 4.
                list[i].SortIndex = i + 1;
            }

            localConfig.OrderPageButtonCustomSort.DragDropItems = list;
            dragDropItemList.Clear();
            // Refilling the render list lets the next render match the order that SortableList has
            // already shown after the drop.
            dragDropItemList.AddRange(list);
            await Task.CompletedTask;
        }

        /// <summary>
        /// 置顶
        /// </summary>
        /// <param name="context"></param>
        private void MoveToTop(DragDropItemVModel context)
        {
            // Items are matched by Name, not Id. Every other item is numbered from 1 in its
            // current order and the matched item gets 0. The stable OrderBy then moves it to the
            // front without changing the order of the rest. Example: pinning C in [A,B,C] gives
            // A=1, B=2, C=0 and then [C,A,B].
            int newIndex = 1;

            foreach (var item in localConfig.OrderPageButtonCustomSort.DragDropItems)
            {
                if (item.Name != context.Name)
                {
                    item.SortIndex = newIndex;
                    newIndex++;
                }
                else
                {
                    // 设置指定项的 SortIndex 为 0
                    item.SortIndex = 0;
                }
            }
            // OrderBy returns a new list, so the config property is reassigned here and the render
            // list is refilled from it.
            localConfig.OrderPageButtonCustomSort.DragDropItems = localConfig.OrderPageButtonCustomSort.DragDropItems.OrderBy(x => x.SortIndex).ToList();
            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.OrderPageButtonCustomSort.DragDropItems);
        }
        #endregion

        #region 保存
        /// <summary>
        /// 关闭
        /// </summary>
        private async Task OnCancel()
        {
            // Closes the dialog with DialogResult.No and does not undo changes already made to
            // localConfig.
            await Close(DialogResult.No);
        }

        /// <summary>
        /// 保存
        /// </summary>
        private async Task Save()
        {
            // Saving leaves the dialog open. The info message appears only after
            // SavePosConfigAsync has completed without throwing.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                PosConfigService service = new PosConfigService();
                // The string array names the two properties edited in this dialog, which are the
                // parts of localConfig this call is given to save for the device serial returned
                // by WindowsHelper.GetDeviceSn().
                await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new string[] { "OrderPageButtonCustomSort", "OrderPageButtonCustomSortMode" });
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }
        #endregion

        #region 页面布局
        /// <summary>
        /// The tree is built by hand. Sequence numbers are fixed per call site and must stay unique
        /// and unchanged; the ones inside the item loop repeat for each item, and Blazor allows
        /// that. The layout has a header with a close icon, a body with mode tabs, a preview and
        /// the sortable list, and a footer with Cancel and Save.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal sort-modal");
            builder.AddAttribute(2, "data-flag", "OrderPageButtonCustomSortDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            // Raw markup strings are not processed further, so the scope attribute is written into
            // each tag by hand.
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>点单页按钮自定义排序</div> ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The close icon runs the same OnCancel as the Cancel button in the footer.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, " ");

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
            // A tab is marked selected only when the mode is 0 or 1; any other value leaves both
            // tabs unselected and shows no preview.
            builder.AddAttribute(30, "class", "b-setting-mode-tabs__item " + (localConfig.OrderPageButtonCustomSortMode == 0 ? "selected" : ""));
            // Clicking a tab sets the mode on localConfig directly; the event callback causes a
            // re-render, which swaps the preview below.
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => localConfig.OrderPageButtonCustomSortMode = 0));
            builder.AddAttribute(32, CssScope);
            builder.AddContent(33, "展开模式");
            builder.CloseElement();
            builder.AddMarkupContent(34, " ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "b-setting-mode-tabs__item " + (localConfig.OrderPageButtonCustomSortMode == 1 ? "selected" : ""));
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => localConfig.OrderPageButtonCustomSortMode = 1));
            builder.AddAttribute(38, CssScope);
            builder.AddContent(39, "滑动模式");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, " ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "b-setting-modes-layout__preview__body");
            builder.AddAttribute(43, CssScope);
            // Only the preview for the current mode is rendered, each with its own sequence
            // number.
            if (localConfig.OrderPageButtonCustomSortMode == 0)
            {
                builder.AddMarkupContent(44,
                    $"<div class=\"b-setting-mode-preview\" {CssScope}>" +
                    $"<div class=\"b-setting-mode-preview__title\" {CssScope}><label {CssScope}>展开模式：</label> " +
                    $"<span {CssScope}>操作栏按钮过多时，点击“更多操作”查看</span></div> " +
                    $"<div class=\"b-setting-mode-preview__content\" {CssScope}><img class=\"b-setting-mode-preview__image\" src=\"/images/setting/order_page_btn_sort_expand.png\" {CssScope}></div></div>");
            }
            else if (localConfig.OrderPageButtonCustomSortMode == 1)
            {
                builder.AddMarkupContent(45,
                    $"<div class=\"b-setting-mode-preview\" {CssScope}>" +
                    $"<div class=\"b-setting-mode-preview__title\" {CssScope}><label {CssScope}>滑动模式：</label> " +
                    $"<span {CssScope}>操作栏按钮过多时，通过上下滑动查看</span></div> " +
                    $"<div class=\"b-setting-mode-preview__content\" {CssScope}><img class=\"b-setting-mode-preview__image\" src=\"/images/setting/order_page_btn_sort_scroll.png\" {CssScope}></div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, " ");

            // 排序列表
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "b-setting-modes-layout__form");
            builder.AddAttribute(49, CssScope);
            builder.AddMarkupContent(50,
                $"<div class=\"b-setting-modes-layout__form__header\" {CssScope}><div class=\"b-setting-modes-layout__form__title\" {CssScope}>" +
                "可[点击名称上下拖拽]或[置顶]，调整点单页按钮排序" +
                "</div></div> ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "b-setting-modes-layout__form__body");
            builder.AddAttribute(53, CssScope);
            builder.OpenComponent<SortableList>(54);
            builder.AddComponentParameter(55, "Class", "b-setting-drop j-mouse-y-scroll");
            builder.AddComponentParameter(56, "Option", _option);
            // OnUpdate is called with the old and new index after a drop within the list;
            // OnSortChanged turns that into the same move on the config list.
            builder.AddComponentParameter(57, "OnUpdate", new Func<SortableEvent, Task>(OnSortChanged));
            builder.AddAttribute(58, "ChildContent", (RenderFragment)(listBuilder =>
            {
                listBuilder.OpenElement(59, "div");
                listBuilder.AddAttribute(60, "class", "b-setting-drop__list");
                listBuilder.AddAttribute(61, CssScope);
                // Items are rendered in the order of dragDropItemList, and this order is the one
                // that the drag indices and SortIndex values refer to.
                foreach (var context in dragDropItemList)
                {
                    listBuilder.OpenElement(62, "div");
                    listBuilder.AddAttribute(63, "class", "b-setting-drop__item");
                    listBuilder.AddAttribute(64, CssScope);
                    listBuilder.OpenElement(65, "div");
                    listBuilder.AddAttribute(66, "class", "b-setting-drop__label drag-handle");
                    listBuilder.AddAttribute(67, CssScope);
                    listBuilder.AddMarkupContent(68, $"<i class=\"b-setting-drop__icon iconfont icon-drop\" {CssScope}></i> ");
                    listBuilder.OpenElement(69, "span");
                    listBuilder.AddAttribute(70, CssScope);
                    listBuilder.AddContent(71, context.Name);
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();
                    listBuilder.AddMarkupContent(72, " ");
                    listBuilder.OpenElement(73, "div");
                    listBuilder.AddAttribute(74, "class", "b-setting-drop__actions");
                    listBuilder.AddAttribute(75, CssScope);
                    // Items whose Id is 2, 3, 4 or 23 get no show/hide button, so their IsShow
                    // cannot be changed in this dialog and stays as loaded (true for newly created
                    // items).
                    if (context.Id != 2 && context.Id != 3 && context.Id != 4 && context.Id != 23)
                    {
                        // 显示/隐藏
                        listBuilder.OpenElement(76, "button");
                        listBuilder.AddAttribute(77, "class", "b-setting-drop__action-btn");
                        // context is the shared item object, so toggling IsShow changes the config
                        // entry directly and the icon changes on the re-render that follows.
                        listBuilder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => context.IsShow = !context.IsShow));
                        listBuilder.AddAttribute(79, CssScope);
                        listBuilder.OpenElement(80, "i");
                        listBuilder.AddAttribute(81, "class", "iconfont " + (context.IsShow ? "icon-show" : "icon-hide"));
                        listBuilder.AddAttribute(82, CssScope);
                        listBuilder.CloseElement();
                        listBuilder.CloseElement();
                    }
                    // 置顶
                    listBuilder.OpenElement(83, "button");
                    listBuilder.AddAttribute(84, "class", "b-setting-drop__action-btn");
                    listBuilder.AddAttribute(85, CssScope);
                    listBuilder.OpenElement(86, "i");
                    listBuilder.AddAttribute(87, "class", "iconfont icon-top");
                    // The pin handler is attached to the icon element inside the button, not to
                    // the button itself.
                    listBuilder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveToTop(context)));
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
            builder.AddMarkupContent(90, " ");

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
            builder.AddContent(101, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(102, " ");
            builder.OpenElement(103, "button");
            builder.AddAttribute(104, "class", "m-modal__btn m-modal__btn--primary");
            // Save writes the current config but does not close the dialog; the user closes it
            // with Cancel or the close icon.
            builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(106, CssScope);
            builder.AddContent(107, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion
    }
}
