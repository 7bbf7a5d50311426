/*
 * Builds a dialog where the user reorders the checkout page buttons, shows or hides them, and
 * picks one of two display modes, then saves these to the POS config. On init, LoadInitialData
 * merges the saved item list in localConfig with the current RestaurantSettleFuncType values and
 * copies the result into dragDropItemList, which is the list the render tree draws. Dragging
 * (OnSortChanged) and the top button (MoveToTop) each rewrite the config list first and then
 * refill dragDropItemList from it. The config list is the one that gets saved. Save persists the
 * sort list and the mode, and Cancel closes with DialogResult.No.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

public class CheckoutPageButtonCustomSortDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added with no value to every element built here; the inline markup strings carry the same
    /// attribute literally, so both must change together or the scoped styles stop matching.
    /// </summary>
    private const string Scope = "b-a1gocf92ec";

    /// <summary>
    /// Every change in this dialog mutates this object in place, so a caller-supplied object
    /// carries the edits even if Save is never pressed. Members dereference it with the
    /// null-forgiving operator, so a null value fails at the first access.
    /// </summary>
    [Parameter]
    public PosLocalConfigVModel? localConfig { get; set; } = new PosLocalConfigVModel();
    /// <summary>
    /// Holds the same item objects as the config list, so toggling IsShow through the UI changes
    /// the config items directly; only the order has to be copied back after a change.
    /// </summary>
    public readonly List<DragDropItemVModel> dragDropItemList = [];

    /// <summary>
    /// RootSelector must match the class of the list div drawn in ChildContent. Handle limits
    /// dragging to the label, so pressing the action buttons does not start a drag.
    /// </summary>
    private readonly SortableOption _option = new()
    {
        RootSelector = ".b-setting-drop__list",
        Handle = ".drag-handle"
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadInitialData();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task LoadInitialData()
    {
        await InvokeInLoading(async () =>
        {
            // A config with no saved sort gets an empty list, so the merge below handles it like
            // any other saved list.
            if (localConfig!.CheckoutPageButtonCustomSort == null)
            {
                localConfig!.CheckoutPageButtonCustomSort = new TableCardInformationVModel();
                localConfig!.CheckoutPageButtonCustomSort.DragDropItems = [];
            }
            // Every enum value except None, in numeric order; an item added from it takes its
            // zero-based index here as its SortIndex.
            var enumList = ((RestaurantSettleFuncType[])Enum.GetValues(typeof(RestaurantSettleFuncType))).Where(t => t != RestaurantSettleFuncType.None).OrderBy(e => (int)e).ToList();
            var enumIds = localConfig!.CheckoutPageButtonCustomSort.DragDropItems.Select(item => item.Id).ToList();
            List<DragDropItemVModel> dragDropItemVModels = [];
            // Example: saved ids [3, 1] and enum values 1, 2, 3 give name refreshes for 3 and 1
            // and a new item for 2 with SortIndex 1, so the list becomes [3, 1, 2].
            foreach (var e in enumList.Where(t => t != RestaurantSettleFuncType.None))
            {
                var id = (int)e;
                if (!enumIds.Contains(id))
                    dragDropItemVModels.Add(new DragDropItemVModel
                    {
                        Id = id,
                        Name = e.GetDescription(),
                        IsShow = true,
                        SortIndex = enumList.IndexOf(e)
                    });
                else
                    localConfig!.CheckoutPageButtonCustomSort.DragDropItems.First(item => item.Id == id).Name = e.GetDescription();
            }
            // New values go after the saved ones, so a saved order is kept and newly added buttons
            // land at the end, shown by default.
            localConfig!.CheckoutPageButtonCustomSort.DragDropItems.AddRange(dragDropItemVModels);
            var enumIdsLatest = enumList.Select(e => (long)e).ToList();
            // Drops saved items whose Id matches no current enum value; the ids are compared as
            // long values.
            localConfig!.CheckoutPageButtonCustomSort.DragDropItems = localConfig!.CheckoutPageButtonCustomSort.DragDropItems.Where(item => enumIdsLatest.Contains(item.Id)).ToList();

            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig!.CheckoutPageButtonCustomSort.DragDropItems);

            await Task.CompletedTask;
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// OldIndex and NewIndex are used as positions in the config list, which lines up with the
    /// drawn list because both are refilled together after every change. Example: A, B, C, D with
    /// OldIndex 0 and NewIndex 2 becomes B, C, D after the removal, then B, C, A, D after the
    /// insert.
    /// </summary>
    private async Task OnSortChanged(SortableEvent @event)
    {
        var items = localConfig!.CheckoutPageButtonCustomSort.DragDropItems;
        var removedIndex = @event.OldIndex;
        var insertIndex = @event.NewIndex;
        var item = items[removedIndex];

        items.RemoveAt(removedIndex);
        items.Insert(insertIndex, item);

        // Renumbers from 1 in list order, so after a drag each SortIndex equals its position plus
        // one.
        var sortIndex = 1;
        foreach (var temp in items)
        {
            temp.SortIndex = sortIndex;
            sortIndex++;
        }

        localConfig!.CheckoutPageButtonCustomSort.DragDropItems = items;

        dragDropItemList.Clear();
        dragDropItemList.AddRange(items);
        // OnUpdate receives a plain Func delegate, and unlike an EventCallback it does not
        // re-render this component by itself, so the render is requested here.
        StateHasChanged();

        await Task.CompletedTask;
    }

    /// <summary>
    /// The item is matched by Name, not by Id, so every item with that name gets 0. Example: A, B,
    /// C with C topped sets A to 1, B to 2, C to 0, and the sort below yields C, A, B.
    /// </summary>
    private void MoveToTop(DragDropItemVModel context)
    {
        var sortIndex = 1;
        foreach (var item in localConfig!.CheckoutPageButtonCustomSort.DragDropItems)
        {
            if (item.Name != context.Name)
            {
                item.SortIndex = sortIndex;
                sortIndex++;
            }
            else
            {
                item.SortIndex = 0;
            }
        }

        // OrderBy is stable, so the other items keep their relative order behind the topped one.
        // No StateHasChanged is needed because this runs from an EventCallback, which re-renders
        // afterwards.
        localConfig!.CheckoutPageButtonCustomSort.DragDropItems = localConfig!.CheckoutPageButtonCustomSort.DragDropItems.OrderBy(x => x.SortIndex).ToList();

        dragDropItemList.Clear();
        dragDropItemList.AddRange(localConfig!.CheckoutPageButtonCustomSort.DragDropItems);
    }

    private async Task OnCancel()
    {
        // Closes without saving; edits already made to localConfig stay on that object.
        await Close(DialogResult.No);
    }

    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService service = new();
            // Only the two named properties are passed, with this device's serial number. The
            // dialog stays open after the success message.
            await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig!,
                nameof(localConfig.CheckoutPageButtonCustomSort),
                nameof(localConfig.CheckoutPageButtonCustomSortMode));
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "保存中...");
    }

    /// <summary>
    /// Each sequence number is fixed for its source position, which Blazor's diffing relies on. The
    /// per-item loop reuses 58 to 84 on every pass, which is allowed because the numbers identify
    /// code positions, not items.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Read once per render. The tab clicks only set the config value, and the re-render after
        // the EventCallback picks up the new mode. Any value other than 0 or 1 selects no tab and
        // leaves the preview body empty.
        var mode = localConfig!.CheckoutPageButtonCustomSortMode;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal sort-modal");
        builder.AddAttribute(2, "data-flag", "CheckoutPageButtonCustomSortDialog");
        builder.AddAttribute(3, Scope);

        // header
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, Scope);
        builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-a1gocf92ec>结账页按钮自定义排序</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(11, Scope);
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-a1gocf92ec></i>");
        builder.CloseElement();
        builder.CloseElement();

        // body
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body sort-modal__body");
        builder.AddAttribute(15, Scope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "b-setting-modes-layout");
        builder.AddAttribute(18, Scope);

        // preview
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "b-setting-modes-layout__preview");
        builder.AddAttribute(21, Scope);
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "b-setting-modes-layout__preview__header");
        builder.AddAttribute(24, Scope);
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "b-setting-mode-tabs");
        builder.AddAttribute(27, Scope);

        builder.OpenElement(28, "div");
        // The trailing space in the class string is required so that the selected class is not
        // joined to the item class.
        builder.AddAttribute(29, "class", "b-setting-mode-tabs__item " + (mode == 0 ? "selected" : ""));
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            localConfig!.CheckoutPageButtonCustomSortMode = 0;
        }));
        builder.AddAttribute(31, Scope);
        builder.AddContent(32, "展开模式");
        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "b-setting-mode-tabs__item " + (mode == 1 ? "selected" : ""));
        builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            localConfig!.CheckoutPageButtonCustomSortMode = 1;
        }));
        builder.AddAttribute(36, Scope);
        builder.AddContent(37, "滑动模式");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "b-setting-modes-layout__preview__body");
        builder.AddAttribute(40, Scope);
        if (mode == 0)
        {
            builder.AddMarkupContent(41,
                "<div class=\"b-setting-mode-preview\" b-a1gocf92ec>" +
                "<div class=\"b-setting-mode-preview__title\" b-a1gocf92ec><label b-a1gocf92ec>展开模式：</label>" +
                "<span b-a1gocf92ec>操作栏按钮过多时，点击“更多操作”查看</span></div>" +
                "<div class=\"b-setting-mode-preview__content\" b-a1gocf92ec>" +
                "<img class=\"b-setting-mode-preview__image\" src=\"/images/setting/order_page_btn_sort_expand.png\" b-a1gocf92ec></div></div>");
        }
        else if (mode == 1)
        {
            builder.AddMarkupContent(42,
                "<div class=\"b-setting-mode-preview\" b-a1gocf92ec>" +
                "<div class=\"b-setting-mode-preview__title\" b-a1gocf92ec><label b-a1gocf92ec>滑动模式：</label>" +
                "<span b-a1gocf92ec>操作栏按钮过多时，通过上下滑动查看</span></div>" +
                "<div class=\"b-setting-mode-preview__content\" b-a1gocf92ec>" +
                "<img class=\"b-setting-mode-preview__image\" src=\"/images/setting/order_page_btn_sort_scroll.png\" b-a1gocf92ec></div></div>");
        }
        builder.CloseElement();
        builder.CloseElement();

        // form
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "b-setting-modes-layout__form");
        builder.AddAttribute(45, Scope);
        builder.AddMarkupContent(46,
            "<div class=\"b-setting-modes-layout__form__header\" b-a1gocf92ec>" +
            "<div class=\"b-setting-modes-layout__form__title\" b-a1gocf92ec>可[点击名称上下拖拽]或[置顶]，调整点单页按钮排序</div></div>");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "b-setting-modes-layout__form__body");
        builder.AddAttribute(49, Scope);

        // OnUpdate is wired to OnSortChanged, and Option supplies the root and handle selectors
        // that must match the classes rendered in ChildContent below.
        builder.OpenComponent<SortableList>(50);
        builder.AddComponentParameter(51, "Class", "b-setting-drop j-mouse-y-scroll");
        builder.AddComponentParameter(52, "Option", _option);
        builder.AddComponentParameter(53, "OnUpdate", new Func<SortableEvent, Task>(OnSortChanged));
        builder.AddAttribute(54, "ChildContent", (RenderFragment)(list =>
        {
            list.OpenElement(55, "div");
            list.AddAttribute(56, "class", "b-setting-drop__list");
            list.AddAttribute(57, Scope);
            // The order on screen follows dragDropItemList, so it changes only after one of the
            // handlers refills that list.
            foreach (var context in dragDropItemList)
            {
                list.OpenElement(58, "div");
                list.AddAttribute(59, "class", "b-setting-drop__item");
                list.AddAttribute(60, Scope);

                list.OpenElement(61, "div");
                list.AddAttribute(62, "class", "b-setting-drop__label drag-handle");
                list.AddAttribute(63, Scope);
                list.AddMarkupContent(64, "<i class=\"b-setting-drop__icon iconfont icon-drop\" b-a1gocf92ec></i>");
                list.OpenElement(65, "span");
                list.AddAttribute(66, Scope);
                list.AddContent(67, context.Name);
                list.CloseElement();
                list.CloseElement();

                list.OpenElement(68, "div");
                list.AddAttribute(69, "class", "b-setting-drop__actions");
                list.AddAttribute(70, Scope);
                // An item whose Id is 27 gets no show/hide button, so its IsShow keeps the value
                // it was loaded with.
                if (context.Id != 27)
                {
                    list.OpenElement(71, "button");
                    list.AddAttribute(72, "class", "b-setting-drop__action-btn");
                    list.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        // Flips the flag on an item object shared with the config list, so the
                        // next Save stores it; the EventCallback re-render switches the icon.
                        context.IsShow = !context.IsShow;
                    }));
                    list.AddAttribute(74, Scope);
                    list.OpenElement(75, "i");
                    list.AddAttribute(76, "class", "iconfont " + (context.IsShow ? "icon-show" : "icon-hide"));
                    list.AddAttribute(77, Scope);
                    list.CloseElement();
                    list.CloseElement();
                }
                list.OpenElement(78, "button");
                list.AddAttribute(79, "class", "b-setting-drop__action-btn");
                list.AddAttribute(80, Scope);
                list.OpenElement(81, "i");
                list.AddAttribute(82, "class", "iconfont icon-top");
                // The click handler is on the icon, not on the button, so only a click that lands
                // on the icon moves the item to the top.
                list.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    MoveToTop(context);
                }));
                list.AddAttribute(84, Scope);
                list.CloseElement();
                list.CloseElement();
                list.CloseElement();

                list.CloseElement();
            }
            list.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // footer
        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "m-modal__footer");
        builder.AddAttribute(87, Scope);
        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "m-modal__btns m-modal__btns--end");
        builder.AddAttribute(90, Scope);
        builder.OpenElement(91, "button");
        builder.AddAttribute(92, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(94, Scope);
        builder.AddContent(95, "取消");
        builder.CloseElement();
        builder.OpenElement(96, "button");
        builder.AddAttribute(97, "class", "m-modal__btn m-modal__btn--primary");
        // Save does not close the dialog; only the header close button and Cancel call Close.
        builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(99, Scope);
        builder.AddContent(100, "保存");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
