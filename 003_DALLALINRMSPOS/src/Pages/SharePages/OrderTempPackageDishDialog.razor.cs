/*
 * Hosts a dialog for assembling or editing a temporary package dish and returns the finished
 * package as a parent item followed by its child items. On init it builds a separate
 * ConsumptionLogic from CurrentDish's identifiers, seeds its cart with clones of any existing
 * sub-dishes, and hands it to an OrderChildDishInteractive whose dish-lookup delegates read this
 * dialog's own filtered lists. The first render waits up to five seconds for init to set isInited,
 * then loads and filters dish data and fills the selected-dish list from the cart. Submit turns
 * that list into the package's children, scaling quantities by the package count. Temporary
 * sellout entries are stored under a per-instance key and cleared on both submit and dispose.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class OrderTempPackageDishDialog : BaseDialog<List<OrderItemData>>, IOrderChildDishInteractive
{
    /// <summary>
    /// The package being built; in edit mode its ItemNum is forced to 1 while the dialog is open,
    /// and for temporary packages Submit writes the typed name and price back onto it.
    /// </summary>
    [Parameter] public OrderItemData CurrentDish { get; set; } = default!;
    [Parameter] public List<BiDishTypeInfo> DishTypes { get; set; } = default!;
    [Parameter] public List<DishPriceModel> BaseDishes { get; set; } = default!;
    /// <summary>
    /// Existing children of the package; they are cloned into the cart at init and their non-blank
    /// GroupUniFlag values are kept for sellout tracking.
    /// </summary>
    [Parameter] public List<OrderItemData> EditSubDishes { get; set; } = default!;
    [Parameter] public bool IsEdit { get; set; }

    protected override bool NeedConfirmInputFoucs => true;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await Invoke(async () =>
            {
                // Continues after whichever finishes first: a 5-second delay or a loop that polls
                // isInited every 50 ms, so dish loading can still proceed if initialization has
                // not finished.
                await Task.WhenAny(Task.Delay(5000, cts.Token), Task.Run(async () =>
                {
                    while (!isInited && !cts.Token.IsCancellationRequested)
                    {
                        await Task.Delay(50);
                    }
                }));

                if (IsEdit)
                {
                    //编辑前需要先恢复数量为 1
                    //因为在编辑的时候 如果直接走 初始化的逻辑 走 Ordercore 的 OrderTempPackageDish 的时候 会因为编辑前的子菜品数量问题导致最终的数量不正确
                    //而且由于是公用方法此时不好修改 只有当前模式是编辑模式当数量为 1 的时候才能保证正常
                    packageItemNum = CurrentDish.ItemNum;
                    CurrentDish.ItemNum = 1;
                    OrderModel.ChangeOrderPackageItemsNum([CurrentDish, .. EditSubDishes]);
                }
                // Dish data must be loaded before the selected list is filled from the cart.
                await InitDishData();
                await RefreshOrderDishes();
            });

            StateHasChanged();
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    /// <summary>
    /// The new ConsumptionLogic holds only one OrderModel carrying the package's order, table, shop
    /// and date fields, so cart operations in this dialog work on that object rather than on the
    /// caller's order.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            ConsumptionLogic consumptionLogic = ConsumptionLogic.CreateConsumptionLogic(new ConsumptionData
            {
                Id = CurrentDish.ConsumptionId,
                ShopCode = CurrentDish.ShopCode,
                ShopName = CurrentDish.ShopName,
                OrgId = CurrentDish.OrgId,
                BrandId = CurrentDish.BrandId,
                BusinessDate = CurrentDish.BusinessDate
            }, [], [], [],
            [
                new OrderModel(new OrderData
                {
                    Id = CurrentDish.OrderId,
                    TableId = CurrentDish.TableId,
                    ShopCode = CurrentDish.ShopCode,
                    ShopName = CurrentDish.ShopName,
                    OrgId = CurrentDish.OrgId,
                    BrandId = CurrentDish.BrandId,
                    BusinessDate = CurrentDish.BusinessDate
                }, [], null)
            ]);

            // Clones are changed below, which leaves the caller's EditSubDishes items untouched.
            List<OrderItemData> editTempSubDishes = EditSubDishes.DeepCloneByEmit();
            if (!editTempSubDishes.IsNullOrEmpty())
            {
                // Read from the originals and later passed to SetTemporaryItems with the cart
                // contents.
                replacedGroupUniFlags = EditSubDishes.Select(t => t.GroupUniFlag).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                foreach (OrderItemData orderItemData in editTempSubDishes)
                {
                    // A child's per-package multiple becomes its cart quantity, and its package
                    // markers and parent link are cleared so the helper treats it as a plain cart
                    // dish; for example, a child worth 2 per package appears with quantity 2.
                    orderItemData.ItemNum = orderItemData.MultipleNum;
                    orderItemData.PackageFlag = OrderDishPackageFlag.None;
                    orderItemData.ParentItemId = 0;
                    orderItemData.PackageType = OrderDishPackageType.None;
                    orderItemData.IsShopCart = true;
                    consumptionLogic.MainOrder.OrderItems.Add(orderItemData);
                    // Feed and cook items go into the order as separate items directly after their
                    // dish.
                    if (!orderItemData.FeedItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData feed in orderItemData.FeedItems)
                        {
                            consumptionLogic.MainOrder.OrderItems.Add(feed);
                        }
                    }
                    if (!orderItemData.CookItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData cook in orderItemData.CookItems)
                        {
                            consumptionLogic.MainOrder.OrderItems.Add(cook);
                        }
                    }
                }
            }

            packageDishName = CurrentDish.ItemName;
            packageDishPrice = CurrentDish.ItemOriginPrice.ToString("g0");

            // The helper receives this dialog twice along with the consumption logic and an origin
            // type identifying this screen.
            orderDishInteractive = new(this, consumptionLogic, this, OrderDishHelper.OrderDishFromType.OrderTempPackageDish);

            //因为此界面无法使用 Ordercore 的菜品信息 默认所有委托
            orderDishInteractive.GetAllDishes = () => _dishes;
            orderDishInteractive.GetAllDishTypes = () => _dishTypes;
            orderDishInteractive.GetCookingMappingDishIdList = () => _cookingMappingDishIdList;
        });

        await base.OnInitializedAsync();
        // Set only after base initialization; this releases the wait in OnAfterRenderAsync.
        isInited = true;
    }

    #region 事件处理
    private Dictionary<long, List<BiDishRequestMapInfo>> _cookingMappingDishIdList = [];

    /// <summary>
    /// Compares by Id; it is true when both sides are null, and false for any item when nothing is
    /// selected.
    /// </summary>
    private bool IsSelectedItem(OrderItemData item) => item?.Id == currentSelectedDish?.Id;

    private static bool HasMustRequest(OrderItemData item)
    {
        return ConsumptionLogic.NeedMustSelectRequest(item);
    }

    /// <summary>
    /// 初始化菜品数据
    /// </summary>
    private async Task InitDishData()
    {
        _dishTypes = DishTypes.DeepCloneByEmit();
        // Only enabled dishes from standard up to marinateable accompanying kinds that are not feeding dishes are kept.
        _dishes = BaseDishes.DeepCloneByEmit()
            .FindAll(t => t.Dish.DishProperty >= DishPropertyType.StandardDish &&
            t.Dish.DishProperty <= DishPropertyType.AccompanyingDishesMarinateable &&
            t.Dish.IsEnable == 1 && t.Dish.IsFeedingDish == 0);

        //此位置在计算量较多的情况下因为使用的是深拷贝 会有一定的性能影响
        _cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId)
            .ToDictionary(k => k.Key, d => d.ToList());

        var useDishTypes = _dishTypes.FindAll(o => _dishes.Exists(t => t.DishType.DishTypeId == o.DishTypeId));
        // A type is kept if it is a used child type, or the parent of a used type. Example: parent
        // 10 with child 11 (ParentId 10) holding dishes keeps both 11 and 10, while a top-level
        // type holding dishes directly but having no used child type is dropped.
        _dishTypes = _dishTypes.FindAll(o => useDishTypes.Exists(t => (t.DishTypeId == o.DishTypeId && t.ParentId > 0) || t.ParentId == o.DishTypeId));
        // Awaits the list refresh, substituting a completed task if Refresh returns null.
        await (compDishList!.Refresh() ?? Task.CompletedTask);
    }

    /// <summary>
    /// 订购菜品选中事件
    /// </summary>
    /// <param name="dish"></param>
    /// <returns></returns>
    private async Task OnOrderDishItemSelected(OrderItemData dish)
    {
        // Stored before the null check, so a null argument clears the selection.
        currentSelectedDish = dish;
        if (dish is null)
        {
            return;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// 清空按钮单击事件
    /// </summary>
    /// <returns></returns>
    private Task ClearAll()
    {
        // The buttons below all pass through to the shared helper, which acts on the cart in this
        // dialog's ConsumptionLogic.
        return orderDishInteractive.ClearAll();
    }

    /// <summary>
    /// 数量增加按钮回调事件
    /// </summary>
    /// <returns></returns>
    private async Task OnAddNum()
    {
        await orderDishInteractive.AddItemNum();
    }

    /// <summary>
    /// 删除按钮单击事件
    /// </summary>     
    /// <returns></returns>
    private Task OnDelete()
    {
        return orderDishInteractive.DeleteItem();
    }

    /// <summary>
    /// 数量修改按钮单击事件
    /// </summary>     
    /// <returns></returns>
    private async Task OnChangeNum()
    {
        await orderDishInteractive.ChangeItemNum();
    }

    /// <summary>
    /// 数量减少按钮回调事件
    /// </summary>
    /// <returns></returns>
    private async Task OnSubtractNum()
    {
        await orderDishInteractive.SubtractItemNum();
    }

    /// <summary>
    /// 规格按钮回调事件
    /// </summary>
    /// <returns></returns>
    private async Task OnChnageSpec()
    {
        await orderDishInteractive.ChnageItemSpec();
    }

    /// <summary>
    /// 单品备注回调事件
    /// </summary>  
    /// <returns></returns>
    private Task OnItemRemark()
    {
        return orderDishInteractive.ChangeItemRemark();
    }

    /// <summary>
    /// 菜品单击回调事件
    /// </summary>
    /// <param name="dish"></param>
    /// <returns></returns>
    private async Task OnOrderDish(DishClickEventData data)
    {
        // The finally block runs the search-box handling even if ordering throws.
        try
        {
            await orderDishInteractive.OnOrderDish(data);
        }
        finally
        {
            await AfterOrderDish();
        }
    }

    public async Task AfterOrderDish()
    {
        if (!keyword.IsNullOrWhiteSpace())
        {
            // After a dish is ordered from a search, the keyword is cleared when the local config
            // says so; otherwise its text is selected so the next typing replaces it.
            if (localConfig.IsDishSearchReset == 1)
            {
                keyword = string.Empty;
            }
            else if (searchInput is not null)
            {
                await searchInput.SelectAllTextAsync();
            }
        }
    }

    #endregion

    #region 界面UI处理
    /// <summary>
    /// Its token is passed to the first-render wait.
    /// </summary>
    private CancellationTokenSource cts = new();

    private bool isInited = false;

    /// <summary>
    /// 菜品列表组件
    /// </summary>
    private DishDataListComp? compDishList;

    /// <summary>
    /// 已选菜品列表组件
    /// </summary>
    private TempPackageOrderDishListComp? compOrderDishList;

    /// <summary>
    /// 套餐名称
    /// </summary>
    private string packageDishName = default!;

    /// <summary>
    /// 套餐价格
    /// </summary>
    private string packageDishPrice = default!;

    /// <summary>
    /// 套餐数量
    /// </summary>
    private decimal packageItemNum = 1;

    private List<BiDishTypeInfo> _dishTypes = default!;

    private List<DishPriceModel> _dishes = default!;

    /// <summary>
    /// 当前选中的菜品
    /// </summary>
    private OrderItemData? currentSelectedDish;

    private OrderChildDishInteractive orderDishInteractive = default!;

    /// <summary>
    /// 搜索关键词
    /// </summary>
    private string keyword = string.Empty;

    /// <summary>
    /// 搜索框输入框组件
    /// </summary>
    private DallalinInput? searchInput;

    private PosLocalConfigVModel localConfig = default!;

    private List<string> replacedGroupUniFlags = [];

    /// <summary>
    /// Unique per dialog instance (a GUID in N format), so this dialog's temporary sellout entries
    /// can be set and cleared without touching those of other instances.
    /// </summary>
    private readonly string saleoutTempKey = $"{nameof(OrderTempPackageDishDialog)}_{Guid.NewGuid():N}";

    /// <summary>
    /// 提交表单
    /// </summary>
    /// <returns></returns>
    public override Task Submit()
    {
        // Validates, then builds a new parent item plus cloned children and closes with them; any
        // MessageException thrown here stops the dialog from closing.
        return Invoke(async () =>
        {
            if (CurrentDish.IsTemp == 1)
            {
                // A result equal to the -1 default passed to ToDecimal is treated as no valid
                // price.
                if (packageDishPrice.ToDecimal(-1) == -1)
                {
                    throw new MessageException("请输入套餐价格！");
                }

                if (string.IsNullOrWhiteSpace(packageDishName))
                {
                    throw new MessageException("请输入套餐名称！");
                }
                CurrentDish.ItemName = packageDishName.Trim();
                CurrentDish.ItemOriginPrice = packageDishPrice.ToDecimal(0);
            }

            // The children come from the selected-dish list component, not directly from the cart.
            List<OrderItemData> orderDishes = compOrderDishList.Dishes;
            if (orderDishes.Count == 0)
            {
                throw new MessageException("当前没有子商品！");
            }
            if (CurrentDish.PackageType != OrderDishPackageType.TemporaryPackageDish)
            {
                throw new MessageException("套餐不存在！");
            }

            if (CurrentDish.IsTemp == 1)
            {
                // 临时套餐配置项时，也需要给 CurrentDish 赋值
                CurrentDish.ItemName = packageDishName;
                CurrentDish.ItemOriginPrice = packageDishPrice.ToDecimal(0);
            }

            List<OrderItemData> tempSubDishes = [];
            tempSubDishes.AddRange(orderDishes);

            if (tempSubDishes.Count == 0)
            {
                throw new MessageException("请选择套餐子商品！");
            }
            List<OrderItemData> res = [];
            // The settlement price is rounded to two decimals before it is converted back to an
            // origin price.
            decimal dishPrice = CurrentDish.ItemOriginPrice.ToFixed(2);

            // The parent is a clone of CurrentDish, so the result list does not share that object.
            OrderItemData tempPackageItemNum = CurrentDish.DeepCloneByEmit();
            tempPackageItemNum.DishProperty = OrderDishProperty.PackageDish;
            tempPackageItemNum.PackageFlag = OrderDishPackageFlag.TemporaryPackageDish;
            tempPackageItemNum.PackageType = OrderDishPackageType.TemporaryPackageDish;
            // 按折扣计算原价：原价 = 结算价 × 100 / 折扣 （折扣100%时原价=结算价）
            dishPrice = dishPrice * 100 / (CurrentDish.Discount == 0 ? 100M : CurrentDish.Discount);
            tempPackageItemNum.ItemOriginPrice = dishPrice;

            // Children are cloned so the list component's items keep their cart quantities.
            List<OrderItemData> dupDish = tempSubDishes.DeepCloneByEmit();
            foreach (OrderItemData item in dupDish)
            {
                // Only dish entries are rewired as package children; any other item types in the
                // list pass through unchanged.
                if (item.ItemType == OrderDishItemType.Dish)
                {
                    item.ParentItemId = tempPackageItemNum.Id;
                    item.DishProperty = OrderDishProperty.PackageChildDish;
                    item.PackageFlag = OrderDishPackageFlag.StandardPackageDish;
                    item.PackageType = OrderDishPackageType.TemporaryPackageDish;
                    item.PackageName = tempPackageItemNum.PackageName;
                    item.MultipleNum = item.ItemNum;
                    // Uses the parent's current ItemNum (1 in edit mode) before packageItemNum is
                    // applied; for example, cart quantity 2 gives MultipleNum 2 and ItemNum 1 × 2
                    // = 2.
                    item.ItemNum = tempPackageItemNum.ItemNum * item.MultipleNum;
                    item.IsTakeOut = 0;
                    if (!item.FeedItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData feedingItem in item.FeedItems)
                        {
                            feedingItem.ItemNum = feedingItem.MultipleNum * item.ItemNum;
                        }
                    }
                    if (!item.CookItems.IsNullOrEmpty())
                    {
                        foreach (OrderItemData feedingItem in item.CookItems)
                        {
                            feedingItem.ItemNum = feedingItem.MultipleNum * item.ItemNum;
                        }
                    }
                }
            }
            // The parent comes first in the result, followed by its children in list order.
            res.Add(tempPackageItemNum);
            res.AddRange(dupDish);
            // The real package count is applied only now, and ChangeOrderPackageItemsNum then
            // recalculates the whole list for it.
            tempPackageItemNum.ItemNum = packageItemNum;
            OrderModel.ChangeOrderPackageItemsNum(res);
            //清除菜品进入组装临时套餐界面前的临时沽清数据
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);

            // The list becomes the dialog's result.
            await Close(res);
        });
    }

    public override async ValueTask DisposeAsync()
    {
        // Clearing here as well as in Submit removes this instance's temporary sellout entries
        // whether the dialog is submitted or cancelled.
        SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
        await base.DisposeAsync();
    }

    /// <summary>
    /// The lookup returns SaleoutCheckResult.Empty when no current sellout state exists.
    /// </summary>
    private static SaleoutCheckResult CheckDishSaleout(DishPriceModel dish)
        => SaleoutStateManager.BuildDishSaleoutResult(dish, static (dishId, specId)
            => SaleoutStateManager.Current?.CheckDish(dishId, specId) ?? SaleoutCheckResult.Empty);

    /// <summary>
    /// 刷新已选菜品列表
    /// </summary>
    /// <returns></returns>
    public async Task RefreshOrderDishes()
    {
        // Only dish entries are shown; feed and cook items stay with their dish.
        await compOrderDishList.ResetAllOrderDishes(orderDishInteractive.GetShopCartItems().FindAll(t => t.ItemType == OrderDishItemType.Dish));
    }

    /// <summary>
    /// Registers the current cart and the replaced group flags under this dialog's key, then
    /// refreshes the dish list so its sellout display reflects them.
    /// </summary>
    public async Task RefreshDishSaleOutCacheData()
    {
        var items = orderDishInteractive.GetShopCartItems();
        SaleoutStateManager.SetTemporaryItems(saleoutTempKey, items, replacedGroupUniFlags);

        await (compDishList?.Refresh() ?? Task.CompletedTask);
    }

    /// <summary>
    /// 获取选择菜品类和菜品数据列表集合
    /// </summary>
    /// <returns></returns>
    private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
    {
        // Falls back to an empty list if called before InitDishData has assigned _dishes.
        return Tuple.Create(GetShowDishTypes(), _dishes ?? []);
    }

    /// <summary>
    /// 获取展示菜品类
    /// </summary>
    /// <returns></returns>
    private List<BiDishTypeInfo> GetShowDishTypes()
    {
        return _dishTypes;
    }

    /// <summary>
    /// 必选按钮单机事件
    /// </summary>
    /// <returns></returns>
    private async Task OnMustRequestSelect()
    {
        // The toolbar path requires a selection and throws without one; the list-item overload
        // below passes its row directly.
        await Invoke(() =>
        {
            OrderItemData? item = CheckIsEmptySelectedDish(throwErrMsg: true);
            return orderDishInteractive.MustRequestSelect(item);
        });
    }

    /// <summary>
    /// 必选按钮单机事件，通过列表项触发
    /// </summary>
    /// <returns></returns>
    private async Task OnMustRequestSelect(OrderItemData item)
    {
        await Invoke(async () =>
        {
            await orderDishInteractive.MustRequestSelect(item);
        });
    }

    #endregion

    #region 公共方法
    /// <summary>
    /// 检查是否选择了操作项
    /// </summary>
    /// <returns></returns>
    public OrderItemData? CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true)
    {
        // With throwErrMsg false a missing selection returns null; a blank errMsg uses the default
        // prompt.
        OrderItemData? item = compOrderDishList.SelectedDish;
        if (item is null && throwErrMsg)
        {
            throw new MessageException(errMsg.IsNullOrWhiteSpace() ? "请选择要操作的商品" : errMsg);
        }

        return item;
    }

    private decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
    {
        // Counts against the selected-dish list, or an empty list if the component is not yet
        // available.
        return OrderDishHelper.GetDishOrderNums(compOrderDishList?.Dishes ?? [], arg);
    }
    #endregion

    #region 由子组件传递事件使得自身重绘
    /// <summary>
    /// Lets child components ask this dialog to re-render.
    /// </summary>
    public void ContainerStateHasChanged()
    {
        StateHasChanged();
    }
    #endregion
}
