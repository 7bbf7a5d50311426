/*
 * Lets the user pick the sub-dishes of one package order line, group by group, and returns the
 * result to the caller. On start it groups the cached cooking and feeding maps by dish id and,
 * when sub-dishes come in for editing, writes them onto the matching candidate rows. Each
 * quantity, replacement or cooking change edits the OrderDishModel of a row in PackageGroups in
 * place. After each such change, all picked items are pushed to SaleoutStateManager under this
 * instance's key so stock checks count them. Submitting checks each group's portion rules and
 * sold-out state, then either closes with the lines built by
 * OrderDishHelper.SetGroupPackageDishesResult or hands the selection to GroupOrderDishFunc for the
 * coupon flows. The markup is written by hand in BuildRenderTree as a header, a paged group list
 * and a footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// The dialog's result type is a list of order lines. Submit closes with the lines built in
/// SetResult, while the coupon submit paths close with an empty list.
/// </summary>
public class OrderGroupPackageDishDialog : BaseDialog<List<OrderItemData>>
{
    /// <summary>
    /// Scoped-CSS attribute added to every element and to every raw markup string below. Any new
    /// element must carry it too, or the isolated style rules will not match it.
    /// </summary>
    private const string CssScope = "b-239ua65ayw";
    
    /// <summary>
    /// 选择的套餐商品
    /// </summary>
    [Parameter]
    public OrderItemData CurrentDish { get; set; }

    /// <summary>
    /// 当前点单会员
    /// </summary>
    [Parameter]
    public CardVModel MemberCard
    {
        get;
        set;
    }

    /// <summary>
    /// Sub-dishes of the package line being edited. InitEditData matches them to candidate rows by
    /// PackageId. If it is null or empty, nothing is restored.
    /// </summary>
    [Parameter]
    public List<OrderItemData> EditSubDishes { get; set; }

    [Parameter]
    public bool IsEdit { get; set; }

    /// <summary>
    /// Groups with their candidate rows (DataSouce) and selected rows. The dialog changes
    /// quantities, replacements and cooking on these row objects directly, and validation and
    /// rendering read them back from here.
    /// </summary>
    [Parameter]
    public List<PackageGroupData> PackageGroups { get; set; }

    /// <summary>
    /// Called with false by SubmitForGroup and with true by SubmitForGroupAll, together with the
    /// validated selection. Afterwards the dialog clears its temporary stock entries and closes
    /// with an empty list.
    /// </summary>
    [Parameter]
    public Func<bool,List<PackageOrderDishViewModel>, Task> GroupOrderDishFunc { get; set; }

    /// <summary>
    /// Together with TotalCouponCount, this picks the footer buttons. If either is zero, the plain
    /// cancel/confirm pair is shown; otherwise the coupon buttons are shown.
    /// </summary>
    [Parameter]
    public int CurrentCouponCount { get; set; }
    [Parameter]
    public int TotalCouponCount { get; set; }

    /// <summary>
    /// Request maps keyed by dish id, built once in OnInitializedAsync. Whether a dish id is a key
    /// decides if its card shows the cooking button. The list for a dish is also passed to
    /// GetDishMustRequestTypes.
    /// </summary>
    private Dictionary<long, List<BiDishRequestMapInfo>> _cookingMappingDishIdList = [];
    /// <summary>
    /// Quantity of the package line itself. In edit mode it is captured from CurrentDish before
    /// CurrentDish.ItemNum is forced to 1. SetResult hands it to SetGroupPackageDishesResult. For a
    /// new order it stays 1.
    /// </summary>
    private decimal packageItemNum = 1;
    /// <summary>
    /// Key under which SaleoutStateManager keeps this dialog's temporary picks. The Guid suffix
    /// gives each dialog instance its own entries, so two open dialogs do not overwrite each other.
    /// </summary>
    private readonly string saleoutTempKey = $"{nameof(OrderGroupPackageDishDialog)}_{Guid.NewGuid():N}";
    /// <summary>
    /// Searched by dish id in SelectReplaceItem. If an entry exists and has the wanted spec, that
    /// spec object is used to build the replacement candidate instead of the cached one.
    /// </summary>
    private List<DishPriceModel> dishPriceModels = [];
    
    /// <summary>
    /// Package base price shown in the footer and passed on at submit. It starts at
    /// CurrentDish.ItemOriginPrice. When edit sub-dishes exist, InitEditData lowers it by
    /// CurrentDish.PackageAddPrice because BuildRenderTree adds the picked surcharges back.
    /// Example: origin 58 whose picks carry +6 gives a base of 52; the same picks then show 52 + 6
    /// = 58 again.
    /// </summary>
    private decimal _packageOrgPrice = 0;

    protected PackageView _packageInfo;

    private string packageDishName;
    /// <summary>
    /// Non-blank GroupUniFlag values of the edited sub-dishes, passed with every temporary stock
    /// update. It stays null when not editing.
    /// </summary>
    private List<string> replacedGroupUniFlags;

    /// <summary>
    /// Order matters here. The edit-mode quantity reset runs before CurrentDish.ItemOriginPrice is
    /// read, and InitEditData runs after that read because it overwrites _packageOrgPrice.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await Invoke(async () =>
        {
            //初始化做法加料
            _cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());
            if (IsEdit)
            {
                // The dialog works on a single package. The original line quantity is kept in
                // packageItemNum, CurrentDish becomes 1, and OrderModel.ChangeOrderPackageItemsNum
                // is applied to the package line together with its edited sub-dishes.
                packageItemNum = CurrentDish.ItemNum;
                CurrentDish.ItemNum = 1;
                OrderModel.ChangeOrderPackageItemsNum([CurrentDish, .. EditSubDishes ?? []]);
                // Blank flags are dropped. If EditSubDishes is null the result is null, which is
                // passed on unchanged to SetTemporaryItems.
                replacedGroupUniFlags = EditSubDishes?
                    .Select(t => t.GroupUniFlag)
                    .Where(t => !string.IsNullOrWhiteSpace(t))
                    .ToList();
            }
            _packageOrgPrice = CurrentDish.ItemOriginPrice;
            // InitDishData only copies the title. InitEditData then restores the picks and adjusts
            // the base price.
            InitDishData();
            InitEditData();
            await Task.CompletedTask;
        });
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }
    
    /// <summary>
    /// Sets one non-mandatory row to num portions and enforces, in this order: no adding from zero
    /// when the dish is sold out, the per-dish SubDishMaxChoiceNum, the group total
    /// DishMaxSellCount, and the one-portion cap when the group disallows repeats. Rejections at
    /// the first two checks change nothing. The group check clamps the value, and the repeat check
    /// resets it. Every path that changes the row ends with a stock sync and a re-render.
    /// </summary>
    private async Task OnChangeDishNum(decimal num, PackageOrderDishViewModel dish, PackageGroupData groupDish)
    {
        // Mandatory rows keep their fixed quantity. Their only action is replacement, so every
        // change request for them is ignored.
        if(dish.IsPackageMust)return;
        
        var orgNum = dish.OrderDishModel.ItemNum;
        // This blocks only adding from zero. A dish already picked can still be changed or lowered
        // after it sells out.
        if (orgNum <= 0 && CheckDishSaleoutData(dish.OrderDishModel.ItemId, dish.OrderDishModel.SpecId).IsSaleout)
        {
            return;
        }
        // Checked before anything is written, so a rejected value leaves the row as it was.
        // Example: SubDishMaxChoiceNum 2 and num 3 only shows the message.
        if (num > dish.SubDishMaxChoiceNum)
        {
            await AlertDialog.ShowErrorMessage($"[{dish.OrderDishModel.ItemName}]最多可选份数为:{dish.SubDishMaxChoiceNum:g0}");
            return;
        }
        
        // MultipleNum is the portion count and ItemNum mirrors it. The old value is saved so the
        // group-limit branch can roll back.
        var orgMultiNum = dish.OrderDishModel.MultipleNum;
        dish.OrderDishModel.MultipleNum = num;
        dish.OrderDishModel.ItemNum = dish.OrderDishModel.MultipleNum;
        var maxSellCount = groupDish.PackageGroup.PackageGroup.DishMaxSellCount;
        // The new value is already applied here, so the total includes it. Rows at zero do not
        // count.
        var totalItemNum =
            groupDish.DataSouce.Where(t => t.OrderDishModel.ItemNum > decimal.Zero).Sum(t => t.OrderDishModel.MultipleNum);
        // Over the group limit, the row is clamped to the room left. Example: limit 3, other rows
        // hold 2, and this row asks for 2. The total is 4 > 3, so this row becomes 3 - 2 = 1. If
        // the others already hold 3, the row ends at 0 and counts as unpicked.
        if (totalItemNum > maxSellCount)
        {
            dish.OrderDishModel.MultipleNum = orgMultiNum;
            dish.OrderDishModel.ItemNum = dish.OrderDishModel.MultipleNum;
            dish.OrderDishModel.MultipleNum = maxSellCount - groupDish.DataSouce
                .Where(t => t.OrderDishModel.Id != dish.OrderDishModel.Id && t.OrderDishModel.ItemNum > decimal.Zero)
                .Sum(t=>t.OrderDishModel.MultipleNum);
            if(dish.OrderDishModel.MultipleNum <= 0)
                dish.OrderDishModel.ItemNum = decimal.Zero;
            dish.OrderDishModel.ItemNum = dish.OrderDishModel.MultipleNum;
            // Synced and re-rendered before the alert is awaited, so the clamped value is already
            // on screen behind the message.
            SyncTemporarySaleoutItems();
            StateHasChanged();
            await AlertDialog.ShowErrorMessage($"当前分组最多可选份数为:{maxSellCount:g0}");
            return;
        }
        // When IsAllowMultipleDish is not 1, one dish may have at most one portion. ItemNum goes
        // back to its previous value and MultipleNum becomes 1. Because this runs after the group
        // check, a value over both limits gets the group message instead.
        if(groupDish.PackageGroup.PackageGroup.IsAllowMultipleDish != 1)
        {
            if (num > decimal.One)
            {
                dish.OrderDishModel.ItemNum = orgNum;
                dish.OrderDishModel.MultipleNum = decimal.One;
                await AlertDialog.ShowErrorMessage("相同商品最多只能选择1份");
            }
        }
        SyncTemporarySaleoutItems();
        StateHasChanged();
    }

    /// <summary>
    /// A card click only adds the first portion. Sold-out dishes and dishes already picked are
    /// ignored, mandatory rows are then refused by OnChangeDishNum, and later changes go through
    /// the stepper buttons.
    /// </summary>
    private async Task DishItemClick(PackageOrderDishViewModel dish, PackageGroupData groupDish)
    {
        if(CheckDishSaleoutData(dish.OrderDishModel.ItemId, dish.OrderDishModel.SpecId).IsSaleout)return;
        if (dish.OrderDishModel.ItemNum == 0)
        {
            await OnChangeDishNum(decimal.One,dish, groupDish);
        }
    }
    
    /// <summary>
    /// 初始化数据
    /// </summary>
    private void InitDishData()
    {
        packageDishName = CurrentDish.ItemName;
    }
    
    /// <summary>
    /// 加载编辑数据
    /// </summary>
    private void InitEditData()
    {
        // Nothing to restore for a new order. _packageOrgPrice then stays at the full origin
        // price.
        if (EditSubDishes.IsNullOrEmpty())
        {
            return;
        }

        // For each group, the selection is reset. Every edited sub-dish whose PackageId appears in
        // the group's PackageDishList is then placed on the first candidate row with the same
        // PackageId. Edited sub-dishes with no such row are dropped.
        foreach (var dish in PackageGroups)
        {
            dish.SelectedData?.Clear();
            foreach (var item in EditSubDishes.FindAll(g => dish.PackageGroup.PackageDishList.Exists(v => v.PackageDish.DishPackageId == g.PackageId)))
            {
                var data = dish.DataSouce.Find(d => d.OrderDishModel.PackageId == item.PackageId);
                if (data == null) continue;
                // The row's model object is replaced by the edited item itself. Later edits in the
                // dialog therefore change that same OrderItemData instance, including its
                // quantity, replacement and cooking lines.
                data.OrderDishModel = item;
                dish.SelectedData.Add(data);
            }
        }

        var selectedDishes = new List<PackageOrderDishViewModel>();
        PackageGroups.ForEach(o =>
        {
            selectedDishes.AddRange(o.SelectedData);
        });
        //默认不加价
        _packageOrgPrice = CurrentDish.ItemOriginPrice - CurrentDish.PackageAddPrice;
    }
    
    /// <summary>
    /// 选择替换菜
    /// </summary>
    private Task SelectReplaceItem(PackageDishView packageItem, OrderItemData item)
    {
        // Builds the candidates for a mandatory slot, opens GroupPackageReplaceDishDialog with
        // them, and copies the chosen candidate onto the existing item. A cancelled dialog leaves
        // the item untouched.
        return Invoke(async () =>
        {
            var replaceItems = new List<OrderItemData>();
            // Each replacement entry becomes one candidate. The entry whose id equals the item's
            // current PackageReplaceId is swapped for the slot's original sub-dish, with its fixed
            // quantity, no surcharge and replace id 0. The list therefore offers the way back to
            // the original instead of repeating the current pick.
            foreach (var t in packageItem.ReplacePackageDishList)
            {
                var specId = t.ReplacePackageDish.ReplaceDishSpecId;
                var dishId = t.ReplacePackageDish.ReplaceDishId;
                var itemNum = t.ReplacePackageDish.ReplaceDishNum;
                var addPrice = t.ReplacePackageDish.ReplaceDishAddPrice;
                var replaceId = t.ReplacePackageDish.DishPackageReplaceId;
                if (t.ReplacePackageDish.DishPackageReplaceId == item.PackageReplaceId)
                {
                    specId = packageItem.PackageDish.SubDishSpecId;
                    dishId = packageItem.PackageDish.SubDishId;
                    itemNum = packageItem.PackageDish.SubDishFixNum;
                    addPrice = 0;
                    replaceId = 0;
                }
                // Dishes missing from the package sub-dish cache are skipped rather than shown.
                var dish = DataCache.Instance.FindPackageSubDishViewList(dishId);
                if (dish == null) continue;
                var spec = dish.Specs.Find(t => t.SpecId == specId);
                var dishPrice =
                    dishPriceModels.FirstOrDefault(t => t.Dish.DishId == dish.Dish.DishId);
                OrderItemData newItem = null;
                // A spec is taken from dishPriceModels when that model has it; otherwise the
                // cached spec is used. Either way one portion is ordered here, and the quantity is
                // set afterwards.
                if (dishPrice == null || !dishPrice.Specs.Exists(t => t.SpecId == spec.SpecId))
                {
                    newItem = BusinessLogicBiz.OrderOneDish(dish, spec, decimal.One);
                }
                else
                {
                    spec = dishPrice.Specs.FirstOrDefault(t => t.SpecId == spec.SpecId);
                    newItem = BusinessLogicBiz.OrderOneDish(dish, spec, decimal.One);
                }
                // A null from OrderOneDish simply leaves that entry out of the list.
                if (newItem == null)
                {
                    
                    continue;
                }
                // The candidate gets its replacement quantity and is linked to the package line
                // through ParentItemId and to the mandatory slot through PackageId. It is flagged
                // as Sub and given must-request extras from the cooking map, so the replace dialog
                // can show its required choices.
                newItem.MultipleNum = itemNum;
                newItem.ItemNum = newItem.MultipleNum;
                newItem.ParentItemId = CurrentDish.Id;
                newItem.PackageId = packageItem.PackageDish.DishPackageId;
                newItem.PackageReplaceId = replaceId;
                newItem.PackageFlag = OrderDishPackageFlag.Sub;
                newItem.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(newItem.ItemId, _cookingMappingDishIdList.GetValueOrDefault(newItem.ItemId)));
                newItem.PackageAddPrice = addPrice;
                replaceItems.Add(newItem);
            }

            // If no entry produced a candidate, only an error message is shown and no dialog
            // opens.
            if (replaceItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("没有替换菜");
                return;
            }

            // The replace dialog's cooking and feeding callbacks forward to this dialog's own
            // handlers. Edits made there therefore go through the same add, recalculation and
            // stock sync as edits on the main cards.
            var dialogOption = new DialogCompOption
            {
                Title = "选择替换菜",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["ReplaceItems"] = replaceItems,
                    ["CookingMappingDishIdList"] = _cookingMappingDishIdList,
                    ["OnCookingSelected"] = new Func<List<(BiRequestInfo Request, BiDishRequestTypeMapInfo RequestTypeMap)>, OrderItemData, DishMustRequestExtraVModel, Task>(
                        async (data, dish, mustRequestExtraVm) =>
                        {
                            await OnCookingSelected(data, dish, mustRequestExtraVm);
                        }),
                    ["OnChangeFeedingNum"] = new Func<(OrderItemData Feeding, int Offset), OrderItemData, DishMustRequestExtraVModel, Task>(
                        async (data, dish, mustRequestExtraVm) =>
                        {
                            await OnChangeFeedingNum(data, dish, mustRequestExtraVm);
                        })
                }
            };

            var newSelectedItem = await AlertDialog.ShowDialog<GroupPackageReplaceDishDialog, OrderItemData>(dialogOption);
            // The chosen fields are copied onto the existing item rather than swapping the object.
            // The item keeps its Id, ParentItemId and PackageId, and the row in DataSouce stays
            // the same instance.
            if (newSelectedItem != null)
            {
                // 替换
                item.PackageReplaceId = newSelectedItem.PackageReplaceId;
                item.PackageAddPrice = newSelectedItem.PackageAddPrice;
                item.MultipleNum = newSelectedItem.MultipleNum;
                item.ItemNum = item.MultipleNum;
                item.CookItems = newSelectedItem.CookItems;
                item.UnitName = newSelectedItem.UnitName;
                item.UnitId = newSelectedItem.UnitId;
                item.FeedItems = newSelectedItem.FeedItems;
                item.ItemOriginPrice = newSelectedItem.ItemOriginPrice;
                // Recomputed after ItemNum is set, so the new quantity is used. Example: origin
                // 12.5 × 2 portions gives 25, rounded by ToFixed.
                item.ItemActualAmount = (item.ItemOriginPrice * item.ItemNum).ToFixed();
                item.ItemId = newSelectedItem.ItemId;
                item.SpecId = newSelectedItem.SpecId;
                item.ItemName = newSelectedItem.ItemName;
                item.SpecName = newSelectedItem.SpecName;
                item.ItemTypeName = newSelectedItem.ItemTypeName;
                item.ItemTypeExtra = newSelectedItem.ItemTypeExtra;
                // The typed extras are applied through the item's Refresh methods, next to the raw
                // ItemTypeExtra value copied above.
                item.RefreshItemTypeExtra(newSelectedItem.ItemTypeExtraVm);
                item.RefreshDishConfig(newSelectedItem.DishConfig);
                item.RefreshPriceItemExtra(newSelectedItem.PriceItemExtraVm);
                item.ItemSerial = newSelectedItem.ItemSerial;
                item.ItemAlias = newSelectedItem.ItemAlias;
                item.IncomeSubjectId = newSelectedItem.IncomeSubjectId;
                item.IncomeSubjectName = newSelectedItem.IncomeSubjectName;
                item.DepartmentId = newSelectedItem.DepartmentId;
                item.DepartmentName = newSelectedItem.DepartmentName;
                item.EstimatedCosts = newSelectedItem.EstimatedCosts;
                item.TaxRate = newSelectedItem.TaxRate;
                item.ConfirmWeightStatus = newSelectedItem.ConfirmWeightStatus;
                // The replacement may be a different dish or spec, so the temporary stock entries
                // are rebuilt.
                SyncTemporarySaleoutItems();
                StateHasChanged();
            }
        });
    }
    
    /// <summary>
    /// 选择加料或做法
    /// </summary>
    private async Task SelectCookings(OrderItemData item)
    {
        // Opens DishRequestSelectDialog for one picked sub-dish and ignores its return value.
        // Every change arrives through the callbacks, which recompute the must-request types from
        // item.ItemId each time and return the same item.
        await AlertDialog.ShowDialog<DishRequestSelectDialog,DialogResult>(new DialogCompOption
        {
            Title = "请选择加料或做法",
            ModalClass = "m-bs-custom-modal m-bs-custom-modal--90vh",
            ComponentParamters = new Dictionary<string, object>
            {
                ["Dish"] = item,
                ["OnCookingSelected"] = async (OrderItemData dish, List<(BiRequestInfo Request, BiDishRequestTypeMapInfo RequestTypeMap)> data) =>
                {
                    var mustRequestExtraVm = OrderDishHelper.GetDishMustRequestTypes(item.ItemId,
                        _cookingMappingDishIdList.GetValueOrDefault(item.ItemId));
                    await OnCookingSelected(data, dish, mustRequestExtraVm);
                    return item;
                },
                ["OnChangeFeedingNum"] = async (OrderItemData dish, (OrderItemData Feeding, int Offset) data) =>
                {
                    var mustRequestExtraVm = OrderDishHelper.GetDishMustRequestTypes(item.ItemId,
                        _cookingMappingDishIdList.GetValueOrDefault(item.ItemId));
                    await OnChangeFeedingNum(data, dish, mustRequestExtraVm);
                    return item;
                }
            }
        });
    }

    /// <summary>
    /// Turns each chosen request into an order line through OrderOneRequest for the EndUser
    /// channel. It then adds these lines one by one to the item's combined cooking and feeding
    /// list, recalculates each line's amount, and splits the list back by ItemType. If a positive
    /// request type id is missing from the cache, it returns before anything is applied, so the
    /// whole selection is dropped. A request with type id 0 uses an empty BiRequestTypeInfo.
    /// </summary>
    private Task OnCookingSelected(List<(BiRequestInfo Request, BiDishRequestTypeMapInfo RequestTypeMap)> data,
        OrderItemData item, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        var requestInfos = new List<OrderItemData>();
        foreach (var (request, rt) in data)
        {
            BiRequestTypeInfo requestType = null;
            if (rt.RequestTypeId > 0)
            {
                requestType = DataCache.Instance.RequestTypes.Find(t => t.RequestTypeId == rt.RequestTypeId);
                if (requestType == null)
                {
                    return Task.CompletedTask;
                }
            }
            requestType ??= new BiRequestTypeInfo();
            var itemData = BusinessLogicBiz.OrderOneRequest(item, request, requestType
                , ChannelType.EndUser);
            requestInfos.Add(itemData);
        }

        // Both lists are made non-null first, so the merge and the split below never see null.
        item.FeedItems ??= [];
        item.CookItems ??= [];
        if (!requestInfos.IsNullOrEmpty())
        {
            foreach (var feedOrCook in requestInfos)
            {
                // The combined list is rebuilt from the current CookItems and FeedItems on every
                // pass. Each added request therefore sees the lines added by the requests before
                // it.
                List<OrderItemData> orderItems = [.. item.CookItems ?? [], .. item.FeedItems ?? []];
                OrderModel.AddOrderItemCookingOrFeeding(orderItems, item, feedOrCook, mustRequestExtraVm);
                foreach (var orderItem in orderItems)
                {
                    OrderModel.CalcFeedingOrCookingAmount(orderItem);
                }
                item.FeedItems?.Clear();
                item.CookItems?.Clear();
                // Only Cook and Feeding lines are kept. Any other ItemType returned from
                // AddOrderItemCookingOrFeeding is dropped.
                item.CookItems = orderItems.Where(t => t.ItemType == OrderDishItemType.Cook).ToList();
                item.FeedItems = orderItems.Where(t => t.ItemType == OrderDishItemType.Feeding).ToList();
            }
        }
        // Cooking and feeding can affect stock, so the temporary entries are refreshed.
        SyncTemporarySaleoutItems();
        return Task.FromResult(item);
    }

    /// <summary>
    /// Applies the offset to one feeding line through ChangeOrderItemFeedingNum, keeps only Feeding
    /// lines, and recalculates each remaining line's amount. CookItems are not touched.
    /// </summary>
    private Task OnChangeFeedingNum(
        (OrderItemData Feeding, int Offset) data
        , OrderItemData item, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        item.FeedItems ??= [];
        OrderModel.ChangeOrderItemFeedingNum(item.FeedItems, item, data.Feeding, data.Offset, mustRequestExtraVm);
        item.FeedItems = item.FeedItems.Where(t => t.ItemType == OrderDishItemType.Feeding).ToList();
        foreach (var orderItem in item.FeedItems)
        {
            OrderModel.CalcFeedingOrCookingAmount(orderItem);
        }
        SyncTemporarySaleoutItems();
        return Task.FromResult(item);
    }

    /// <summary>
    /// Asks the current SaleoutStateManager about a dish. Callers pass spec ids as the second
    /// argument. Without a current manager, SaleoutCheckResult.Empty is used.
    /// </summary>
    public (bool IsSaleout, decimal LeftNum) CheckDishSaleoutData(long dishId, long unitId)
    {
        var result = SaleoutStateManager.Current?.CheckDish(dishId, unitId, 0) ?? SaleoutCheckResult.Empty;
        return (result.IsSaleout, result.LeftNum);
    }

    /// <summary>
    /// Replaces the plain cancel in coupon mode. The dialog closes only on a Yes answer; any other
    /// answer leaves it open with the selection intact.
    /// </summary>
    public async Task GroupCouponOrderDishCancel()
    {
        var result = await AlertDialog.ShowConfirm($"团购券已核销，是否取消点单或稍后点单？", "操作提示", true, true, Size.Small, "确认", "取消");
        if (result == DialogResult.Yes)
        {
            await Close();
        }
    }

    /// <summary>
    /// Submits for the current coupon only. A null result means a validation message was already
    /// shown, so the dialog stays open. The stock entries are cleared after the callback and before
    /// the dialog closes with an empty list.
    /// </summary>
    public async Task SubmitForGroup()
    {
        await Invoke(async () =>
        {
            var selectedDishes = await GetPackageDishResult();
            if (selectedDishes == null) return;
            await GroupOrderDishFunc(false, selectedDishes);
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
            await Close([]);
        });
    }

    /// <summary>
    /// Same as SubmitForGroup, except GroupOrderDishFunc receives true so the caller can apply this
    /// selection to all remaining coupons.
    /// </summary>
    public async Task SubmitForGroupAll()
    {
        await Invoke(async () =>
        {
            var selectedDishes = await GetPackageDishResult();
            if (selectedDishes == null) return;
            await GroupOrderDishFunc(true, selectedDishes);
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
            await Close([]);
        });
    }

    /// <summary>
    /// Validates the current picks and returns them, or returns null after showing a message. The
    /// checks are group rules, then non-empty, then sold-out. Portion totals add up MultipleNum
    /// over rows with positive ItemNum.
    /// </summary>
    private Task<List<PackageOrderDishViewModel>> GetPackageDishResult()
    {
        return Invoke(async () =>
        {
            var selectedDishes = new List<PackageOrderDishViewModel>();
            //循环分组判断是否有不满足购买的分组
            PackageGroups.ForEach(o =>
            {
                // Rows with positive quantity from every group are collected first, before any
                // group is checked.
                selectedDishes.AddRange(o.DataSouce.Where(t => t.OrderDishModel.ItemNum > 0));
            });

            foreach (var package in PackageGroups)
            {
                // GroupType 1 needs an exact total equal to DishMinSellCount. Example: minimum 2
                // with picks of 1 and 2 portions gives 3 ≠ 2, so it fails.
                if (package.PackageGroup.PackageGroup.GroupType == 1)
                {
                    //必选
                    var totalItemNum = package.DataSouce.Where(g => g.OrderDishModel.ItemNum > 0).Sum(g => g.OrderDishModel.MultipleNum);
                    if (totalItemNum != package.PackageGroup.PackageGroup.DishMinSellCount)
                    {
                        await AlertDialog.ShowConfirm(
                            $"分组【{package.PackageGroup.PackageGroup.GroupName}】可选应选份数为：{package.PackageGroup.PackageGroup.DishMinSellCount}，当前可选已点份数为：{totalItemNum:g0}"
                            , "操作提示", false, true, Size.Small, "确认", "取消");
                        return null;
                    }
                }

                // GroupType 2 checks its minimum and maximum only when each is positive, so a zero
                // bound means no limit on that side.
                if (package.PackageGroup.PackageGroup.GroupType == 2)
                {
                    //可选
                    var totalItemNum = package.DataSouce.Where(g => g.OrderDishModel.ItemNum > 0).Sum(g => g.OrderDishModel.MultipleNum);
                    if (package.PackageGroup.PackageGroup.DishMinSellCount > 0)
                    {
                        if (totalItemNum < package.PackageGroup.PackageGroup.DishMinSellCount)
                        {
                            await AlertDialog.ShowConfirm(
                                $"分组【{package.PackageGroup.PackageGroup.GroupName}】设置的最小可选商品份数为：{package.PackageGroup.PackageGroup.DishMinSellCount}，当前可选已点份数为：{totalItemNum:g0}"
                                , "操作提示", false, true, Size.Small, "确认", "取消");
                            return null;
                        }
                    }

                    if (package.PackageGroup.PackageGroup.DishMaxSellCount > 0)
                    {
                        if (totalItemNum > package.PackageGroup.PackageGroup.DishMaxSellCount)
                        {
                            await AlertDialog.ShowConfirm(
                                $"分组【{package.PackageGroup.PackageGroup.GroupName}】设置的最大可选商品份数为：{package.PackageGroup.PackageGroup.DishMaxSellCount}，当前可选已点份数为：{totalItemNum:g0}"
                                , "操作提示", false, true, Size.Small, "确认", "取消");
                            return null;
                        }
                    }
                }
            }

            selectedDishes = selectedDishes.Where(t => t.OrderDishModel.ItemNum > 0).ToList();
            if (selectedDishes.Count == 0)
            {
                // An empty selection throws a MessageException instead of returning null, so it
                // leaves through the exception path rather than the message-and-null path.
                throw new MessageException("请选择子商品！");
            }

            //检查沽清
            foreach (var selectedDish in selectedDishes)
            {
                // Stock is checked last, using spec ids. The first sold-out pick stops submission.
                if (CheckDishSaleoutData(selectedDish.OrderDishModel.ItemId, selectedDish.OrderDishModel.SpecId).IsSaleout)
                {
                    await AlertDialog.ShowErrorMessage($"商品【{selectedDish.OrderDishModel.ItemName}({selectedDish.OrderDishModel.SpecName})】已沽清");
                    return null;
                }
            }

            return selectedDishes;
        });
    }
    
    /// <summary>
    /// Normal submit: validate, clear the temporary stock entries, then close with the lines built
    /// by SetResult.
    /// </summary>
    public override Task Submit()
    {
        return Invoke(async () =>
        {
            var selectedDishes = await GetPackageDishResult();
            if (selectedDishes == null) return;
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
            await SetResult(selectedDishes);
        });
    }

    /// <summary>
    /// Clears this instance's temporary stock entries on every close path, including the back arrow
    /// and cancel, which skip the submit methods.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
        await base.DisposeAsync();
    }

    /// <summary>
    /// Hands SaleoutStateManager the full current list of picked models from every group each time,
    /// not just the change. A null PackageGroups yields an empty list.
    /// </summary>
    private void SyncTemporarySaleoutItems()
    {
        var selectedItems = PackageGroups?
                                .SelectMany(o => o.DataSouce.Where(t => t.OrderDishModel.ItemNum > 0)
                                    .Select(t => t.OrderDishModel))
                                .ToList()
                            ?? [];
        SaleoutStateManager.SetTemporaryItems(saleoutTempKey, selectedItems, replacedGroupUniFlags);
    }

    /// <summary>
    /// 设置选择结果
    /// </summary>
    private async Task SetResult(List<PackageOrderDishViewModel> selectedDishes)
    {
        // Builds the final lines from the package line, the picks, the base price, the title and
        // the original package quantity, then closes with them.
        var items = OrderDishHelper.SetGroupPackageDishesResult(CurrentDish, selectedDishes, _packageOrgPrice, packageDishName, packageItemNum);
        await Close(items);
    }

    /// <summary>
    /// Computes the total surcharge from three terms, each rounded by ToFixed(2). The first is the
    /// package add prices of picked rows times CurrentDish.ItemNum, used only while that quantity
    /// is positive. The second and third are the ItemOriginAmount of picked rows' feeding and
    /// cooking lines. Example: one +5 pick, quantity 1, and a feeding line of 3 give 8; on a base
    /// of 52 the total is 60.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var addPrice = 0m;
        if (CurrentDish != null && CurrentDish.ItemNum > 0)
        {
            addPrice = PackageGroups.Sum(o => o.DataSouce
                .Where(t => t.OrderDishModel.ItemNum > 0)
                .Sum(s => s.OrderDishModel.PackageAddPrice * CurrentDish.ItemNum)).ToFixed(2);
        }
        addPrice += PackageGroups.Sum(o => o.DataSouce
            .Where(t => t.OrderDishModel.ItemNum > 0 && !t.OrderDishModel.FeedItems.IsNullOrEmpty())
            .Sum(s => s.OrderDishModel.FeedItems.Sum(f => f.ItemOriginAmount))).ToFixed(2);
        addPrice += PackageGroups.Sum(o => o.DataSouce
            .Where(t => t.OrderDishModel.ItemNum > 0 && !t.OrderDishModel.CookItems.IsNullOrEmpty())
            .Sum(s => s.OrderDishModel.CookItems.Sum(c => c.ItemOriginAmount))).ToFixed(2);

        // The header counts cover GroupType 1 groups only. mustCount adds their DishMinSellCount,
        // and selectedCount adds ItemNum of their picked rows.
        var mustCount = 0m;
        var selectedCount = 0m;
        foreach (var group in PackageGroups.Where(t => t.PackageGroup.PackageGroup.GroupType == 1))
        {
            mustCount += group.PackageGroup.PackageGroup.DishMinSellCount;
            selectedCount += group.DataSouce.Where(g => g.OrderDishModel.ItemNum > 0).Sum(g => g.OrderDishModel.ItemNum);
        }
        var packagePrice = (_packageOrgPrice + addPrice).ToFixed(2);

        // Sequence numbers are fixed literals. New content needs unused numbers of its own so
        // Blazor's diffing keeps matching the same elements across renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "OrderGroupPackageDishDialog");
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
        // The back arrow closes without a result. DisposeAsync then clears the stock entries.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(16, CssScope);
        builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {CssScope}></i>");
        builder.AddMarkupContent(18, $"<span {CssScope}>返回</span>");
        builder.CloseElement();
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "m-navbar__title");
        builder.AddAttribute(21, CssScope);
        builder.AddContent(22, packageDishName);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "navbar__desc");
        builder.AddAttribute(25, CssScope);
        builder.OpenElement(26, "span");
        builder.AddAttribute(27, CssScope);
        builder.AddMarkupContent(28, "套餐需要选择");
        builder.AddContent(29, mustCount.ToString("g0"));
        builder.AddMarkupContent(30, "项，已选");
        builder.AddContent(31, selectedCount.ToString("g0"));
        builder.AddMarkupContent(32, "项，");
        builder.CloseElement();
        builder.OpenElement(33, "span");
        builder.AddAttribute(34, "class", "navbar__desc--weigh");
        builder.AddAttribute(35, CssScope);
        builder.AddMarkupContent(36, "还差");
        // The remaining count is shown as 0 once more items are picked than required, never as a
        // negative number.
        builder.AddContent(37, mustCount >= selectedCount ? (mustCount - selectedCount).ToString("g0") : "0");
        builder.AddMarkupContent(38, "项");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The footer is rendered inside the pager's content, next to the scrolling body, so the
        // previous/next page buttons in it sit within the pager.
        builder.OpenComponent<AutoPagerComp>(40);
        builder.AddComponentParameter(41, "ItemClassName", "group__item");
        builder.AddComponentParameter(42, "Direction", DirectionType.vertical);
        builder.AddComponentParameter(43, "ChildContent", (RenderFragment)(pagerBuilder =>
        {
            pagerBuilder.OpenElement(44, "main");
            pagerBuilder.AddAttribute(45, "class", "page__body");
            pagerBuilder.AddAttribute(46, CssScope);
            pagerBuilder.OpenComponent<AutoPagerScrollContainerComp>(47);
            pagerBuilder.AddComponentParameter(48, "ClassName", "group j-mouse-y-scroll");
            pagerBuilder.AddComponentParameter(49, "ChildContent", (RenderFragment)RenderGroups);
            pagerBuilder.CloseComponent();
            pagerBuilder.CloseElement();
            RenderFooter(pagerBuilder, addPrice, packagePrice);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// For each group, renders a header with the name and the mandatory portion total (when
    /// mandatory dishes exist). It then shows the rule: the exact count for GroupType 1 or the
    /// min-max range for other positive types. Finally it shows the picked portions and one card
    /// per candidate row.
    /// </summary>
    private void RenderGroups(RenderTreeBuilder builder)
    {
        foreach (var groupData in PackageGroups)
        {
            var group = groupData.PackageGroup.PackageGroup;
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "group__item");
            builder.AddAttribute(102, CssScope);
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "group__header");
            builder.AddAttribute(105, CssScope);
            builder.AddMarkupContent(106, $"<i class=\"iconfont icon-checkbox\" {CssScope}></i>");
            builder.OpenElement(107, "label");
            builder.AddAttribute(108, CssScope);
            builder.AddContent(109, group.GroupName);
            builder.CloseElement();
            if (groupData.PackageGroup.PackageGroupMustDishList.Count > 0)
            {
                builder.OpenElement(110, "span");
                builder.AddAttribute(111, "class", "group__tips");
                builder.AddAttribute(112, CssScope);
                builder.AddMarkupContent(113, "必选份数");
                builder.OpenElement(114, "span");
                builder.AddAttribute(115, "class", "group__tips--weigh");
                builder.AddAttribute(116, CssScope);
                builder.AddContent(117, groupData.PackageGroup.PackageGroupMustDishList.Sum(t => t.PackageDish.SubDishFixNum).ToString("g0"));
                builder.CloseElement();
                builder.AddMarkupContent(118, "份&nbsp;");
                builder.CloseElement();
            }
            // GroupType 0 shows no rule text.
            if (group.GroupType > 0)
            {
                if (group.GroupType == 1)
                {
                    builder.OpenElement(120, "span");
                    builder.AddAttribute(121, "class", "group__tips");
                    builder.AddAttribute(122, CssScope);
                    builder.AddMarkupContent(123, " 可选必选份数 ");
                    builder.OpenElement(124, "span");
                    builder.AddAttribute(125, "class", "group__tips--weigh");
                    builder.AddAttribute(126, CssScope);
                    builder.AddContent(127, group.DishMinSellCount);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(130, "span");
                    builder.AddAttribute(131, "class", "group__tips");
                    builder.AddAttribute(132, CssScope);
                    builder.AddMarkupContent(133, " 可选份数范围 ");
                    builder.OpenElement(134, "span");
                    builder.AddAttribute(135, "class", "group__tips--weigh");
                    builder.AddAttribute(136, CssScope);
                    builder.AddContent(137, group.DishMinSellCount);
                    builder.CloseElement();
                    builder.AddMarkupContent(138, " 至 ");
                    builder.OpenElement(139, "span");
                    builder.AddAttribute(140, "class", "group__tips--weigh");
                    builder.AddAttribute(141, CssScope);
                    builder.AddContent(142, group.DishMaxSellCount);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.OpenElement(150, "span");
            builder.AddAttribute(151, "class", "group__tips");
            builder.AddAttribute(152, CssScope);
            builder.AddMarkupContent(153, " &nbsp;已选 ");
            builder.OpenElement(154, "span");
            builder.AddAttribute(155, "class", "group__tips--selected");
            builder.AddAttribute(156, CssScope);
            // This shown count adds ItemNum of every picked row, mandatory rows included, while
            // validation adds MultipleNum.
            builder.AddContent(157, groupData.DataSouce.Where(g => g.OrderDishModel.ItemNum > 0).Sum(g => g.OrderDishModel.ItemNum).ToString("g0"));
            builder.CloseElement();
            builder.AddMarkupContent(158, " 份 ");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(160, "div");
            builder.AddAttribute(161, "class", "group__body");
            builder.AddAttribute(162, CssScope);
            if (!groupData.DataSouce.IsNullOrEmpty())
            {
                foreach (var dish in groupData.DataSouce)
                {
                    RenderDishCard(builder, groupData, dish);
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Renders one candidate: a tag row (sold out, count, replaced, mandatory, weighed, stock
    /// left), the name and spec with any surcharge, an optional cooking button and summary, and
    /// either a replace button for mandatory rows or a quantity stepper.
    /// </summary>
    private void RenderDishCard(RenderTreeBuilder builder, PackageGroupData groupData, PackageOrderDishViewModel dish)
    {
        var saleout = CheckDishSaleoutData(dish.OrderDishModel.ItemId, dish.OrderDishModel.SpecId);
        var dishName = dish.OrderDishModel.ItemName;
        var addPriceText = "";
        var cookingDesc = dish.OrderDishModel.GetFeedingOrCookingDesc();
        if (dish.OrderDishModel.PackageAddPrice > 0)
        {
            addPriceText = dish.OrderDishModel.PackageAddPrice.ToString("g0");
        }

        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "dish-card " + (saleout.IsSaleout ? "disabled" : "") + " " + (dish.OrderDishModel.ItemNum > 0 ? "active" : ""));
        // Clicking the whole card goes to DishItemClick. The inner buttons stop propagation so
        // they do not trigger it as well.
        builder.AddAttribute(202, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DishItemClick(dish, groupData)));
        builder.AddAttribute(203, CssScope);
        builder.OpenElement(204, "div");
        builder.AddAttribute(205, "class", "dish-card__top");
        builder.AddAttribute(206, CssScope);
        if (saleout.IsSaleout)
        {
            builder.AddMarkupContent(207, $"<div class=\"dish-card__tag dish-card__tag--saleout\" {CssScope}>已售罄</div>");
        }
        if (dish.OrderDishModel.ItemNum > 0)
        {
            builder.OpenElement(208, "div");
            builder.AddAttribute(209, "class", "dish-card__tag dish-card__tag--num");
            builder.AddAttribute(210, CssScope);
            builder.AddContent(211, dish.OrderDishModel.ItemNum.ToString("g0"));
            builder.CloseElement();
        }
        if (dish.OrderDishModel.PackageReplaceId > 0)
        {
            builder.AddMarkupContent(212, $"<div class=\"dish-card__tag dish-card__tag--replace\" {CssScope}>替换菜</div>");
        }
        if (dish.IsPackageMust)
        {
            builder.AddMarkupContent(213, $"<div class=\"dish-card__tag dish-card__tag--must\" {CssScope}>必选</div>");
        }
        if (dish.Dish.IsConfirmWeight == 1)
        {
            builder.AddMarkupContent(214, $"<div class=\"dish-card__tag dish-card__tag--weigh\" {CssScope}>称重</div>");
        }
        // The stock-left tag appears only when the check reports a positive remaining quantity.
        if (saleout.LeftNum > 0)
        {
            builder.OpenElement(215, "div");
            builder.AddAttribute(216, "class", "dish-card__tag dish-card__tag--surplus");
            builder.AddAttribute(217, CssScope);
            builder.AddMarkupContent(218, "余量");
            builder.AddContent(219, saleout.LeftNum.ToString("g0"));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(220, "div");
        builder.AddAttribute(221, "class", "dish-card__content");
        builder.AddAttribute(222, CssScope);
        builder.OpenElement(223, "div");
        builder.AddAttribute(224, "class", "dish-card__name");
        builder.AddAttribute(225, CssScope);
        builder.AddContent(226, dishName);
        builder.CloseElement();
        builder.OpenElement(227, "div");
        builder.AddAttribute(228, "class", "dish-card__unit");
        builder.AddAttribute(229, CssScope);
        builder.OpenElement(230, "div");
        builder.AddAttribute(231, CssScope);
        builder.AddContent(232, dish.OrderDishModel.SpecName);
        builder.CloseElement();
        if (!addPriceText.IsNullOrWhiteSpace())
        {
            builder.OpenElement(233, "div");
            builder.AddAttribute(234, "class", "dish-card__unit--price");
            builder.AddAttribute(235, CssScope);
            builder.AddMarkupContent(236, $"<span {CssScope}>+</span>");
            builder.OpenElement(237, "span");
            builder.AddAttribute(238, CssScope);
            builder.AddMarkupContent(239, "￥");
            builder.AddContent(240, addPriceText);
            builder.CloseElement();
            builder.CloseElement();
        }
        // The cooking button appears only on picked dishes that have request maps. It gets the red
        // class while no cooking or feeding has been chosen yet.
        if (dish.OrderDishModel.ItemNum > 0 && _cookingMappingDishIdList.ContainsKey(dish.OrderDishModel.ItemId))
        {
            builder.OpenElement(241, "div");
            builder.AddAttribute(242, "class", "dish-card__cooking-btn " + (cookingDesc.IsNullOrWhiteSpace() ? "dish-card__cooking-btn--red" : ""));
            builder.AddEventStopPropagationAttribute(243, "onclick", true);
            builder.AddAttribute(244, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCookings(dish.OrderDishModel)));
            builder.AddAttribute(245, CssScope);
            builder.OpenElement(246, "span");
            builder.AddAttribute(247, CssScope);
            builder.AddContent(248, cookingDesc.IsNullOrWhiteSpace() ? "选择" : "修改");
            builder.AddMarkupContent(249, "做法");
            builder.CloseElement();
            builder.AddMarkupContent(250, $"<i class=\"iconfont icon-deposit-link\" {CssScope}></i>");
            builder.CloseElement();
        }
        builder.CloseElement();
        if (dish.OrderDishModel.ItemNum > 0 && !cookingDesc.IsNullOrWhiteSpace())
        {
            builder.OpenElement(251, "div");
            builder.AddAttribute(252, "class", "dish-card__cooking");
            builder.AddAttribute(253, CssScope);
            builder.AddContent(254, cookingDesc);
            builder.CloseElement();
        }
        builder.CloseElement();

        // Mandatory rows never get a stepper. The replace button appears only when the group's
        // mandatory entry with this PackageId has replacements.
        if (dish.IsPackageMust)
        {
            var mustItem = groupData.PackageGroup.PackageGroupMustDishList.FirstOrDefault(t => t.PackageDish.DishPackageId == dish.PackageId);
            if (mustItem != null && !mustItem.ReplacePackageDishList.IsNullOrEmpty())
            {
                builder.OpenElement(260, "div");
                builder.AddAttribute(261, "class", "dish-card__replace-btn");
                builder.AddEventStopPropagationAttribute(262, "onclick", true);
                builder.AddAttribute(263, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectReplaceItem(mustItem, dish.OrderDishModel)));
                builder.AddAttribute(264, CssScope);
                builder.AddMarkupContent(265, " 点击替换 ");
                builder.CloseElement();
            }
        }
        else
        {
            // canAdd adds the MultipleNum of other picked non-mandatory rows and this row's own
            // portions, and requires the sum to be below the group maximum. Example: maximum 3 and
            // others hold 2: at 0 portions 2 < 3 allows adding, at 1 portion 3 < 3 disables the
            // plus. With DishMaxSellCount 0 the plus is always disabled.
            var maxSellCount = groupData.PackageGroup.PackageGroup.DishMaxSellCount;
            var canAdd = groupData.DataSouce
                             .Where(t => !t.IsPackageMust && t.OrderDishModel.ItemNum > 0 && t.OrderDishModel.Id != dish.OrderDishModel.Id)
                             .Sum(t => t.OrderDishModel.MultipleNum)
                         + (dish.OrderDishModel.ItemNum > 0 ? dish.OrderDishModel.MultipleNum : 0) < maxSellCount;
            builder.OpenElement(270, "div");
            builder.AddAttribute(271, "class", "dish-card__stepper");
            builder.AddEventStopPropagationAttribute(272, "onclick", true);
            builder.AddAttribute(273, CssScope);
            // An unpicked row shows only a plus button. A picked row shows minus and plus.
            if (dish.OrderDishModel.ItemNum <= 0)
            {
                builder.OpenComponent<Button>(274);
                builder.AddComponentParameter(275, "class", "dish-card__stepper-btn");
                builder.AddComponentParameter(276, "Color", Color.None);
                builder.AddComponentParameter(277, "IsDisabled", !canAdd);
                builder.AddComponentParameter(278, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeDishNum(decimal.One, dish, groupData)));
                builder.AddComponentParameter(279, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(280, $"<i class=\"iconfont icon-plus\" {CssScope}></i>")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(281, "div");
                builder.AddAttribute(282, CssScope);
                builder.OpenComponent<Button>(283);
                builder.AddComponentParameter(284, "class", "dish-card__stepper-btn");
                builder.AddComponentParameter(285, "Color", Color.None);
                // The minus button is never disabled. Going from 1 to 0 portions unpicks the row,
                // because ItemNum follows MultipleNum.
                builder.AddComponentParameter(286, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeDishNum(dish.OrderDishModel.MultipleNum - decimal.One, dish, groupData)));
                builder.AddComponentParameter(287, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(288, $"<i class=\"iconfont icon-minus\" {CssScope}></i>")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(289, "div");
                builder.AddAttribute(290, CssScope);
                builder.OpenComponent<Button>(291);
                builder.AddComponentParameter(292, "class", "dish-card__stepper-btn");
                builder.AddComponentParameter(293, "Color", Color.None);
                builder.AddComponentParameter(294, "IsDisabled", !canAdd);
                builder.AddComponentParameter(295, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChangeDishNum(dish.OrderDishModel.MultipleNum + decimal.One, dish, groupData)));
                builder.AddComponentParameter(296, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(297, $"<i class=\"iconfont icon-plus\" {CssScope}></i>")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the price line (base + surcharge = total) and the action buttons chosen by the
    /// coupon counts, followed by the paging controls.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder, decimal addPrice, decimal packagePrice)
    {
        builder.OpenElement(300, "footer");
        builder.AddAttribute(301, "class", "page__footer");
        builder.AddAttribute(302, CssScope);
        builder.OpenElement(303, "div");
        builder.AddAttribute(304, "class", "page__total");
        builder.AddAttribute(305, CssScope);
        builder.AddMarkupContent(306, $"<label style=\"margin-left: 0.5rem;\" {CssScope}>套餐总价=</label> 套餐价￥");
        builder.AddContent(307, _packageOrgPrice);
        builder.OpenElement(308, "span");
        builder.AddAttribute(309, CssScope);
        builder.AddMarkupContent(310, "+加价￥");
        builder.AddContent(311, addPrice);
        builder.AddMarkupContent(312, "元 = ￥");
        builder.AddContent(313, packagePrice);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(320, "div");
        builder.AddAttribute(321, "class", "page__btns");
        builder.AddAttribute(322, CssScope);
        // Outside coupon mode: plain cancel, which closes without a result, and a confirm whose
        // label reads modify when editing or add otherwise.
        if (CurrentCouponCount == 0 || TotalCouponCount == 0)
        {
            builder.OpenElement(323, "button");
            builder.AddAttribute(324, "class", "m-btn m-btn--sm m-btn--primary-outlined");
            builder.AddAttribute(325, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(326, CssScope);
            builder.AddMarkupContent(327, "取消");
            builder.CloseElement();
            builder.OpenElement(328, "button");
            builder.AddAttribute(329, "class", "m-btn m-btn--sm m-btn--primary-gradient");
            builder.AddAttribute(330, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(331, CssScope);
            builder.AddMarkupContent(332, "确定");
            builder.AddContent(333, IsEdit ? "修改" : "加购");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(334, "button");
            builder.AddAttribute(335, "class", "m-btn m-btn--sm m-btn--primary-outlined");
            builder.AddAttribute(336, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GroupCouponOrderDishCancel));
            builder.AddAttribute(337, CssScope);
            builder.AddMarkupContent(338, "取消");
            builder.CloseElement();
            // More coupons remain after the current one, so there are two buttons: one applies
            // this selection to all coupons, and one applies it to the current coupon number only.
            if (TotalCouponCount > CurrentCouponCount)
            {
                builder.OpenElement(339, "button");
                builder.AddAttribute(340, "class", "m-btn m-btn--sm m-btn--primary-gradient");
                builder.AddAttribute(341, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitForGroupAll));
                builder.AddAttribute(342, CssScope);
                builder.AddMarkupContent(343, "全部按此加购");
                builder.CloseElement();
                builder.OpenElement(344, "button");
                builder.AddAttribute(345, "class", "m-btn m-btn--sm m-btn--primary-gradient");
                builder.AddAttribute(346, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitForGroup));
                builder.AddAttribute(347, CssScope);
                builder.AddMarkupContent(348, "第");
                builder.AddContent(349, CurrentCouponCount);
                builder.AddMarkupContent(350, "张按此加购");
                builder.CloseElement();
            }
            else if (TotalCouponCount == 1)
            {
                builder.OpenElement(351, "button");
                builder.AddAttribute(352, "class", "m-btn m-btn--sm m-btn--primary-gradient");
                builder.AddAttribute(353, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitForGroup));
                builder.AddAttribute(354, CssScope);
                builder.AddMarkupContent(355, "确定加购");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(356, "button");
                builder.AddAttribute(357, "class", "m-btn m-btn--sm m-btn--primary-gradient");
                builder.AddAttribute(358, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitForGroup));
                builder.AddAttribute(359, CssScope);
                builder.AddMarkupContent(360, "第");
                builder.AddContent(361, CurrentCouponCount);
                builder.AddMarkupContent(362, "张按此加购");
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        // Previous and next page controls for the AutoPagerComp wrapping the group list.
        builder.OpenElement(370, "div");
        builder.AddAttribute(371, "class", "paging");
        builder.AddAttribute(372, CssScope);
        builder.OpenComponent<AutoPagerPrevComp>(373);
        builder.AddComponentParameter(374, "ClassName", "paging__btn");
        builder.AddComponentParameter(375, "ChildContent", (RenderFragment)(b =>
        {
            b.AddMarkupContent(376, $"<i class=\"iconfont icon-d-arrow-up\" {CssScope}></i>");
            b.AddMarkupContent(377, $"<span {CssScope}>上一页</span>");
        }));
        builder.CloseComponent();
        builder.OpenComponent<AutoPagerNextComp>(378);
        builder.AddComponentParameter(379, "ClassName", "paging__btn");
        builder.AddComponentParameter(380, "ChildContent", (RenderFragment)(b =>
        {
            b.AddMarkupContent(381, $"<i class=\"iconfont icon-d-arrow-down\" {CssScope}></i>");
            b.AddMarkupContent(382, $"<span {CssScope}>下一页</span>");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
