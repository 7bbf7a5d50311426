/*
 * Renders the order page's row of dish function buttons and reports each click to the parent
 * through OnFuncClick. The order and visibility of the buttons come from the device's local
 * config, and a display callback supplies each button's name and enabled state. In sort mode 1
 * every button goes into a vertically paged scroll list. In any other mode the buttons sit in a
 * fixed strip, and those past a slot count go into a "更多" popover. In LeftToRight mode the slot
 * count is measured in the browser after the first visible render, and the buttons are then split
 * again and re-rendered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.POS.Components.DallalinPopover;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 点餐老台桌前台功能区
    /// </summary>
    public class RestaurantOrderDishFuncComp : BaseComponent, IDisposable
    {
        #region global
        public PosLocalConfigVModel localConfig = null!;

        private DallalinPopover moreFuncComp = null!;

        /// <summary>
        /// Starts as every enum value except 功能顺序. InitFuncSelfSetting replaces it with the
        /// configured, ordered, visible subset.
        /// </summary>
        private List<RestaurantOrderDishFuncType> allFuncTypeItems = Enum.GetValues<RestaurantOrderDishFuncType>().Where(t => t != RestaurantOrderDishFuncType.功能顺序).ToList();

        private Dictionary<RestaurantOrderDishFuncType, OrderDishFuncDisplayVModel> funcDisplayMap = new();

        private List<RestaurantOrderDishFuncType> showFuncTypeItems = new();

        private List<RestaurantOrderDishFuncType> moreFuncTypeItems = new();

        /// <summary>
        /// Guard so the JS measurement and re-split run at most once per component instance.
        /// </summary>
        private bool isInitItemCount = false;

        /// <summary>
        /// Number of buttons kept in the fixed strip. It stays 8 until the browser measurement
        /// overwrites it.
        /// </summary>
        private int mostShowCount = 8;

        /// <summary>
        /// A snowflake id in base 62. It makes the fixed strip's DOM id unique per instance, so the
        /// JS lookup finds this component's element.
        /// </summary>
        private string Id = CommonUtil.ConvertTo62(SnowFlakeUtil.GetId());

        #endregion

        #region event

        [Parameter] public bool IsVisible { get; set; }

        [Parameter] public EventCallback<RestaurantOrderDishFuncType> OnFuncClick { get; set; }

        [Parameter] public Func<List<RestaurantOrderDishFuncType>, Dictionary<RestaurantOrderDishFuncType, OrderDishFuncDisplayVModel>> GetFuncDisplayInfo { get; set; } = null!;

        public void Dispose()
        {

        }

        #endregion

        #region lifecycle

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Measures only while visible, because a hidden component renders no element for the
            // JS call to find.
            if (!isInitItemCount && IsVisible && localConfig.OrderPageButtonCustomSortMode == (int)OrderPageFunctionSortMode.LeftToRight)
            {
                // Passes the fixed strip's element id, which is built the same way in
                // BuildFixedFuncArea.
                var cnt = await JSRuntime.InvokeAsync<float>("getVisibleItemCount", $"func-fixed-{Id}", 2.5f, 0.375f);
                // The float is truncated. For example, 6.8 becomes 6, and the decrement below
                // makes it 5.
                mostShowCount = (int)cnt;

                mostShowCount--;

                // Rebuilds the show/more split with the measured count. With 12 configured buttons
                // and a count of 5, five are shown and seven move to the popover.
                InitFuncSelfSetting();

                isInitItemCount = true;

                // Needed because the split changed after rendering, and nothing else would trigger
                // a re-render.
                StateHasChanged();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(() =>
            {
                InitFuncSelfSetting();

                // Runs after InitFuncSelfSetting so the display map is built for the configured
                // button list.
                funcDisplayMap = GetFuncDisplayInfo.Invoke(allFuncTypeItems);

                return Task.CompletedTask;
            });
        }


        private void InitFuncSelfSetting()
        {
            // The config is re-read from the cache for this device's serial number each time, so a
            // second call picks up the current settings.
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());

            var allFuncIds = Enum.GetValues<RestaurantOrderDishFuncType>().Where(t => t != RestaurantOrderDishFuncType.功能顺序).Cast<Enum>().ToList();
            // Merges the saved custom sort with the full set of function ids, excluding 功能顺序, and
            // stores the merged result back on the config object.
            TableCardInformationVModel newSetting = PosLocalConfigVModel.InitLocalConfig(localConfig.OrderPageButtonCustomSort, allFuncIds);

            localConfig.OrderPageButtonCustomSort = newSetting;

            // Keeps only entries marked IsShow, ordered by SortIndex, and casts their Id back to
            // the enum. If the merged setting has no items, the list is empty.
            allFuncTypeItems = newSetting.DragDropItems?.Where(x => x.IsShow)
                                                        .OrderBy(x => x.SortIndex)
                                                        .Select(x => (RestaurantOrderDishFuncType)x.Id)
                                                        .ToList() ?? new List<RestaurantOrderDishFuncType>();

            if (localConfig.OrderPageButtonCustomSortMode == ((int)OrderPageFunctionSortMode.LeftToRight))
            {
                showFuncTypeItems = allFuncTypeItems.Take(mostShowCount).ToList();
                // Take and Skip over the same count partition the list, so every button lands in
                // exactly one of the two lists.
                moreFuncTypeItems = allFuncTypeItems.Skip(mostShowCount).ToList();
            }
            else
            {
                // Outside LeftToRight mode nothing goes to the popover list, and moreFuncTypeItems
                // is not reassigned here.
                showFuncTypeItems = allFuncTypeItems;
            }
        }

        /// <summary>
        /// Rebuilds the name and enabled state for the current button list and redraws. The split
        /// between shown and popover buttons is left as it is.
        /// </summary>
        internal void Refresh()
        {
            funcDisplayMap = GetFuncDisplayInfo.Invoke(allFuncTypeItems);
            StateHasChanged();
        }

        #endregion

        #region Event
        /// <summary>
        /// Click handler for popover entries. It hides the popover first and then forwards the
        /// chosen function to the parent.
        /// </summary>
        async Task MoreFuncClick(RestaurantOrderDishFuncType funcType)
        {
            await Invoke(async () =>
            {
                await moreFuncComp?.OnDisplay(false);
                await OnFuncClick.InvokeAsync(funcType);
            });
        }

        #endregion

        #region render

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!IsVisible)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "func-comp");
            builder.AddAttribute(2, "data-flag", "RestaurantOrderDishFuncComp");

            // The mode value 1 selects the paged scroll list. Every other value uses the fixed
            // strip with overflow.
            if (localConfig.OrderPageButtonCustomSortMode == 1)
            {
                BuildScrollFuncArea(builder);
            }
            else
            {
                BuildFixedFuncArea(builder);
            }

            builder.CloseElement();
        }

        private void BuildScrollFuncArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "func-scroll");

            // The pager is created only when there are buttons, but the outer func-scroll div is
            // always emitted.
            if (!IEnumerableExtend.IsNullOrEmpty(showFuncTypeItems))
            {
                builder.OpenComponent<AutoPagerComp>(12);
                // Matches the item class that BuildFuncItem writes, so the pager can find the
                // buttons.
                builder.AddComponentParameter(13, "ItemClassName", "shortcut__item");
                builder.AddComponentParameter(14, "Direction", DirectionType.vertical);
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(pager =>
                {
                    pager.OpenComponent<AutoPagerScrollContainerComp>(0);
                    pager.AddComponentParameter(1, "ClassName", "b-shortcut shortcut j-mouse-y-scroll");
                    pager.AddAttribute(2, "ChildContent", (RenderFragment)(container =>
                    {
                        // In this layout every entry of showFuncTypeItems goes into the scroll
                        // container.
                        foreach (var funcItem in showFuncTypeItems)
                        {
                            BuildFuncItem(container, 0, funcItem, t => OnFuncClick.InvokeAsync(t));
                        }
                    }));
                    pager.CloseComponent();

                    pager.OpenElement(3, "div");
                    pager.AddAttribute(4, "class", "func-pagination");

                    pager.OpenComponent<AutoPagerPrevComp>(5);
                    pager.AddComponentParameter(6, "ClassName", "func-pagination__prev");
                    pager.AddAttribute(7, "ChildContent", (RenderFragment)(prev => prev.AddMarkupContent(0, "<i class=\"iconfont icon-d-arrow-up\"></i>")));
                    pager.CloseComponent();

                    pager.OpenComponent<AutoPagerNextComp>(8);
                    pager.AddComponentParameter(9, "ClassName", "func-pagination__next");
                    pager.AddAttribute(10, "ChildContent", (RenderFragment)(next => next.AddMarkupContent(0, "<i class=\"iconfont icon-d-arrow-down\"></i>")));
                    pager.CloseComponent();

                    pager.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private void BuildFixedFuncArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "func-fixed");
            // This is the element id that OnAfterRenderAsync passes to getVisibleItemCount.
            builder.AddAttribute(22, "id", $"func-fixed-{Id}");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "b-shortcut shortcut");
            foreach (var funcItem in showFuncTypeItems)
            {
                BuildFuncItem(builder, 25, funcItem, t => OnFuncClick.InvokeAsync(t));
            }
            builder.CloseElement();

            // The popover is added only when some buttons overflow the fixed strip.
            if (!IEnumerableExtend.IsNullOrEmpty(moreFuncTypeItems))
            {
                builder.OpenComponent<DallalinPopover>(26);
                builder.AddComponentParameter(27, "HideParentNode", true);
                builder.AddAttribute(28, "ChildContent", (RenderFragment)(popover =>
                {
                    popover.OpenComponent<DallalinPopoverTag>(0);
                    popover.AddComponentParameter(1, "ClassName", "func-more");
                    // Clicking the "更多" tag itself sends 功能顺序, the enum value kept out of both
                    // button lists, so the parent can tell it apart from a button click.
                    popover.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create(this, () => OnFuncClick.InvokeAsync(RestaurantOrderDishFuncType.功能顺序)));
                    popover.AddAttribute(3, "ChildContent", (RenderFragment)(tag => tag.AddMarkupContent(0, "<span>更多</span> <i class=\"iconfont icon-d-arrow-down\"></i>")));
                    popover.CloseComponent();

                    popover.OpenComponent<DallalinPopoverContent>(4);
                    popover.AddComponentParameter(5, "ClassName", "func-more-popover");
                    popover.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(0, "div");
                        content.AddAttribute(1, "class", "func-more-popover__content");
                        content.OpenElement(2, "div");
                        content.AddAttribute(3, "class", "b-shortcut shortcut");
                        foreach (var funcItem in moreFuncTypeItems)
                        {
                            // Popover entries use MoreFuncClick, so the popover is hidden before
                            // the parent handles the click.
                            BuildFuncItem(content, 4, funcItem, MoreFuncClick);
                        }
                        content.CloseElement();
                        content.CloseElement();
                    }));
                    popover.CloseComponent();
                }));
                // Stores the popover instance so MoreFuncClick can call OnDisplay on it.
                builder.AddComponentReferenceCapture(29, value => moreFuncComp = (DallalinPopover)value);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private void BuildFuncItem(RenderTreeBuilder builder, int sequence, RestaurantOrderDishFuncType funcItem, Func<RestaurantOrderDishFuncType, Task> onClick)
        {
            // Skips functions that have no display entry or a blank name, so those buttons are not
            // rendered.
            funcDisplayMap.TryGetValue(funcItem, out var display);
            if (display == null || StringExtend.IsNullOrWhiteSpace(display.Name))
            {
                return;
            }

            // A region gives each call its own sequence space, so the fixed numbers 0 to 4 below
            // don't clash between loop iterations or callers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // Disabled buttons get the disabled class and no onclick handler, so clicking them
            // does nothing.
            if (display.Enabled)
            {
                builder.AddAttribute(1, "class", "b-shortcut__item shortcut__item");
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onClick(funcItem)));
            }
            else
            {
                builder.AddAttribute(3, "class", "b-shortcut__item shortcut__item disabled");
            }
            builder.AddContent(4, display.Name);
            builder.CloseElement();
            builder.CloseRegion();
        }

        #endregion
    }
}
