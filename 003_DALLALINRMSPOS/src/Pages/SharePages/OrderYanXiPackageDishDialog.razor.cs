/*
 * Edits the child dishes of a custom banquet package line: the operator picks dishes from a
 * filtered catalogue on the right and builds a temporary cart on the left, and on confirm the
 * dialog closes with the package line followed by its children. OnInitializedAsync builds a
 * standalone ConsumptionLogic with one order and loads any existing children into it.
 * OrderChildDishInteractive then carries out the cart actions against that object.
 * OnAfterRenderAsync waits for initialisation before it loads the catalogue and fills the order
 * list component. Submit rebuilds the package and child lines with package flags and scaled
 * quantities, and Submit and DisposeAsync both release the temporary sold-out entries registered
 * under this instance's key.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// 客戶个性化宴席套餐
/// </summary>
public class OrderYanXiPackageDishDialog: BaseDialog<List<OrderItemData>>, IOrderChildDishInteractive
{
    /// <summary>
    /// Dish request maps grouped by DishId, rebuilt in InitDishData. orderDishInteractive reads
    /// this field through a delegate, so it sees the dictionary as it is at call time, not the
    /// empty one created here.
    /// </summary>
    private Dictionary<long, List<BiDishRequestMapInfo>> _cookingMappingDishIdList = new ();
    /// <summary>
    /// Captured by reference at render; stays null until the right-hand DishDataListComp has
    /// rendered, so callers check for null before Refresh.
    /// </summary>
    private DishDataListComp? compDishList;
    /// <summary>
    /// Captured at render; its Dishes list is the source Submit, the summary totals and
    /// GetDishOrderNums read from.
    /// </summary>
    private TempPackageOrderDishListComp? compOrderDishList;
    /// <summary>
    /// Package count to restore on submit. It stays 1 for a new package; in edit mode
    /// OnAfterRenderAsync copies CurrentDish.ItemNum here before resetting that to 1.
    /// </summary>
    private decimal packageItemNum = 1;
    /// <summary>
    /// Bound to the name input and written back to CurrentDish on submit only when
    /// CurrentDish.IsTemp == 1.
    /// </summary>
    private string packageDishName = null!;
    /// <summary>
    /// Price kept as the input's text and turned into a decimal with ToDecimal only at submit.
    /// </summary>
    private string packageDishPrice = null!;
    /// <summary>
    /// Token for the startup wait in OnAfterRenderAsync; cancelling it ends both the 5-second delay
    /// and the polling loop.
    /// </summary>
    private readonly CancellationTokenSource cts = new ();
    /// <summary>
    /// 一级分类缓存
    /// </summary>
    private List<BiDishTypeInfo>? _dishTypes;
    /// <summary>
    /// 菜品缓存
    /// </summary>
    private List<DishPriceModel> _dishes = null!;

    /// <summary>
    /// 关键字查询
    /// </summary>
    string keyword = string.Empty;

    /// <summary>
    /// The package line being edited. This dialog changes it in place: ItemNum in edit mode, and
    /// name and price on submit for temporary packages.
    /// </summary>
    [Parameter]
    public OrderItemData CurrentDish { get; set; } = null!;

    /// <summary>
    /// Category list; InitDishData works on a deep clone, so filtering does not change the caller's
    /// list.
    /// </summary>
    [Parameter]
    public List<BiDishTypeInfo> DishTypes { get; set; } = null!;

    /// <summary>
    /// Full dish catalogue; InitDishData filters a deep clone of it into _dishes.
    /// </summary>
    [Parameter]
    public List<DishPriceModel> BaseDishes { get; set; } = null!;

    /// <summary>
    /// Existing child lines of the package. OnInitializedAsync loads them into the cart from a deep
    /// clone, and in edit mode OnAfterRenderAsync also passes this list to
    /// ChangeOrderPackageItemsNum.
    /// </summary>
    [Parameter]
    public List<OrderItemData> EditSubDishes { get; set; } = null!;

    /// <summary>
    /// When true, OnAfterRenderAsync normalises the package to a quantity of 1 before the catalogue
    /// and cart load.
    /// </summary>
    [Parameter]
    public bool IsEdit { get; set; } = false;


    /// <summary>
    /// Set from the order list's selection callback; drives the stepper's number and whether the
    /// spec button is active.
    /// </summary>
    OrderItemData? currentSelectedDish = null; // 当前选中的商品
    /// <summary>
    /// Assigned inside OnInitializedAsync; each cart handler below depends on it, which is why
    /// first render waits for isInited.
    /// </summary>
    OrderChildDishInteractive orderDishInteractive = null!;
    /// <summary>
    /// Set at the end of OnInitializedAsync and polled by OnAfterRenderAsync.
    /// </summary>
    bool isInited = false;

    protected override bool NeedConfirmInputFoucs => true;
    /// <summary>
    /// Captured at render; AfterOrderDish uses it to select the search text.
    /// </summary>
    private DallalinInput searchInput;                // 搜索菜品输入框
    /// <summary>
    /// Per-device local settings loaded by device serial in OnInitializedAsync; AfterOrderDish
    /// reads IsDishSearchReset from it.
    /// </summary>
    PosLocalConfigVModel localConfig = null!;
    /// <summary>
    /// 已經替換了的組模板UNI編碼列表
    /// </summary>
    private List<string> replacedGroupUniFlags = new();
    /// <summary>
    /// 本次编辑器打开期间的临时沽清占用键。
    /// </summary>
    private readonly string saleoutTempKey = $"{nameof(OrderYanXiPackageDishDialog)}_{Guid.NewGuid():N}";

    /// <summary>
    /// Blazor can render before an async OnInitializedAsync finishes, so this waits until isInited
    /// is set. The wait ends early after 5 seconds or when cts is cancelled. After that it loads
    /// the catalogue and pushes the cart into the order list.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            await Invoke(async () =>
            {
                // WhenAny returns as soon as one task ends. If 5 seconds pass first, the code
                // below runs even though initialisation has not finished.
                await Task.WhenAny(
                    Task.Delay(5000, cts.Token),
                    Task.Run(async () =>
                    {
                        while (!isInited && !cts.Token.IsCancellationRequested)
                        {
                            // Polls every 50 ms. The cancellation check stops the loop after cts
                            // is cancelled, but it does not stop on the timeout alone.
                            await Task.Delay(50);
                        }
                    })
                );

                // Editing starts from a package quantity of 1 so that child quantities shown in
                // the cart are per-package. The real count is saved in packageItemNum and put back
                // in Submit.
                if (IsEdit)
                {
                    packageItemNum = CurrentDish.ItemNum;
                    CurrentDish.ItemNum = 1;
                    OrderModel.ChangeOrderPackageItemsNum([
                        CurrentDish,
                        ..EditSubDishes
                    ]);
                }

                // Must run before RefreshOrderDishes and after the wait, because the catalogue
                // delegates and orderDishInteractive come from initialisation.
                await InitDishData();

                await RefreshOrderDishes();
            });
            // Re-render once so the captured components, the summary totals and the enabled state
            // of the buttons reflect the loaded data.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Compares by Id. A null item matches only when nothing is selected, because both sides are
    /// then null.
    /// </summary>
    bool IsSelectedItem(OrderItemData item)
    {
        return item?.Id == currentSelectedDish?.Id;
    }

    /// <summary>
    /// Passed to the order list so it can mark lines that still need a required request chosen.
    /// </summary>
    bool HasMustRequest(OrderItemData item)
    {
        return ConsumptionLogic.NeedMustSelectRequest(item);
    }

    /// <summary>
    /// 检查菜品出品沽清，提取菜品ID与规格ID，与SaleoutStateManager解耦
    /// </summary>
    private static SaleoutCheckResult CheckDishSaleout(DishPriceModel dish)
    {
        // The callback asks the current SaleoutStateManager about a dish and spec with a quantity
        // of 0m. If no manager is current, it reports SaleoutCheckResult.Empty.
        return SaleoutStateManager.BuildDishSaleoutResult(dish, (dishId, specId) =>
            SaleoutStateManager.Current?.CheckDish(dishId, specId, 0m) ?? SaleoutCheckResult.Empty);
    }

    /// <summary>
    /// 组件初始化
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        // All setup runs inside one Invoke and must finish before isInited is set below.
        await Invoke(async () =>
        {
            // Device serial selects which local config applies to this terminal.
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            // Builds a cart from scratch from the package line's consumption, shop, org, brand and
            // business date. It has empty payment, promo and deposit lists and one order with no
            // fees, so cart edits in this dialog go into this object.
            ConsumptionLogic consumptionLogic = ConsumptionLogic.CreateConsumptionLogic(
                new ConsumptionData
                {
                    Id = CurrentDish.ConsumptionId,
                    ShopCode = CurrentDish.ShopCode,
                    ShopName = CurrentDish.ShopName,
                    OrgId = CurrentDish.OrgId,
                    BrandId = CurrentDish.BrandId,
                    BusinessDate = CurrentDish.BusinessDate,
                },
                new List<ConsumptionPayVModel>(),
                new List<ConsumptionPromoData>(),
                new List<ConsumptionDepositData>(),
                new List<OrderModel> {
                    new OrderModel(
                        new OrderData() {
                            Id = CurrentDish.OrderId,
                            TableId = CurrentDish.TableId,
                            ShopCode = CurrentDish.ShopCode,
                            ShopName = CurrentDish.ShopName,
                            OrgId = CurrentDish.OrgId,
                            BrandId = CurrentDish.BrandId,
                            BusinessDate = CurrentDish.BusinessDate,
                        },
                        new List<OrderFeeData>()
                    )
                }
            );
            // Works on a deep clone so loading the children into the cart does not alter the
            // caller's EditSubDishes.
            List<OrderItemData> copyDishes = EditSubDishes.DeepCloneByEmit();
            if (!copyDishes.IsNullOrEmpty())
            {
                // 取出套餐的唯一编码
                this.replacedGroupUniFlags = EditSubDishes.Select(t => t.GroupUniFlag).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                foreach (OrderItemData item in copyDishes)
                {
                    // Child ItemNum was stored as package count × MultipleNum. Resetting it to
                    // MultipleNum shows the per-package count. For example, 2 per package in a
                    // package of 3 is stored as 6 and loads as 2.
                    item.ItemNum = item.MultipleNum;
                    // Package markers are cleared so the cart treats each child as a plain item
                    // until Submit marks it again.
                    item.PackageFlag = OrderDishPackageFlag.Null;
                    item.ParentItemId = 0;
                    item.PackageType = OrderDishPackageType.Null;
                    item.IsShopCart = true;
                    // Children and their feed and cook lines are added to the same OrderItems list
                    // side by side. RefreshOrderDishes later keeps only Item-type lines for
                    // display.
                    consumptionLogic.MainOrder.OrderItems.Add(item);
                    if (!item.FeedItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData feed in item.FeedItems)
                        {
                            consumptionLogic.MainOrder.OrderItems.Add(feed);
                        }
                    }
                    if (!item.CookItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData cok in item.CookItems)
                        {
                            consumptionLogic.MainOrder.OrderItems.Add(cok);
                        }
                    }
                }
            }

            packageDishName = CurrentDish.ItemName;
            packageDishPrice = CurrentDish.ItemOriginPrice.ToStr();

            // The dialog passes itself in as the container. The source type tells the shared
            // helper that orders come from this package editor.
            orderDishInteractive = new OrderChildDishInteractive(this, consumptionLogic, this, OrderDishHelper.OrderDishFromType.OrderYanXiPackageDish);
            // The lambdas read the fields when called, so they return the filtered lists that
            // InitDishData assigns later.
            orderDishInteractive.GetAllDishes = () => _dishes;
            orderDishInteractive.GetAllDishTypes = () => _dishTypes!;
            orderDishInteractive.GetCookingMappingDishIdList = () => this._cookingMappingDishIdList;
        });

        await base.OnInitializedAsync();
        // Set after the base initialisation, so OnAfterRenderAsync only continues once
        // orderDishInteractive and localConfig exist or the wait times out.
        isInited = true;
    }

    /// <summary>
    /// Builds the catalogue for the right-hand list. The later steps need _dishes to be filtered
    /// first, because category trimming depends on which dishes remain.
    /// </summary>
    private async Task InitDishData()
    {
        // Cloned so the category trimming below leaves the DishTypes parameter unchanged.
        _dishTypes = DishTypes.DeepCloneByEmit();
        // 过滤出客户要求所提供餐点
        _dishes = BaseDishes.DeepCloneByEmit()
            .FindAll(t => t.Dish.DishProperty >= DishPropertyType.Common && t.Dish.DishProperty <= DishPropertyType.单品推荐 && t.Dish.IsEnable == 1 && t.Dish.IsFeedingDish == 0);

        // Groups all cached request maps by dish, so lookups by dish id return that dish's whole
        // list.
        _cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId)
            .ToDictionary(k => k.Key, d => d.ToList());
        // Categories that hold at least one of the remaining dishes.
        List<BiDishTypeInfo> useDishTypes = _dishTypes.FindAll(o => _dishes.Exists(t => t.DishType.DishTypeId == o.DishTypeId));
        // Keeps a category if it is one of those used categories and has a parent (ParentId > 0),
        // or if it is the parent of a used category. Top-level categories with no used child are
        // dropped.
        _dishTypes = _dishTypes.FindAll(o => useDishTypes.Exists(t => t.DishTypeId == o.DishTypeId && t.ParentId > 0 || t.ParentId == o.DishTypeId));

        // The list may not have rendered yet on first load. It then reads the data itself through
        // GetDishDatas when it appears.
        if (compDishList is not null)
        {
            await compDishList!.Refresh();
        }

    }

    /// <summary>
    /// Returns empty lists in place of nulls so the dish list can call this before InitDishData has
    /// run.
    /// </summary>
    Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
    {
        return Tuple.Create(_dishTypes ?? [], _dishes ?? []);
    }

    /// <summary>
    /// A null selection is stored as well, which clears the stepper number and disables the spec
    /// button on the next render.
    /// </summary>
    async Task OnOrderDishItemSelected(OrderItemData dish)
    {
        currentSelectedDish = dish;
        if (dish is null)
        {
            return;
        }
        await Task.CompletedTask;
    }

    /// <summary>
    /// 清空
    /// </summary>
    private Task ClearAll()
    {
        // Clears the cart held by orderDishInteractive; the clear button only renders while the
        // order list has dishes.
        return orderDishInteractive.ClearAll();
    }

    /// <summary>
    /// 加号
    /// </summary>
    /// <returns></returns>
    private async Task OnAddNum()
    {
        // The stepper and toolbar handlers below all work through orderDishInteractive on the
        // selected cart line.
        await orderDishInteractive.AddItemNum();
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <returns></returns>
    private Task OnDelete()
    {
        return orderDishInteractive.DeleteItem();
    }

    /// <summary>
    /// 更改数量
    /// </summary>
    /// <returns></returns>
    private async Task OnChangeNum()
    {
        await orderDishInteractive.ChangeItemNum();
    }

    /// <summary>
    /// 减号
    /// </summary>
    /// <returns></returns>
    private async Task OnSubtractNum()
    {
        await orderDishInteractive.SubtractItemNum();
    }

    /// <summary>
    /// 改规格
    /// </summary>
    /// <returns></returns>
    private async Task OnChnageSpec()
    {
        await orderDishInteractive.ChnageItemSpec();
    }

    /// <summary>
    /// 单品备注
    /// </summary>
    /// <returns></returns>
    private Task OnItemRemark()
    {
        return orderDishInteractive.ChangeItemRemark();
    }

    /// <summary>
    /// 下单
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>

    private async Task OnOrderDish(DishClickEventData data)
    {
        try
        {
            await orderDishInteractive.OnOrderDish(data);
        }
        finally
        {
            await AfterOrderDish();
        }
    }

    /// <summary>
    /// Only acts when there is a search keyword. If the device config has IsDishSearchReset == 1,
    /// the keyword is cleared. The cleared keyword reaches the dish list as SearchKeyword on the
    /// next render. Otherwise the search text is selected so the next input replaces it.
    /// </summary>
    public async Task AfterOrderDish()
    {
        if (!keyword.IsNullOrWhiteSpace())
        {
            if (localConfig.IsDishSearchReset == 1)
            {
                keyword = string.Empty;
                return;
            }
            if (searchInput is not null)
            {
                await searchInput!.SelectAllTextAsync();
            }
        }
    }

    /// <summary>
    /// Validates, then builds the result list with the package line first and its children after
    /// it. The order of checks decides which message the operator sees: a missing name (temporary
    /// packages only), then an empty cart, then a wrong package type.
    /// </summary>
    public override Task Submit()
    {
        return Invoke(async () =>
        {
            if (CurrentDish.IsTemp == 1)
            {
                if (string.IsNullOrWhiteSpace(packageDishName))
                {
                    throw new MessageException("请输入套餐名称！");
                }
                CurrentDish.ItemName = packageDishName.Trim();
                // Price text is converted here; the name check above applies only to temporary
                // packages.
                CurrentDish.ItemOriginPrice = packageDishPrice.ToDecimal();
            }
            // Reads the lines shown in the order list, which RefreshOrderDishes fills with
            // Item-type cart lines.
            List<OrderItemData> dishes = compOrderDishList!.Dishes;
            if (dishes.Count == 0)
            {
                throw new MessageException("当前没有子商品！");
            }
            if (CurrentDish.PackageType != OrderDishPackageType.Consume)
            {
                throw new MessageException("套餐不存在！");
            }

            if (CurrentDish.IsTemp == 1)
            {
                CurrentDish.ItemName = packageDishName;
                CurrentDish.ItemOriginPrice = packageDishPrice.ToDecimal();
            }

            List<OrderItemData> orderDishes = new();
            orderDishes.AddRange(dishes);

            if (orderDishes.Count == 0)
            {
                throw new MessageException("请选择套餐子商品！");
            }

            // 返回的最终商品列表
            List<OrderItemData> returnDishes = new();
            // The price after ToFixed(2) is used as the basis for the package's origin price.
            decimal covertPrice = CurrentDish.ItemOriginPrice.ToFixed(2);
            // 套餐商品
            OrderItemData packageOrderItem = CurrentDish.DeepCloneByEmit();
            packageOrderItem.DishProperty = OrderDishProperty.Combo;
            packageOrderItem.PackageFlag = OrderDishPackageFlag.PackageItem;
            packageOrderItem.PackageType = OrderDishPackageType.Consume;
            // Scales the price back up by the discount percentage, and a Discount of 0 counts as
            // 100. Example: price 88.00 with Discount 80 gives 88.00 × 100 / 80 = 110.00, and with
            // Discount 0 it stays 88.00.
            covertPrice = covertPrice * 100 / (CurrentDish.Discount == 0 ? 100 : CurrentDish.Discount);
            if (CurrentDish.IsTemp == 1)
            {
                packageOrderItem.ItemOriginPrice = covertPrice;
            }
            else
            {
                packageOrderItem.ItemOriginPrice = covertPrice;
            }
            // **************   开始：处理加料组合的菜品数量 *************
            List<OrderItemData> copyOrderDishes = orderDishes.DeepCloneByEmit();
            // Only Item-type lines are re-parented and rescaled; any other line in the clone is
            // returned unchanged.
            foreach (OrderItemData orderItem in copyOrderDishes)
            {
                if (orderItem.ItemType == OrderDishItemType.Item)
                {
                    // Links the child to the package clone, whose Id is the same as CurrentDish's.
                    orderItem.ParentItemId = packageOrderItem.Id;
                    orderItem.DishProperty = OrderDishProperty.ComboItem;
                    orderItem.PackageFlag = OrderDishPackageFlag.PackageItemChild;
                    orderItem.PackageType = OrderDishPackageType.Consume;
                    orderItem.PackageName = packageOrderItem.PackageName;
                    // The cart quantity becomes the per-package multiple. It is then multiplied by
                    // the package clone's current ItemNum, which is still CurrentDish's value at
                    // this point: 1 in edit mode after the reset, otherwise the passed quantity.
                    // For example, 2 per package × 1 = 2.
                    orderItem.MultipleNum = orderItem.ItemNum;
                    orderItem.ItemNum = packageOrderItem.ItemNum * orderItem.MultipleNum;
                    // Package children are always returned with IsTakeOut set to 0.
                    orderItem.IsTakeOut = 0; // 不允许打包
                    if (!orderItem.FeedItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData feedOrderItem in orderItem.FeedItems)
                        {
                            // Feed and cook lines follow their parent: each becomes its own
                            // MultipleNum times the parent's new ItemNum. For example, 1 × 2 = 2.
                            feedOrderItem.ItemNum = feedOrderItem.MultipleNum * orderItem.ItemNum;
                        }
                    }
                    if (!orderItem.CookItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData cookOrderItem in orderItem.CookItems)
                        {
                            cookOrderItem.ItemNum = cookOrderItem.MultipleNum * orderItem.ItemNum;
                        }
                    }
                }
            }
            // 先添加套餐商品单据
            returnDishes.Add(packageOrderItem);
            // Children follow the package line, so the list starts with the package.
            returnDishes.AddRange(copyOrderDishes);
            // **************   结束：处理加料组合的菜品数量 *************
            packageOrderItem.ItemNum = this.packageItemNum;
            // 重新处理主商品的数量
            OrderModel.ChangeOrderPackageItemsNum(returnDishes);
            // Releases this editor's temporary sold-out entries before closing with the result.
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
            await this.Close(returnDishes);
        });   
    }

    /// <summary>
    /// Also clears the temporary sold-out entries when the dialog closes without submitting.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
        await base.DisposeAsync();
    }

    /// <summary>
    /// Only Item-type cart lines go to the order list; feed and cook lines stay in the cart object.
    /// </summary>
    public async Task RefreshOrderDishes()
    {
        await this.compOrderDishList!.ResetAllOrderDishes(orderDishInteractive.GetShopCartItems().FindAll(t => t.ItemType == OrderDishItemType.Item));
    }

    /// <summary>
    /// Registers the current cart under this instance's key, together with the group flags taken
    /// from the original children. The catalogue is then redrawn so sold-out states reflect it.
    /// </summary>
    public async Task RefreshDishSaleOutCacheData()
    {
        List<OrderItemData> dishItems = orderDishInteractive.GetShopCartItems();
        SaleoutStateManager.SetTemporaryItems(saleoutTempKey, dishItems, this.replacedGroupUniFlags);
        if (compDishList is not null)
        {
            await compDishList!.Refresh();
        }
    }

    /// <summary>
    /// Toolbar variant: acts on the order list's selected line and raises a message when none is
    /// selected.
    /// </summary>
    private async Task OnMustRequestSelect()
    {
        await Invoke(() =>
        {
            OrderItemData dish = CheckIsEmptySelectedDish(throwErrMsg: true)!;
            return orderDishInteractive.MustRequestSelect(dish);
        });
    }

    /// <summary>
    /// Row variant: the order list passes the line directly, so no selection check is needed.
    /// </summary>
    private async Task OnMustRequestSelect(OrderItemData item)
    {
        await Invoke(async () =>
        {
            await orderDishInteractive.MustRequestSelect(item);
        });
    }

    /// <summary>
    /// Reads the order list component's selection, not currentSelectedDish. It returns null without
    /// throwing when throwErrMsg is false, and uses a default message when errMsg is blank.
    /// </summary>
    public OrderItemData? CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true)
    {
        OrderItemData? item = compOrderDishList!.SelectedDish;
        if (item == null)
        {
            if (throwErrMsg)
            {
                throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
            }
        }

        return item;
    }

    /// <summary>
    /// 获取当前菜品的数量（已下单 + 购物车）
    /// </summary>
    decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
    {
        // Counts only the lines in the order list, and uses an empty list before that component
        // exists.
        return OrderDishHelper.GetDishOrderNums(compOrderDishList?.Dishes ?? [], arg);
    }

    /// <summary>
    /// Lets code outside this component ask the dialog to re-render.
    /// </summary>
    public void ContainerStateHasChanged()
    {
        StateHasChanged();
    }

    /// <summary>
    /// Hand-written render tree. The sequence numbers are fixed literals so Blazor's diff can match
    /// elements between renders, so they must stay unique and in order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, "data-flag", "OrderYanXiPackageDishDialog");

        // 顶部导航
        builder.OpenElement(3, "header");
        builder.AddAttribute(4, "class", "page__header");
        builder.OpenElement(5, "nav");
        builder.AddAttribute(6, "class", "m-navbar");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-navbar__left");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-navbar__menu");
        // The back button closes without a result and does not run Submit.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i>");
        builder.AddMarkupContent(13, "<span>返回</span>");
        builder.CloseElement();
        builder.AddMarkupContent(14, "<div class=\"m-navbar__title\">宴席套餐</div>");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-navbar-search m-navbar__search");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "m-navbar-search__content");
        builder.OpenComponent<DallalinInput>(19);
        builder.AddComponentParameter(20, "Class", "m-navbar-search__dallalin-input");
        builder.AddComponentParameter(21, "ForceDisabledAutoKeybord", true);
        builder.AddComponentParameter(22, "MaxLength", 30);
        builder.AddComponentParameter(23, "PlaceHolder", "菜品名称、编码、助记码");
        builder.AddComponentParameter(24, "UseInputEvent", true);
        builder.AddComponentParameter(25, "ShowKeyBoard", true);
        builder.AddComponentParameter(26, "KeyBoardType", KeyBoardType.字母);
        builder.AddComponentParameter(27, "KeyboardPosition", KeyboardPosition.ScreenBottomRight);
        builder.AddComponentParameter(28, "Value", keyword);
        // Each keystroke updates keyword. It reaches the dish list through the SearchKeyword
        // parameter on the following render.
        builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => keyword = value));
        builder.AddComponentReferenceCapture(30, value => searchInput = (DallalinInput)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(31, "<div class=\"m-navbar-search__suffix\"><i class=\"iconfont icon-search\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "main");
        builder.AddAttribute(33, "class", "page__main");

        // 左侧：已选子菜
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "page__main-left");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "order");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "order__header");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "order__header-title");
        builder.AddMarkupContent(42, "<div>选择临时套餐子菜</div>");
        // The clear button is shown only while the order list has at least one dish.
        if (compOrderDishList is not null && !compOrderDishList.Dishes.IsNullOrEmpty())
        {
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "class", "m-btn order__clear-btn");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAll));
            builder.AddMarkupContent(46, "清空");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "temp-dish-form");
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "temp-dish-form__item");
        builder.AddMarkupContent(51, "<div class=\"temp-dish-form__label\">名称</div>");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "temp-dish-form__control");
        builder.OpenComponent<DallalinInput>(54);
        builder.AddComponentParameter(55, "Class", "temp-dish-form__dallalin-input");
        builder.AddComponentParameter(56, "InputType", DallalinInput.DallalinInputType.Text);
        builder.AddComponentParameter(57, "KeyBoardType", KeyBoardType.手写);
        builder.AddComponentParameter(58, "ShowClear", true);
        builder.AddComponentParameter(59, "PlaceHolder", "请输入套餐名称");
        // Name and price can only be edited for temporary packages (IsTemp == 1), matching the
        // checks in Submit.
        builder.AddComponentParameter(60, "IsDisabled", CurrentDish.IsTemp != 1);
        builder.AddComponentParameter(61, "Value", packageDishName);
        builder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => packageDishName = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "temp-dish-form__item");
        builder.AddMarkupContent(65, "<div class=\"temp-dish-form__label\">价格</div>");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "temp-dish-form__control");
        builder.OpenComponent<DallalinInput>(68);
        builder.AddComponentParameter(69, "Class", "temp-dish-form__dallalin-stepper");
        builder.AddComponentParameter(70, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(71, "KeyBoardType", KeyBoardType.数字);
        builder.AddComponentParameter(72, "ShowClear", true);
        builder.AddComponentParameter(73, "PlaceHolder", "请输入套餐价格");
        builder.AddComponentParameter(74, "Min", "0");
        builder.AddComponentParameter(75, "Max", "999999.99");
        builder.AddComponentParameter(76, "IsDisabled", CurrentDish.IsTemp != 1);
        builder.AddComponentParameter(77, "Value", packageDishPrice);
        builder.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => packageDishPrice = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "order__body");
        builder.OpenComponent<TempPackageOrderDishListComp>(81);
        builder.AddComponentParameter(82, "OnItemSelcted", new Func<OrderItemData, Task>(OnOrderDishItemSelected));
        builder.AddComponentParameter(83, "IsSelected", new Func<OrderItemData, bool>(IsSelectedItem));
        builder.AddComponentParameter(84, "HasMustRequestEvent", new Func<OrderItemData, bool>(HasMustRequest));
        builder.AddComponentParameter(85, "OnMsutRequestSelectEvent", new Func<OrderItemData, Task>(OnMustRequestSelect));
        // This capture is what Submit, the totals and CheckIsEmptySelectedDish depend on.
        builder.AddComponentReferenceCapture(86, value => compOrderDishList = (TempPackageOrderDishListComp)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "order__footer");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "temp-dish-summary");
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "temp-dish-summary__item");
        builder.AddMarkupContent(93, "<div class=\"temp-dish-summary__label\">已选</div>");
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "temp-dish-summary__control");
        // Counts Item-type lines with ItemId > 0 and sums their ItemNum.
        decimal selectedNum = compOrderDishList?.Dishes?.Where(t => t.ItemId > 0 && t.ItemType == OrderDishItemType.Item).Sum(t => t.ItemNum) ?? 0m;
        builder.AddContent(96, selectedNum.ToString("g0"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "temp-dish-summary__item");
        builder.AddMarkupContent(99, "<div class=\"temp-dish-summary__label\">原价</div>");
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "temp-dish-summary__control");
        builder.OpenElement(102, "span");
        builder.AddAttribute(103, "class", "temp-dish-summary__amount");
        // Sums ItemOriginAmount over every line with ItemId > 0, whatever its item type.
        decimal originAmount = compOrderDishList?.Dishes?.Where(t => t.ItemId > 0).Sum(t => t.ItemOriginAmount) ?? 0m;
        builder.AddContent(104, originAmount.ToString("g0"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<BootstrapBlazor.Components.Button>(105);
        builder.AddComponentParameter(106, "class", "order__bs-button");
        builder.AddComponentParameter(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        // Submit cannot be clicked until the order list exists and holds dishes.
        builder.AddComponentParameter(108, "IsDisabled", compOrderDishList is null || compOrderDishList.Dishes.IsNullOrEmpty());
        builder.AddAttribute(109, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddMarkupContent(110, "确定")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // 操作栏
        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "operate j-mouse-x-scroll");
        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "operate__content");
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "b-shortcut-stepper shortcut-stepper");
        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "b-shortcut-stepper__plus");
        builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddNum));
        builder.AddMarkupContent(120, "<i class=\"fas fa-plus\"></i>");
        builder.CloseElement();
        builder.OpenElement(121, "div");
        builder.AddAttribute(122, "class", "b-shortcut-stepper__num");
        builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChangeNum));
        // Shows the selected line's quantity, or 1 when nothing is selected.
        builder.AddContent(124, (currentSelectedDish?.ItemNum ?? 1m).ToString("g0"));
        builder.CloseElement();
        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "b-shortcut-stepper__minus");
        builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubtractNum));
        builder.AddMarkupContent(128, "<i class=\"fas fa-minus\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "b-shortcut__item");
        builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDelete));
        builder.AddMarkupContent(132, "删除");
        builder.CloseElement();
        builder.OpenElement(133, "div");
        builder.AddAttribute(134, "class", "b-shortcut__item");
        builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnMustRequestSelect)));
        builder.AddMarkupContent(136, "加料/做法");
        builder.CloseElement();
        builder.OpenElement(137, "div");
        builder.AddAttribute(138, "class", "b-shortcut__item");
        builder.AddAttribute(139, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnItemRemark));
        builder.AddMarkupContent(140, "单品备注");
        builder.CloseElement();
        // The spec button is active only when the selected line's base dish has IsMultiSpec == 1.
        // Otherwise a static disabled item with no handler is rendered.
        if (currentSelectedDish is not null && DataCache.Instance.GetBaseDishById(currentSelectedDish.ItemId)?.IsMultiSpec == 1)
        {
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "b-shortcut__item");
            builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChnageSpec));
            builder.AddMarkupContent(144, "规格");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(145, "<div class=\"b-shortcut__item disabled\">规格</div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 右侧：菜品列表
        builder.OpenElement(146, "div");
        builder.AddAttribute(147, "class", "page__main-right");
        builder.OpenComponent<DishDataListComp>(148);
        // Supplies the catalogue's ordered-count badges, its click handler, its data source, the
        // search keyword and the sold-out check.
        builder.AddComponentParameter(149, "HasOrderNum", new Func<GetDishOrderNumbersArg, decimal>(GetDishOrderNums));
        builder.AddComponentParameter(150, "OnDishClick", EventCallback.Factory.Create<DishClickEventData>(this, OnOrderDish));
        builder.AddComponentParameter(151, "UseShowPlan", true);
        builder.AddComponentParameter(152, "GetOrderDishDatas", new Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>>(GetDishDatas));
        builder.AddComponentParameter(153, "SearchKeyword", keyword);
        builder.AddComponentParameter(154, "CheckDishSaleout", new Func<DishPriceModel, SaleoutCheckResult>(CheckDishSaleout));
        builder.AddComponentReferenceCapture(155, value => compDishList = (DishDataListComp)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
