/*
 * Renders the settle page's function buttons and reports each click to the parent through
 * OnFuncClick. The button list and its order come from the device's local config, read in
 * InitFuncSelfSetting. The parent-supplied GetFuncDisplayInfo gives each button's name and enabled
 * state. When CheckoutPageButtonCustomSortMode is 1, all buttons go in a vertical pager with up
 * and down arrows. In mode 0, a fixed area shows the first mostShowCount buttons and puts the rest
 * in a "more" popover, and mostShowCount is re-measured once by JavaScript after the first visible
 * render. Other mode values give the fixed area with every button and no popover.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.DallalinPopover;
using DALLALIN.RMS.POS.Cores.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class RestaurantSettleFuncComp : BaseComponent
    {
        private const string CssScope = "b-kyvqzpcvhf";

        /// <summary>
        /// Starts as every enum value except None, so the first display-map lookup covers all
        /// types; InitFuncSelfSetting then replaces it with the configured, visible, sorted subset.
        /// </summary>
        private List<RestaurantSettleFuncType> allFuncTypeItems = [.. Enum.GetValues<RestaurantSettleFuncType>().Where(t => t != RestaurantSettleFuncType.None)];
        private Dictionary<RestaurantSettleFuncType, OrderDishFuncDisplayVModel> funcDisplayMap = [];
        private List<RestaurantSettleFuncType> showFuncTypeItems = [];
        private List<RestaurantSettleFuncType> moreFuncTypeItems = [];
        private DallalinPopover moreFuncComp;
        /// <summary>
        /// Used for the split in mode 0 until the JavaScript measurement replaces it, so the first
        /// visible render shows up to 8 buttons.
        /// </summary>
        private int mostShowCount = 8;
        /// <summary>
        /// A snowflake id in base 62, used in the fixed container's DOM id so that the JavaScript
        /// measurement finds this instance's element.
        /// </summary>
        private string Id { get; set; } = CommonUtil.ConvertTo62(SnowFlakeUtil.GetId());
        private PosLocalConfigVModel localConfig;

        [Parameter]
        public bool IsVisible { get; set; }

        [Parameter]
        public EventCallback<RestaurantSettleFuncType> OnFuncClick { get; set; }
        [Parameter]
        public Func<List<RestaurantSettleFuncType>, Dictionary<RestaurantSettleFuncType, OrderDishFuncDisplayVModel>> GetFuncDisplayInfo { get; set; }

        /// <summary>
        /// Set only after a render where IsVisible was true, because the measured element is not
        /// rendered while hidden; this keeps the measurement to once per instance.
        /// </summary>
        bool isInitItemCount = false;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (!isInitItemCount && IsVisible && localConfig.CheckoutPageButtonCustomSortMode == 0)
            {
                // The element id matches the one written in BuildRenderTree's fixed branch, so
                // this call must run after that markup exists.
                float value = await JSRuntime.InvokeAsync<float>("getVisibleItemCount", "func-fixed-" + Id, 2.5, 0.375);

                // The cast truncates. For example, 6.8 becomes 6, and one slot is then held back
                // for the "more" button, leaving 5 shown buttons. A result below 1 makes the count
                // negative, so Take yields nothing and Skip moves every button into the popover.
                mostShowCount = (int)value;

                //预留一个按钮用于显示更多
                mostShowCount--;

                // Re-runs the split with the measured count; the config is also read again from
                // the cache here.
                InitFuncSelfSetting();

                isInitItemCount = true;

                // Needed because changes made in OnAfterRenderAsync do not trigger a render on
                // their own.
                StateHasChanged();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await Invoke(() =>
            {
                InitFuncSelfSetting();
                // Must follow InitFuncSelfSetting so that the display map is requested for the
                // configured item list rather than the full enum list.
                this.funcDisplayMap = this.GetFuncDisplayInfo.Invoke(allFuncTypeItems);

                return Task.CompletedTask;
            });
        }

        void InitFuncSelfSetting()
        {
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            List<Enum> enums = Enum.GetValues<RestaurantSettleFuncType>().Where(t => t != RestaurantSettleFuncType.None).Cast<Enum>().ToList();
            // Merges the stored custom sort with the current enum values, and the result is
            // written back onto the cached config object.
            var config = PosLocalConfigVModel.InitLocalConfig(localConfig.CheckoutPageButtonCustomSort, enums);

            localConfig.CheckoutPageButtonCustomSort = config;
            // Keeps only items marked IsShow, ordered by SortIndex, and casts each Id back to the
            // enum. A null DragDropItems gives an empty list.
            allFuncTypeItems = config.DragDropItems?.Where(x => x.IsShow)?.OrderBy(x => x.SortIndex)?.Select(x => (RestaurantSettleFuncType)x.Id)?.ToList() ?? [];

            if (localConfig.CheckoutPageButtonCustomSortMode == 0)
            {
                // Splits the ordered list at mostShowCount. With 12 items and a count of 5, items
                // 1–5 are shown inline and items 6–12 go in the popover.
                showFuncTypeItems = [.. allFuncTypeItems.Take(mostShowCount)];
                moreFuncTypeItems = [.. allFuncTypeItems.Skip(mostShowCount)];
            }
            else
            {
                // moreFuncTypeItems is not rebuilt here, so outside mode 0 it keeps whatever it
                // held before.
                this.showFuncTypeItems = allFuncTypeItems;
            }
        }

        internal void Refresh()
        {
            // Asks the parent again for names and enabled states of the current list, so button
            // labels and disabled styling update without re-reading the config.
            this.funcDisplayMap = this.GetFuncDisplayInfo.Invoke(allFuncTypeItems);

            StateHasChanged();
        }

        private async Task MoreFuncClick(RestaurantSettleFuncType funcType)
        {
            await Invoke(async () =>
            {
                // Closes the popover before forwarding the click, so it does not stay open over
                // whatever the parent does next. The null-conditional covers the case where the
                // popover reference was never captured.
                await moreFuncComp?.OnDisplay(false);
                await OnFuncClick.InvokeAsync(funcType);
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A hidden component renders nothing, which also means the fixed container is absent
            // for measurement.
            if (!IsVisible)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "func-comp");
            builder.AddAttribute(2, "data-flag", "RestaurantSettleFuncComp");
            builder.AddAttribute(3, CssScope);

            if (localConfig.CheckoutPageButtonCustomSortMode == 1)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "func-scroll");
                builder.AddAttribute(6, CssScope);

                if (!showFuncTypeItems.IsNullOrEmpty())
                {
                    builder.OpenComponent<AutoPagerComp>(7);
                    builder.AddComponentParameter(8, "ItemClassName", "shortcut__item");
                    builder.AddComponentParameter(9, "Direction", DirectionType.vertical);
                    // AutoPagerComp receives the scroll container and prev/next controls as child
                    // content, and ItemClassName names the class it uses to find items, matching
                    // the class RenderFuncItems puts on each button.
                    builder.AddAttribute(10, "ChildContent", (RenderFragment)(pager =>
                    {
                        pager.OpenComponent<AutoPagerScrollContainerComp>(11);
                        pager.AddComponentParameter(12, "ClassName", "b-shortcut shortcut j-mouse-y-scroll");
                        pager.AddAttribute(13, "ChildContent", (RenderFragment)(container =>
                            RenderFuncItems(container, showFuncTypeItems, funcItem => OnFuncClick.InvokeAsync(funcItem))));
                        pager.CloseComponent();
                        pager.AddMarkupContent(14, "\r\n");

                        pager.OpenElement(15, "div");
                        pager.AddAttribute(16, "class", "func-pagination");
                        pager.AddAttribute(17, CssScope);

                        pager.OpenComponent<AutoPagerPrevComp>(18);
                        pager.AddComponentParameter(19, "ClassName", "func-pagination__prev");
                        pager.AddAttribute(20, "ChildContent", (RenderFragment)(prev =>
                            prev.AddMarkupContent(21, "<i class=\"iconfont icon-d-arrow-up\" b-kyvqzpcvhf></i>")));
                        pager.CloseComponent();
                        pager.AddMarkupContent(22, "\r\n");

                        pager.OpenComponent<AutoPagerNextComp>(23);
                        pager.AddComponentParameter(24, "ClassName", "func-pagination__next");
                        pager.AddAttribute(25, "ChildContent", (RenderFragment)(next =>
                            next.AddMarkupContent(26, "<i class=\"iconfont icon-d-arrow-down\" b-kyvqzpcvhf></i>")));
                        pager.CloseComponent();

                        pager.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "func-fixed");
                builder.AddAttribute(32, "id", "func-fixed-" + Id);
                builder.AddAttribute(33, CssScope);

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "b-shortcut shortcut");
                builder.AddAttribute(36, CssScope);
                RenderFuncItems(builder, showFuncTypeItems, funcItem => OnFuncClick.InvokeAsync(funcItem));
                builder.CloseElement();

                // The popover is rendered only when the split left overflow items.
                if (!moreFuncTypeItems.IsNullOrEmpty())
                {
                    builder.OpenComponent<DallalinPopover>(40);
                    builder.AddComponentParameter(41, "HideParentNode", true);
                    builder.AddAttribute(42, "ChildContent", (RenderFragment)(popover =>
                    {
                        popover.OpenComponent<DallalinPopoverTag>(43);
                        popover.AddComponentParameter(44, "ClassName", "func-more");
                        // Clicking the "more" tag itself sends RestaurantSettleFuncType.None to
                        // the parent instead of a real function.
                        popover.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create(this, () => OnFuncClick.InvokeAsync(RestaurantSettleFuncType.None)));
                        popover.AddAttribute(46, "ChildContent", (RenderFragment)(tag =>
                            tag.AddMarkupContent(47, "<span b-kyvqzpcvhf>更多</span>\r\n<i class=\"iconfont icon-d-arrow-down\" b-kyvqzpcvhf></i>")));
                        popover.CloseComponent();
                        popover.AddMarkupContent(48, "\r\n");

                        popover.OpenComponent<DallalinPopoverContent>(49);
                        popover.AddComponentParameter(50, "ClassName", "func-more-popover");
                        popover.AddAttribute(51, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(52, "div");
                            content.AddAttribute(53, "class", "func-more-popover__content");
                            content.AddAttribute(54, CssScope);

                            content.OpenElement(55, "div");
                            content.AddAttribute(56, "class", "b-shortcut shortcut");
                            content.AddAttribute(57, CssScope);
                            // Popover items go through MoreFuncClick so the popover closes first;
                            // inline items call OnFuncClick directly.
                            RenderFuncItems(content, moreFuncTypeItems, MoreFuncClick);
                            content.CloseElement();

                            content.CloseElement();
                        }));
                        popover.CloseComponent();
                    }));
                    // Stores the popover instance so MoreFuncClick can hide it.
                    builder.AddComponentReferenceCapture(58, value => moreFuncComp = (DallalinPopover)value);
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void RenderFuncItems(RenderTreeBuilder builder, List<RestaurantSettleFuncType> items, Func<RestaurantSettleFuncType, Task> onClick)
        {
            foreach (var funcItem in items)
            {
                // A type with no entry in the display map, or with a blank name, produces no
                // element at all, so the list may render fewer buttons than items.
                funcDisplayMap.TryGetValue(funcItem, out var display);
                if (display == null || display.Name.IsNullOrWhiteSpace())
                {
                    continue;
                }

                builder.OpenElement(100, "div");
                // Disabled items get the extra "disabled" class and no onclick handler, so
                // clicking them does nothing.
                if (display.Enabled)
                {
                    builder.AddAttribute(101, "class", "b-shortcut__item shortcut__item");
                    builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onClick(funcItem)));
                }
                else
                {
                    builder.AddAttribute(103, "class", "b-shortcut__item shortcut__item disabled");
                }
                builder.AddAttribute(104, CssScope);
                builder.AddContent(105, display.Name);
                builder.CloseElement();
            }
        }
    }
}
