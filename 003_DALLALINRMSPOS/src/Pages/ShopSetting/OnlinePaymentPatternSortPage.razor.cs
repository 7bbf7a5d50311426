/*
 * Shows the shop's payment methods as a drag-sortable list, lets the user reorder them by dragging
 * or pinning one to the top, and saves the resulting order through PaymentPatternService. On init,
 * LoadInitialData copies the cached payment types, minus those with PaymentPatternType 200, into
 * paymentPatterns sorted by SortIndex. It then mirrors that list into dragDropItemList, which is
 * what BuildRenderTree iterates. OnSortChanged and MoveToTop both rewrite SortIndex on the shared
 * BiPaymentPatternInfo objects, then refill dragDropItemList from paymentPatterns so the two lists
 * stay in the same order. Save sends paymentPatterns as it stands, so any unsaved reordering is
 * lost if the page is left.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Pay;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    /// <summary>
    /// 设置 - 排序
    /// </summary>
    public class OnlinePaymentPatternSortPage : BaseComponent
    {
        #region Best Props

        /// <summary>
        /// Added as a bare attribute on every element so that styles scoped with this attribute
        /// selector apply to this page's markup.
        /// </summary>
        private const string ScopeId = "b-i7t6red8gl";

        private List<BiPaymentPatternInfo> paymentPatterns = new();
        /// <summary>
        /// Readonly, so it is refilled in place with Clear and AddRange rather than reassigned; its
        /// order must match paymentPatterns, because drag indices are applied to paymentPatterns.
        /// </summary>
        public readonly List<BiPaymentPatternInfo> dragDropItemList = new();

        #endregion

        #region 生命周期

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await LoadInitialData();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        #endregion

        #region 业务逻辑

        /// <summary>
        /// 加载支付方式数据
        /// </summary>
        private async Task LoadInitialData()
        {
            await InvokeInLoading(async () =>
            {
                // 加载所有支付方式
                this.paymentPatterns = DataCache.Instance.PaymentTypes
                    .Where(t => t.PaymentPatternType != 200)
                    .OrderBy(x => x.SortIndex)
                    .ToList();

                // 初始化拖拽列表
                dragDropItemList.Clear();
                dragDropItemList.AddRange(this.paymentPatterns.OrderBy(x => x.SortIndex).ToList());

                await Task.CompletedTask;
            }, "加载中，请稍候...", null, null, 200);
        }

        /// <summary>
        /// 拖拽排序改变事件处理
        /// </summary>
        /// <param name="event">拖拽事件参数</param>
        private async Task OnSortChanged(SortableEvent @event)
        {
            // 拖拽排序
            var list = this.paymentPatterns;
            var oldIndex = @event.OldIndex;
            var newIndex = @event.NewIndex;
            // OldIndex and NewIndex are positions in the rendered list, which is dragDropItemList;
            // they index paymentPatterns correctly only because both lists hold the same order.
            // Example: A,B,C,D with old 3 and new 1 removes D to give A,B,C, then inserts it to
            // give A,D,B,C.
            var item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);

            // 重排序号，支付方式orderIndex从1开始
            int orderIndex = 1;
            foreach (var pattern in list)
            {
                // Renumbers every item by position, so after the example above A=1, D=2, B=3, C=4.
                pattern.SortIndex = orderIndex;
                orderIndex++;
            }

            // 刷新列表
            this.paymentPatterns = list;
            dragDropItemList.Clear();
            dragDropItemList.AddRange(this.paymentPatterns);
            await Task.CompletedTask;
        }

        /// <summary>
        /// 置顶支付方式
        /// </summary>
        private async Task MoveToTop(BiPaymentPatternInfo context)
        {
            // 重新排序，将选中的支付方式设置为最前
            int currentIndex = 1;
            foreach (var pattern in this.paymentPatterns)
            {
                // Items are matched by PaymentPatternId rather than by reference. The chosen one
                // gets 0 and the rest get 1, 2, … in their current order, so the sort below puts
                // it first and keeps the others' relative order. Example: A,B,C with C pinned
                // gives C=0, A=1, B=2, which sorts to C,A,B.
                if (pattern.PaymentPatternId != context.PaymentPatternId)
                {
                    pattern.SortIndex = currentIndex;
                    currentIndex++;
                }
                else
                {
                    pattern.SortIndex = 0;
                }
            }

            // 重新排序并刷新列表
            this.paymentPatterns = this.paymentPatterns.OrderBy(x => x.SortIndex).ToList();
            dragDropItemList.Clear();
            dragDropItemList.AddRange(this.paymentPatterns);

            await Task.CompletedTask;
        }

        /// <summary>
        /// 拖拽配置选项
        /// </summary>
        private readonly SortableOption _option = new SortableOption
        {
            RootSelector = ".b-setting-drop__list",
            Handle = ".drag-handle"
        };

        /// <summary>
        /// 保存排序
        /// </summary>
        private async Task Save()
        {
            // The save and the success message run inside InvokeInLoading, so the message only
            // appears after SavePaymentPatternAsync has completed without throwing.
            await InvokeInLoading(async () =>
            {
                var service = new PaymentPatternService();
                // Sends the full list with the SortIndex values set by the latest drag or pin.
                await service.SavePaymentPatternAsync(new PaymentPatternParamModel()
                {
                    Patterns = this.paymentPatterns,
                    UpdateProperties = new string[0]
                });
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "加载中，请稍候...", null, null, 0);
        }

        #endregion

        #region 界面

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "OnlinePaymentPatternSortPage");
            builder.AddAttribute(3, ScopeId);

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "b-setting-panel__body");
            builder.AddAttribute(6, ScopeId);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-setting-category pay-sort-category");
            builder.AddAttribute(9, ScopeId);
            builder.AddMarkupContent(10, $"<div class=\"pay-sort-category__title\" {ScopeId}>\r\n                可「点击名称上下拖拽」或「置顶」，调整点单页按钮排序\r\n            </div>\r\n            ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "b-setting-category__content pay-sort-category__content");
            builder.AddAttribute(13, ScopeId);

            // Dragging is wired through OnUpdate to OnSortChanged. _option limits the sortable
            // root to the inner div with class b-setting-drop__list, and limits the drag handle to
            // the label div with class drag-handle, so the pin button does not start a drag.
            builder.OpenComponent<SortableList>(14);
            builder.AddComponentParameter(15, "Class", "b-setting-drop j-mouse-y-scroll");
            builder.AddComponentParameter(16, "Option", _option);
            builder.AddComponentParameter(17, "OnUpdate", (Func<SortableEvent, Task>)OnSortChanged);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(listBuilder =>
            {
                listBuilder.OpenElement(19, "div");
                listBuilder.AddAttribute(20, "class", "b-setting-drop__list drop-list");
                listBuilder.AddAttribute(21, ScopeId);

                // Each item reuses the same sequence numbers 22–42 and has no key, so Blazor
                // matches rows by position when the list is re-rendered. The foreach variable is
                // fresh per iteration, so each pin button's lambda refers to its own row.
                foreach (var context in dragDropItemList)
                {
                    listBuilder.OpenElement(22, "div");
                    listBuilder.AddAttribute(23, "class", "b-setting-drop__item drop-list__item");
                    listBuilder.AddAttribute(24, ScopeId);

                    listBuilder.OpenElement(25, "div");
                    listBuilder.AddAttribute(26, "class", "b-setting-drop__label drag-handle");
                    listBuilder.AddAttribute(27, ScopeId);
                    listBuilder.AddMarkupContent(28, $"<i class=\"b-setting-drop__icon iconfont icon-drop\" {ScopeId}></i>\r\n                                    ");
                    listBuilder.OpenElement(29, "span");
                    listBuilder.AddAttribute(30, ScopeId);
                    listBuilder.AddContent(31, context.PaymentPatternName);
                    listBuilder.CloseElement();
                    listBuilder.CloseElement();

                    listBuilder.AddMarkupContent(32, "\r\n                                ");

                    listBuilder.OpenElement(33, "div");
                    listBuilder.AddAttribute(34, "class", "b-setting-drop__actions");
                    listBuilder.AddAttribute(35, ScopeId);
                    listBuilder.OpenElement(36, "button");
                    listBuilder.AddAttribute(37, "class", "b-setting-drop__action-btn");
                    listBuilder.AddAttribute(38, ScopeId);
                    listBuilder.OpenElement(39, "i");
                    listBuilder.AddAttribute(40, "class", "iconfont icon-top");
                    // Created with this component as receiver, so after MoveToTop finishes the
                    // page re-renders from the refilled dragDropItemList.
                    listBuilder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveToTop(context)));
                    listBuilder.AddAttribute(42, ScopeId);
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

            builder.AddMarkupContent(43, "\r\n    ");

            builder.OpenElement(44, "section");
            builder.AddAttribute(45, "class", "b-setting-panel__footer");
            builder.AddAttribute(46, ScopeId);
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
            // Save runs inside the click's EventCallback.
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(50, ScopeId);
            builder.AddMarkupContent(51, "保存");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
