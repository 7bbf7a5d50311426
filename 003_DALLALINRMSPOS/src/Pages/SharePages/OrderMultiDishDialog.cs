/*
 * Lets the user split one main dish into numbered parts, choose one candidate sub-dish per part
 * with its own quantity and cooking or add-on options, and edit the main dish's own options on a
 * second tab. The candidate sub-dishes are built once from the cached multi-dish map for
 * CurrentDish. The working selection lives in _selectedSubDishes and is tied to parts through each
 * dish's MultiPart string, while currentParts holds the part numbers shown. Each change to the
 * selection is handed to SaleoutStateManager as temporary items under a key unique to this
 * instance, and that key is cleared on confirm or disposal. Submit closes with the main dish
 * followed by its children, and BuildRenderTree redraws the tabs, part sections and footer from
 * this state on every render.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// Dialog whose result is the list of order lines built in Submit: the main dish first, then one
/// child line per selected part. Closing through the back button calls Close() with no list.
/// </summary>
public class OrderMultiDishDialog : BaseDialog<List<OrderItemData>>
{
    /// <summary>
    /// Scope marker added as a value-less attribute to each element and also written inline in the
    /// raw markup fragments, so the component's scoped CSS selectors match both.
    /// </summary>
    private const string CssScope = "b-1yqm7x6x82";

    /// <summary>
    /// Working selection with at most one dish per part, because DishItemClick replaces whatever
    /// the part already holds. A dish belongs to the part whose number equals its MultiPart string.
    /// </summary>
    private List<OrderItemData> _selectedSubDishes = new List<OrderItemData>();

    /// <summary>
    /// Candidate sub-dishes shown in every part's grid. They are filled once in InitDishData and
    /// never changed, and DishItemClick clones them before use so that parts never share an
    /// instance.
    /// </summary>
    private List<OrderItemData> multiChildItems = new List<OrderItemData>();

    /// <summary>
    /// Request mappings from the cache grouped by dish id. A dish that has no entry gets no cooking
    /// button on its card and receives a null mapping list when its must-choose request types are
    /// computed.
    /// </summary>
    private Dictionary<long, List<BiDishRequestMapInfo>> _cookingMappingDishIdList = new();

    /// <summary>
    /// Must be supplied. Initialisation and Submit dereference it without a null check, and Submit
    /// changes its flags on this same object.
    /// </summary>
    [Parameter]
    public OrderItemData? CurrentDish { get; set; }

    /// <summary>
    /// Existing sub-dishes when editing. They are deep-cloned in InitDishData and their group flags
    /// are recorded in replacedGroupUniFlags.
    /// </summary>
    [Parameter]
    public List<OrderItemData>? EditSubDishes { get; set; }

    /// <summary>
    /// Active tab: 0 renders the main dish's cooking and add-on selector, 1 renders the part
    /// sections. Any other value renders neither body.
    /// </summary>
    private int selectedIdx = 0;

    /// <summary>
    /// Upper bound on the number of parts that AddPart will create.
    /// </summary>
    private const int MAX_PART_COUNT = 20;

    /// <summary>
    /// Part numbers in display order. RemovePart renumbers them to 1..n, while AddPart appends the
    /// current maximum plus one.
    /// </summary>
    private List<int> currentParts = new List<int>();

    /// <summary>
    /// Includes a fresh GUID, so two open dialogs never overwrite each other's temporary sale-out
    /// items.
    /// </summary>
    private readonly string saleoutTempKey = $"{nameof(OrderMultiDishDialog)}_{Guid.NewGuid():N}";

    /// <summary>
    /// Group flags of the sub-dishes being edited. They stay null for a new multi dish and are
    /// passed on each temporary-items update.
    /// </summary>
    private List<string>? replacedGroupUniFlags;

    /// <summary>
    /// True when the number of parts equals the number of selected dishes. Because each part holds
    /// at most one dish, this means every part has a dish. For example, parts [1,2] with a dish
    /// only in part 1 gives 2 vs 1, so it is false. A fresh dialog starts with one empty part and
    /// is also false until that part is filled.
    /// </summary>
    private bool CanAddPart => currentParts.Count == _selectedSubDishes.Count;

    /// <summary>
    /// Builds the lookup tables and initial state before the first render. The mapping dictionary
    /// must exist before InitDishData, which reads it for each candidate.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(async () =>
        {
            // Prefixed snowflake id used as the DOM id of the parts container, which AddPart
            // scrolls through JS.
            Id = "Id_" + SnowFlakeUtil.GetIdStr();
            _cookingMappingDishIdList = DataCache.Instance.DishRequestMaps
                .GroupBy(l => l.DishId)
                .ToDictionary(k => k.Key, d => d.ToList());

            var feedList = new List<BiDishRequestMapInfo>();
            var cookList = new List<BiDishRequestTypeMapInfo>();
            OrderDishHelper.CheckDishCookingMustChoice(CurrentDish.ItemId, _cookingMappingDishIdList, out feedList, out cookList);

            // Fills currentParts, the cloned selection and the candidate grid. The order of the
            // checks that follow depends on it having run.
            InitDishData();

            if (!EditSubDishes.IsNullOrEmpty())
            {
                // Blank flags are dropped, so only edited dishes that carry a group flag are
                // reported as replaced.
                replacedGroupUniFlags = EditSubDishes
                    .Select(t => t.GroupUniFlag)
                    .Where(t => !string.IsNullOrWhiteSpace(t))
                    .ToList();
            }

            if (_selectedSubDishes.IsNullOrEmpty())
            {
                // With nothing selected yet, for example a new multi dish, the dialog opens on the
                // parts tab rather than the main-dish tab.
                selectedIdx = 1;
            }

            await Task.CompletedTask;
        });
    }

    /// <summary>
    /// Seeds the selection and part list from the edit list, then builds one candidate line per
    /// enabled sub-dish spec mapped to the main dish.
    /// </summary>
    private void InitDishData()
    {
        if (!EditSubDishes.IsNullOrEmpty())
        {
            // The edit list is deep-cloned. Adding, removing and changing dishes here therefore
            // leaves the caller's list untouched until the selection is returned on confirm.
            _selectedSubDishes = EditSubDishes.Select(t => ObjectCopyUtil.DeepCloneByEmit(t)).ToList();

            // Part numbers come from each cloned dish's MultiPart, one entry per dish. The list
            // can therefore contain gaps until RemovePart renumbers it.
            currentParts = _selectedSubDishes.Select(t => t.MultiPart.ToInt()).ToList();
        }
        else
        {
            // A new multi dish starts with a single empty part numbered 1.
            currentParts.Add(1);
        }

        // Each map entry names a sub-dish and a spec, so the same dish can appear once per mapped
        // spec.
        var subDishes = DataCache.Instance.DishMultiMaps.FindAll(t => t.MainDishId == CurrentDish.ItemId);

        var allDishes = BusinessLogicBiz.FindDishPriceViewList();

        foreach (var subDish in subDishes)
        {
            var dishGroup = allDishes.Find(t => t.Dish.DishId == subDish.SubDishId);

            // Candidates are skipped silently when the dish is missing from the price view list or
            // has IsEnable equal to 0. A missing spec or a null order line is skipped the same way
            // below.
            if (dishGroup is null || dishGroup.Dish.IsEnable == 0) continue;

            var spec = dishGroup.Specs.Find(o => o.SpecId == subDish.SubDishSpecId);

            if (spec is null) continue;

            // Creates an order line with quantity 1 for the chosen spec. That line is the template
            // that DishItemClick later clones.
            var dish = BusinessLogicBiz.OrderOneDish(dishGroup, spec, 1M);

            if (dish is null) continue;

            // Must-choose request types are recomputed from the dish's own mappings.
            // ConsumptionLogic later uses the result to decide whether choosing the dish opens the
            // cooking dialog.
            var mustRequestExtra = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, _cookingMappingDishIdList.GetValueOrDefault(dish.ItemId));

            dish.RefreshMustRequestExtra(mustRequestExtra);

            // Marks the candidate as a child of the main dish. Submit sets these fields again on
            // the selected copies.
            dish.ParentItemId = CurrentDish.Id;
            dish.MultiFlag = OrderDishMultiFlag.ChildDish;
            dish.ItemNum = 1M;

            multiChildItems.Add(dish);
        }
    }

    /// <summary>
    /// Appends a part only when every existing part has a dish and the limit has not been reached.
    /// In every case it switches to the parts tab and scrolls to the bottom.
    /// </summary>
    private async Task AddPart()
    {
        if (CanAddPart && currentParts.Count() < MAX_PART_COUNT)
        {
            // New numbers continue from the maximum. For example, parts [1,2,3] gives 4. An empty
            // list, left after the last part is removed, restarts at 1.
            currentParts.Add(currentParts.Count > 0 ? currentParts.Max() + 1 : 1);
        }

        // This runs even when no part was added, so pressing the button on the main-dish tab
        // always shows the parts tab.
        selectedIdx = 1;

        try
        {
            StateHasChanged();

            // StateHasChanged only queues a render. The short delay lets the new section and the
            // container id reach the DOM before scrollToBottom runs, and any JS failure is
            // swallowed.
            await Task.Delay(50);

            await JSRuntime.InvokeVoidAsync("scrollToBottom", Id);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Removes a part and its dish, renumbers the remaining parts to 1..n and rewrites each
    /// remaining dish's MultiPart to match. The sale-out items are then resynced.
    /// </summary>
    private void RemovePart(int part)
    {
        var index = currentParts.IndexOf(part);

        if (index > -1)
        {
            // Snapshot of the old numbering. Each dish's old number is looked up in it to find the
            // dish's position.
            var oldParts = currentParts.ToList();

            // Dishes are matched by the old part number before any renumbering, so only the
            // removed part's dish goes.
            _selectedSubDishes.RemoveAll(t => t.MultiPart == part.ToString());

            currentParts.RemoveAt(index);

            //重新排序
            for (int i = 0; i < currentParts.Count; i++)
            {
                currentParts[i] = i + 1;
            }

            //重置排序
            foreach (var subDish in _selectedSubDishes)
            {
                // Example: parts [1,2,3] with part 2 removed (index 1). The dish at old part 3 has
                // position 2, which moves down to 1, and takes currentParts[1] = 2. The dish at
                // part 1 keeps position 0 and number 1.
                var position = oldParts.IndexOf(subDish.MultiPart.ToInt());

                // Positions after the removed slot shift down by one to close the gap. Earlier
                // positions are unchanged.
                if (position > index) position--;

                if (position > -1 && position < currentParts.Count) subDish.MultiPart = currentParts[position].ToStr();
            }

            // The selection has shrunk, so the temporary sale-out items must be replaced to drop
            // the removed dish.
            SyncTemporarySaleoutItems();
        }
    }

    /// <summary>
    /// Finalises the selection. It releases the temporary items, stamps the main dish and every
    /// child with their multi-dish roles, and closes the dialog with the main dish first.
    /// </summary>
    public override Task Submit()
    {
        return Invoke(() =>
        {
            // Cleared before closing because the confirmed lines are returned to the caller.
            // DisposeAsync clears the same key again.
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);

            CurrentDish.MultiFlag = OrderDishMultiFlag.MainDish;
            // Must come before the loop: each child copies MultiName from the main dish, so every
            // child gets the main dish's ItemName.
            CurrentDish.MultiName = CurrentDish.ItemName;

            // The main dish goes first in the result list, followed by the children in selection
            // order, not part order.
            var items = new List<OrderItemData> { CurrentDish };

            foreach (var childItem in _selectedSubDishes)
            {
                childItem.ParentItemId = CurrentDish.Id;
                childItem.MultiFlag = OrderDishMultiFlag.ChildDish;
                childItem.MultiName = CurrentDish.MultiName;
                // Every child is forced to IsTakeOut 0, whatever value its cloned template or
                // edited source carried.
                childItem.IsTakeOut = 0;

                items.Add(childItem);
            }

            return Close(items);
        });
    }

    /// <summary>
    /// Clears the temporary items however the dialog ends, including the back button path that
    /// closes without a result.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
        await base.DisposeAsync();
    }

    /// <summary>
    /// Reports sold-out state and remaining quantity for a dish and spec. A missing current state
    /// manager falls back to SaleoutCheckResult.Empty.
    /// </summary>
    public (bool exist, decimal num) CheckDishSaleoutData(long dishId, long unitId)
    {
        // The spec id is passed as the unit id with 0 as the requested quantity, and
        // SaleoutStateManager decides the result.
        var result = SaleoutStateManager.Current?.CheckDish(dishId, unitId, 0M) ?? SaleoutCheckResult.Empty;
        return (result.IsSaleout, result.LeftNum);
    }

    /// <summary>
    /// Puts a clone of the candidate into the given part, replacing any earlier choice there. If
    /// the dish requires choices, the cooking dialog opens.
    /// </summary>
    private async Task DishItemClick(OrderItemData dish, int part)
    {
        var origin = _selectedSubDishes.FirstOrDefault(t => t.MultiPart == part.ToString());

        // Clicking the dish already chosen for this part does nothing, so its quantity and cooking
        // choices are kept.
        if (origin is not null && origin.ItemId == dish.ItemId && origin.SpecId == dish.SpecId) return;

        // The sold-out check runs before the old choice is removed, so a refused click leaves the
        // part's current dish in place.
        if (CheckDishSaleoutData(dish.ItemId, dish.SpecId).exist) return;

        if (origin is not null) _selectedSubDishes.Remove(origin);

        // A deep clone lets two parts pick the same candidate with independent quantities and
        // options.
        var currentDish = ObjectCopyUtil.DeepCloneByEmit(dish);
        currentDish.MultiPart = part.ToString();

        // A fresh id and group flag make each pick a distinct order line, separate from any edited
        // line it replaces.
        currentDish.Id = SnowFlakeUtil.GetId();
        currentDish.GroupUniFlag = Guid.NewGuid().ToString("N");

        _selectedSubDishes.Add(currentDish);
        SyncTemporarySaleoutItems();

        // The selection is synced before the dialog opens and again after it closes, because the
        // chosen options change the dish's cook and feed items.
        if (ConsumptionLogic.NeedMustSelectRequest(currentDish))
        {
            await SelectCookings(currentDish);
            SyncTemporarySaleoutItems();
        }
    }

    /// <summary>
    /// Sets a selected dish's quantity from the stepper and recomputes its amounts.
    /// </summary>
    private void OnChangeDishNum(OrderItemData dish, decimal itemNum)
    {
        dish.ItemNum = itemNum;

        // At zero or below, the dish leaves the selection but its part stays, so the part shows
        // empty again and CanAddPart becomes false.
        if (dish.ItemNum <= 0)
            _selectedSubDishes.Remove(dish);

        // Origin and actual amount are both price times quantity passed through ToFixed(2). For
        // example, 12.5 × 2 gives 25.0 before formatting. The header of the part shows this value.
        dish.ItemOriginAmount = dish.ItemActualAmount = (dish.ItemOriginPrice * dish.ItemNum).ToFixed(2);
        SyncTemporarySaleoutItems();
    }

    /// <summary>
    /// Replaces this dialog's temporary items with the current selection and passes the flags of
    /// the edited groups it supersedes.
    /// </summary>
    private void SyncTemporarySaleoutItems()
    {
        SaleoutStateManager.SetTemporaryItems(saleoutTempKey, _selectedSubDishes, replacedGroupUniFlags);
    }

    /// <summary>
    /// Opens the request selection dialog for one sub-dish. The two callbacks route back into the
    /// shared handlers, using the dish's stored must-request data.
    /// </summary>
    private async Task SelectCookings(OrderItemData item)
    {
        await AlertDialog.ShowDialog<DishRequestSelectDialog, DialogResult>(new DialogCompOption()
        {
            Title = "请选择加料或做法",

            ModalClass = "m-bs-custom-modal m-bs-custom-modal--90vh",

            ComponentParamters = new Dictionary<string, object?>()
            {
                { nameof(DishRequestSelectDialog.Dish), item },

                {
                    nameof(DishRequestSelectDialog.OnCookingSelected), new Func<OrderItemData, List<(BiRequestInfo request, BiDishRequestTypeMapInfo rt)>, Task<OrderItemData>>(async (dish, data) =>
                    {
                        // MustRequestExtraVm is read from the captured item at the time of each
                        // callback, not when the dialog opens.
                        var mustRequestExtraVm = item.MustRequestExtraVm;

                        return await OnCookingSelected(data, dish, mustRequestExtraVm);
                    })
                },

                {
                    nameof(DishRequestSelectDialog.OnChangeFeedingNum), new Func<OrderItemData, (OrderItemData item, int num), Task<OrderItemData>>(async (dish, data) =>
                    {
                        var mustRequestExtraVm = item.MustRequestExtraVm;
                        return await OnChangeFeedingNum(data, dish, mustRequestExtraVm);
                    })
                }
            }
        });
    }

    /// <summary>
    /// Turns each picked request into an order line, then merges each one into the dish's cook and
    /// feed lists. It returns the same dish, or a null result when a request type cannot be
    /// resolved.
    /// </summary>
    private Task<OrderItemData> OnCookingSelected(List<(BiRequestInfo request, BiDishRequestTypeMapInfo rt)> data, OrderItemData item, DishMustRequestExtraVModel? mustRequestExtraVm)
    {
        List<OrderItemData> items = new List<OrderItemData>();

        foreach (var (request, rt) in data)
        {
            BiRequestTypeInfo requestType;
            // A positive RequestTypeId must exist in the cached request types. Zero or negative
            // ids use an empty request type.
            if (rt.RequestTypeId > 0)
            {
                requestType = DataCache.Instance.RequestTypes.Find(t => t.RequestTypeId == rt.RequestTypeId);

                // This returns before anything is applied, so the dish's lists stay untouched even
                // for pairs already resolved earlier in the loop.
                if (requestType is null) return Task.FromResult<OrderItemData>(null!);
            }
            else
            {
                requestType = new BiRequestTypeInfo();
            }

            var dish = BusinessLogicBiz.OrderOneRequest(item, request, requestType, ChannelType.PosClient);

            items.Add(dish);
        }

        // Both lists are guaranteed non-null before merging, so the spans below always have a
        // source.
        item.FeedItems ??= new List<OrderItemData>();
        item.CookItems ??= new List<OrderItemData>();

        foreach (var dish in items)
        {
            // Each new line is merged against the lists as they stand after the previous line was
            // added.
            var (oldCookItems, oldFeedItems) = (item.CookItems ?? new(), item.FeedItems ?? new());

            var capacity = oldCookItems.Count + oldFeedItems.Count;
            var dataCombine = new List<OrderItemData>(capacity);
            // SetCount makes Count equal to the capacity, so AsSpan covers every slot. Cook items
            // are copied to the front and feed items after them. For example, 2 cook and 1 feed
            // fill slots 0–1 and 2.
            CollectionsMarshal.SetCount(dataCombine, capacity);

            var dstSpan = CollectionsMarshal.AsSpan(dataCombine);
            var offset = 0;

            var cookSpan = CollectionsMarshal.AsSpan(oldCookItems);
            cookSpan.CopyTo(dstSpan.Slice(offset, cookSpan.Length));
            offset += cookSpan.Length;

            var feedSpan = CollectionsMarshal.AsSpan(oldFeedItems);
            feedSpan.CopyTo(dstSpan.Slice(offset, feedSpan.Length));
            offset += feedSpan.Length;

            // The merge works on one combined list so that cook and feed lines are handled
            // together. dataCombine is a separate list, so clearing the old lists next does not
            // empty it.
            OrderModel.AddOrderItemCookingOrFeeding(dataCombine, item, dish, mustRequestExtraVm);

            item.FeedItems?.Clear();
            item.CookItems?.Clear();

            // The combined list is split back by ItemType. Lines of any other type are not kept in
            // either list.
            item.CookItems = dataCombine.Where(t => t.ItemType == OrderDishItemType.OrderDishDoType).ToList();
            item.FeedItems = dataCombine.Where(t => t.ItemType == OrderDishItemType.OrderDishFeedingType).ToList();
        }

        // Options can carry their own stock, so the selection is resynced after they change.
        SyncTemporarySaleoutItems();

        return Task.FromResult(item);
    }

    /// <summary>
    /// Changes the quantity of one add-on line through OrderModel, then keeps only feeding-type
    /// lines in FeedItems and resyncs.
    /// </summary>
    private Task<OrderItemData> OnChangeFeedingNum((OrderItemData item, int num) data, OrderItemData item, DishMustRequestExtraVModel? mustRequestExtraVm)
    {
        item.FeedItems ??= new List<OrderItemData>();
        OrderModel.ChangeOrderItemFeedingNum(item.FeedItems, item, data.item, data.num, mustRequestExtraVm);

        // Filtering afterwards drops anything that OrderModel turned into a non-feeding line, such
        // as a removed add-on.
        item.FeedItems = item.FeedItems.Where(t => t.ItemType == OrderDishItemType.OrderDishFeedingType).ToList();

        SyncTemporarySaleoutItems();

        return Task.FromResult(item);
    }

    /// <summary>
    /// Main-dish tab variant: the must-request data is computed from the cached mappings instead of
    /// being read from the dish.
    /// </summary>
    private Task<OrderItemData> OnMainDishChangeFeedingNum(OrderItemData dish, (OrderItemData item, int num) data)
    {
        var mustRequestExtra = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, _cookingMappingDishIdList.GetValueOrDefault(dish.ItemId));

        return OnChangeFeedingNum(data, dish, mustRequestExtra);
    }

    /// <summary>
    /// Main-dish tab variant of OnCookingSelected, with the must-request data taken from the cached
    /// mappings.
    /// </summary>
    private Task<OrderItemData> OnMainDishCookingSelected(OrderItemData dish, List<(BiRequestInfo request, BiDishRequestTypeMapInfo rt)> data)
    {
        var mustRequestExtra = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, _cookingMappingDishIdList.GetValueOrDefault(dish.ItemId));

        return OnCookingSelected(data, dish, mustRequestExtra);
    }

    /// <summary>
    /// Renders the dialog. Sequence numbers are fixed per position so that Blazor's diff can match
    /// elements across renders, and the footer total is accumulated while the part grids render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // This total is only added to in the parts-tab branch, so on the main-dish tab the footer
        // total reads 0.
        var totalExtraAmount = 0M;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "OrderMultiDishDialog");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "header");
        builder.AddAttribute(5, "class", "page__header");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "nav");
        builder.AddAttribute(8, "class", "m-navbar navbar");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-navbar__left");
        builder.AddAttribute(12, CssScope);
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-navbar__menu");
        // Back closes without a result. DisposeAsync then releases the temporary items.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(16, CssScope);
        builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-1yqm7x6x82></i>\r\n                    ");
        builder.AddMarkupContent(18, "<span b-1yqm7x6x82>返回</span>");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n                ");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-navbar__title");
        builder.AddAttribute(22, CssScope);
        builder.AddContent(23, CurrentDish?.ItemName);
        builder.AddContent(24, "(");
        builder.AddContent(25, CurrentDish?.SpecName);
        builder.AddMarkupContent(26, ")\r\n                ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n            ");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "navbar__desc");
        builder.AddAttribute(30, CssScope);
        builder.OpenElement(31, "span");
        builder.AddAttribute(32, "class", "money-unit");
        builder.AddAttribute(33, CssScope);
        builder.AddContent(34, CurrentDish?.ItemOriginPrice);
        builder.AddMarkupContent(35, "元/");
        builder.AddContent(36, CurrentDish?.UnitName);
        builder.CloseElement();
        builder.AddMarkupContent(37, "\r\n                ");
        builder.OpenElement(38, "span");
        builder.AddAttribute(39, "class", "navbar__desc--weigh");
        builder.AddAttribute(40, CssScope);
        builder.AddContent(41, CurrentDish?.ItemNum.ToString("g0"));
        builder.AddContent(42, CurrentDish?.UnitName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(43, "\r\n    ");
        builder.OpenElement(44, "main");
        builder.AddAttribute(45, "class", "page__body multi");
        builder.AddAttribute(46, CssScope);

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "multi__header");
        builder.AddAttribute(49, CssScope);
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "multi-menu");
        builder.AddAttribute(52, CssScope);
        builder.OpenElement(53, "div");
        // Tab classes come from selectedIdx, and clicking a tab sets it. The EventCallback
        // triggers the re-render.
        builder.AddAttribute(54, "class", "multi-menu__item " + (selectedIdx == 0 ? "selected" : ""));
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { selectedIdx = 0; }));
        builder.AddAttribute(56, CssScope);
        builder.AddMarkupContent(57, "\r\n                    做法/加料\r\n                ");
        builder.CloseElement();
        builder.AddMarkupContent(58, "\r\n                ");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "multi-menu__item " + (selectedIdx == 1 ? "selected" : ""));
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { selectedIdx = 1; }));
        builder.AddAttribute(62, CssScope);
        builder.AddMarkupContent(63, "\r\n                    一品多吃\r\n                ");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(64, "\r\n        ");
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "multi__body");
        builder.AddAttribute(67, CssScope);
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "cooking-contaienr");
        builder.AddAttribute(70, CssScope);

        // The main-dish tab passes the main dish to the shared selector with the mapping-based
        // handlers.
        if (selectedIdx == 0)
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "cooking-contaienr__body");
            builder.AddAttribute(73, CssScope);
            builder.OpenComponent<RequestAndFeedingSelectComp>(74);
            builder.AddComponentParameter(75, "Dish", CurrentDish);
            builder.AddComponentParameter(76, "OnChangeFeedingNum", new Func<OrderItemData, (OrderItemData item, int num), Task<OrderItemData>>(OnMainDishChangeFeedingNum));
            builder.AddComponentParameter(77, "OnCookingSelected", new Func<OrderItemData, List<(BiRequestInfo request, BiDishRequestTypeMapInfo rt)>, Task<OrderItemData>>(OnMainDishCookingSelected));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (selectedIdx == 1)
        {
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "cooking-contaienr__body");
            // The container id set at initialisation is only rendered on this tab, which is why
            // AddPart switches here before scrolling.
            builder.AddAttribute(80, "id", Id);
            builder.AddAttribute(81, CssScope);

            // With no parts, for example after the last one is removed, the empty placeholder is
            // shown instead.
            if (currentParts?.Count > 0)
            {
                foreach (var part in currentParts)
                {
                    // A null selectDish marks a part without a dish: it has no amount in its
                    // header and no active card.
                    var selectDish = _selectedSubDishes.FirstOrDefault(t => t.MultiPart == part.ToString());

                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "cooking");
                    builder.AddAttribute(84, CssScope);

                    builder.OpenElement(85, "div");
                    builder.AddAttribute(86, "class", "cooking__header");
                    builder.AddAttribute(87, CssScope);
                    builder.OpenElement(88, "div");
                    builder.AddAttribute(89, CssScope);
                    builder.OpenElement(90, "span");
                    builder.AddAttribute(91, "class", "cooking__header-name");
                    builder.AddAttribute(92, CssScope);
                    // The header label comes from LogicBiz.ConvertMultiDishPartName with the part
                    // number.
                    builder.AddContent(93, LogicBiz.ConvertMultiDishPartName(part));
                    builder.CloseElement();

                    if (selectDish is not null)
                    {
                        builder.OpenElement(94, "span");
                        builder.AddAttribute(95, "class", "cooking__header-amount");
                        builder.AddAttribute(96, CssScope);
                        builder.AddMarkupContent(97, "\r\n                                                    加价:");
                        builder.OpenElement(98, "span");
                        builder.AddAttribute(99, "class", "money-unit");
                        builder.AddAttribute(100, CssScope);
                        // The header shows the dish's amount (price × quantity), which is not the
                        // same figure as the card's extra price below.
                        builder.AddContent(101, selectDish.ItemOriginAmount.ToString("g0"));
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    builder.AddMarkupContent(102, "\r\n\r\n                                        ");
                    builder.OpenElement(103, "div");
                    builder.AddAttribute(104, "class", "cooking__header-btn");
                    builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemovePart(part)));
                    builder.AddAttribute(106, CssScope);
                    builder.AddMarkupContent(107, "<i class=\"iconfont icon-shanchu\" b-1yqm7x6x82></i>\r\n                                            ");
                    builder.AddMarkupContent(108, "<span b-1yqm7x6x82>删除吃法</span>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.AddMarkupContent(109, "\r\n                                    ");
                    builder.OpenElement(110, "div");
                    builder.AddAttribute(111, "class", "cooking__grid");
                    builder.AddAttribute(112, CssScope);

                    foreach (var dish in multiChildItems)
                    {
                        var (isSaleout, leftNum) = CheckDishSaleoutData(dish.ItemId, dish.SpecId);
                        var dishName = dish.ItemName;
                        // With no selectDish, both comparisons lift to null and compare false, so
                        // no card is active.
                        var isSelected = selectDish?.ItemId == dish.ItemId && selectDish?.SpecId == dish.SpecId;
                        var extraAmountText = string.Empty;

                        if (isSelected)
                        {
                            // The card's extra price is the unit price plus the origin amounts of
                            // all feed and cook lines, not multiplied by quantity. For example, 10
                            // + 3 + 2 gives 15, and this value is added to the footer total.
                            var extraAmount = selectDish!.ItemOriginPrice
                                + (selectDish.FeedItems?.Sum(t => t.ItemOriginAmount) ?? 0M)
                                + (selectDish.CookItems?.Sum(t => t.ItemOriginAmount) ?? 0M);

                            totalExtraAmount += extraAmount;
                            extraAmountText = extraAmount.ToString("g0");
                        }

                        var cookingDesc = isSelected ? selectDish!.GetFeedingOrCookingDesc() : string.Empty;

                        builder.OpenElement(113, "div");
                        // A sold-out card is styled as disabled. Its click handler is still
                        // attached, but DishItemClick refuses a sold-out dish.
                        builder.AddAttribute(114, "class", "dish-card " + (isSaleout ? "disabled" : "") + " " + (isSelected ? "active" : ""));
                        builder.AddAttribute(115, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DishItemClick(dish, part)));
                        builder.AddAttribute(116, CssScope);

                        // The quantity badge appears only on the active card.
                        if (isSelected && selectDish?.ItemNum > 0)
                        {
                            builder.OpenElement(117, "div");
                            builder.AddAttribute(118, "class", "dish-card__num");
                            builder.AddAttribute(119, CssScope);
                            builder.AddContent(120, selectDish.ItemNum.ToString("g0"));
                            builder.CloseElement();
                        }

                        builder.OpenElement(121, "div");
                        builder.AddAttribute(122, "class", "dish-card__top");
                        builder.AddAttribute(123, CssScope);

                        if (isSaleout)
                        {
                            builder.AddMarkupContent(124, "<div class=\"dish-card__tag dish-card__tag--saleout\" b-1yqm7x6x82>已售罄</div>");
                        }

                        // The remaining-quantity tag depends only on leftNum, so it can appear
                        // alongside the sold-out tag.
                        if (leftNum > 0)
                        {
                            builder.OpenElement(125, "div");
                            builder.AddAttribute(126, "class", "dish-card__tag dish-card__tag--surplus");
                            builder.AddAttribute(127, CssScope);
                            builder.AddMarkupContent(128, "\r\n                                                            余量");
                            builder.AddContent(129, leftNum.ToString("g0"));
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                        builder.AddMarkupContent(130, "\r\n                                                ");

                        builder.OpenElement(131, "div");
                        builder.AddAttribute(132, "class", "dish-card__content");
                        builder.AddAttribute(133, CssScope);
                        builder.OpenElement(134, "div");
                        builder.AddAttribute(135, "class", "dish-card__name");
                        builder.AddAttribute(136, CssScope);
                        builder.AddContent(137, dishName);
                        builder.CloseElement();
                        builder.AddMarkupContent(138, "\r\n                                                    ");
                        builder.OpenElement(139, "div");
                        builder.AddAttribute(140, "class", "dish-card__unit");
                        builder.AddAttribute(141, CssScope);
                        builder.OpenElement(142, "div");
                        builder.AddAttribute(143, CssScope);
                        builder.AddContent(144, dish.SpecName);
                        builder.CloseElement();

                        if (!string.IsNullOrWhiteSpace(extraAmountText))
                        {
                            builder.OpenElement(145, "div");
                            builder.AddAttribute(146, "class", "dish-card__unit--price");
                            builder.AddAttribute(147, CssScope);
                            builder.AddMarkupContent(148, "<span b-1yqm7x6x82>+</span>");
                            builder.OpenElement(149, "span");
                            builder.AddAttribute(150, "class", "money-unit");
                            builder.AddAttribute(151, CssScope);
                            builder.AddContent(152, extraAmountText);
                            builder.CloseElement();
                            builder.CloseElement();
                        }

                        // The cooking button appears only on the active card of a dish that has
                        // request mappings. It is red while no option has been chosen.
                        if (isSelected && _cookingMappingDishIdList.ContainsKey(dish.ItemId))
                        {
                            builder.OpenElement(153, "div");
                            builder.AddAttribute(154, "class", "dish-card__cooking-btn " + (string.IsNullOrWhiteSpace(cookingDesc) ? "dish-card__cooking-btn--red" : ""));
                            // Propagation is stopped so the button does not also fire the card's
                            // click.
                            builder.AddEventStopPropagationAttribute(155, "onclick", true);
                            builder.AddAttribute(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCookings(selectDish!)));
                            builder.AddAttribute(157, CssScope);
                            builder.OpenElement(158, "span");
                            builder.AddAttribute(159, CssScope);
                            builder.AddContent(160, string.IsNullOrWhiteSpace(cookingDesc) ? "选择" : "修改");
                            builder.AddMarkupContent(161, "做法");
                            builder.CloseElement();
                            builder.AddMarkupContent(162, "\r\n                                                                <i class=\"iconfont icon-deposit-link\" b-1yqm7x6x82></i>");
                            builder.CloseElement();
                        }

                        builder.CloseElement();

                        if (isSelected && !string.IsNullOrWhiteSpace(cookingDesc))
                        {
                            builder.OpenElement(163, "div");
                            builder.AddAttribute(164, "class", "dish-card__cooking");
                            builder.AddAttribute(165, CssScope);
                            builder.AddContent(166, cookingDesc);
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                        builder.AddMarkupContent(167, "\r\n                                                ");

                        builder.OpenElement(168, "div");
                        builder.AddAttribute(169, "class", "dish-card__stepper");
                        // The stepper stops click propagation, so its buttons do not also trigger
                        // the card's DishItemClick.
                        builder.AddEventStopPropagationAttribute(170, "onclick", true);
                        builder.AddAttribute(171, CssScope);

                        // An unselected card's plus button selects it, just as a card click does.
                        // A selected card's buttons change its quantity by one, and reaching zero
                        // removes it.
                        if (!isSelected)
                        {
                            builder.OpenComponent<Button>(172);
                            builder.AddComponentParameter(173, "class", "dish-card__stepper-btn");
                            builder.AddComponentParameter(174, "Color", Color.None);
                            builder.AddComponentParameter(175, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DishItemClick(dish, part)));
                            builder.AddAttribute(176, "ChildContent", new RenderFragment(childBuilder =>
                            {
                                childBuilder.AddMarkupContent(177, "<i class=\"iconfont icon-plus\" b-1yqm7x6x82></i>");
                            }));
                            builder.CloseComponent();
                        }
                        else
                        {
                            builder.OpenElement(178, "div");
                            builder.AddAttribute(179, CssScope);
                            builder.OpenComponent<Button>(180);
                            builder.AddComponentParameter(181, "class", "dish-card__stepper-btn");
                            builder.AddComponentParameter(182, "Color", Color.None);
                            builder.AddComponentParameter(183, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeDishNum(selectDish!, selectDish!.ItemNum - 1M)));
                            builder.AddAttribute(184, "ChildContent", new RenderFragment(childBuilder =>
                            {
                                childBuilder.AddMarkupContent(185, "<i class=\"iconfont icon-minus\" b-1yqm7x6x82></i>");
                            }));
                            builder.CloseComponent();
                            builder.CloseElement();

                            builder.AddMarkupContent(186, "\r\n                                                        ");
                            builder.OpenElement(187, "div");
                            builder.AddAttribute(188, CssScope);
                            builder.OpenComponent<Button>(189);
                            builder.AddComponentParameter(190, "class", "dish-card__stepper-btn");
                            builder.AddComponentParameter(191, "Color", Color.None);
                            builder.AddComponentParameter(192, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeDishNum(selectDish!, selectDish!.ItemNum + 1M)));
                            builder.AddAttribute(193, "ChildContent", new RenderFragment(childBuilder =>
                            {
                                childBuilder.AddMarkupContent(194, "<i class=\"iconfont icon-plus\" b-1yqm7x6x82></i>");
                            }));
                            builder.CloseComponent();
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                // Placeholder shown when the part list is empty.
                builder.AddMarkupContent(195, "<div class=\"m-empty\" b-1yqm7x6x82><div class=\"m-empty__text\" b-1yqm7x6x82>请新增吃法</div></div>");
            }

            builder.CloseElement();
        }

        builder.OpenElement(196, "div");
        builder.AddAttribute(197, "class", "cooking-contaienr__footer");
        builder.AddAttribute(198, CssScope);
        builder.OpenElement(199, "div");
        builder.AddAttribute(200, "class", "cooking-contaienr__total");
        builder.AddAttribute(201, CssScope);
        builder.AddMarkupContent(202, "\r\n                        共");
        builder.OpenElement(203, "span");
        builder.AddAttribute(204, "class", "cooking-contaienr__total-num");
        builder.AddAttribute(205, CssScope);
        // The count is of selected dishes, not parts, so empty parts are not included.
        builder.AddContent(206, _selectedSubDishes.Count);
        builder.CloseElement();
        builder.AddMarkupContent(207, "种吃法，共加价");
        builder.OpenElement(208, "span");
        builder.AddAttribute(209, "class", "page__total-num money-unit");
        builder.AddAttribute(210, CssScope);
        // The sum of the card extra prices computed above for this render.
        builder.AddContent(211, totalExtraAmount.ToString("g0"));
        builder.CloseElement();
        builder.AddMarkupContent(212, "元\r\n                    ");
        builder.CloseElement();

        builder.AddMarkupContent(213, "\r\n                    ");
        builder.OpenElement(214, "div");
        builder.AddAttribute(215, "class", "cooking-contaienr__btns");
        builder.AddAttribute(216, CssScope);
        builder.OpenComponent<Button>(217);
        builder.AddComponentParameter(218, "class", "m-btn m-btn--lg m-btn--primary-outlined");
        // Add is disabled only on the parts tab while a part is empty. On the main-dish tab it
        // stays enabled, and AddPart then just switches tabs.
        builder.AddComponentParameter(219, "IsDisabled", !CanAddPart && selectedIdx == 1);
        builder.AddComponentParameter(220, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPart));
        builder.AddAttribute(221, "ChildContent", new RenderFragment(childBuilder =>
        {
            childBuilder.AddMarkupContent(222, "\r\n                            + 增加吃法\r\n                        ");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(223, "\r\n                        ");
        builder.OpenComponent<Button>(224);
        builder.AddComponentParameter(225, "class", "m-btn m-btn--lg m-btn--primary-gradient");
        builder.AddComponentParameter(226, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        // Confirm is blocked while a part is empty, but only when there is more than one part. A
        // single empty part can be confirmed, and the result then holds just the main dish.
        builder.AddComponentParameter(227, "IsDisabled", !CanAddPart && currentParts.Count > 1);
        builder.AddAttribute(228, "ChildContent", new RenderFragment(childBuilder =>
        {
            childBuilder.AddMarkupContent(229, "\r\n                            确定\r\n                        ");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // These close the container, body, main and page elements, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
