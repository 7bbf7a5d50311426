/*
 * A dialog for picking dishes for a booking order. On start it wraps the booked Order.DishItems in
 * a ConsumptionLogic with no payments, promotions or deposits. It hands that logic to a
 * CommonOrderDishInteractive, which carries out the cart operations, and builds a filtered dish
 * catalogue the helper reads through delegates. The order list component only exists after the
 * first render captures its reference, so its data is pushed in from OnAfterRenderAsync. Cart
 * operations go through ExecuteOpeation behind a shared busy flag. Submit copies the edited items
 * back onto Order and closes with Yes, and the whole UI is built by hand in BuildRenderTree.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Business;

namespace DALLALIN.RMS.POS.Pages.Booking;

/// <summary>
/// Implements ICommonOrderDishInteractive so the shared order helper can call back into this dialog
/// for selection checks, list refreshes and re-rendering.
/// </summary>
public class BookingAddDishDialog : BaseDialog<DialogResult>, ICommonOrderDishInteractive
{
    /// <summary>
    /// The booking being edited. Its DishItems seed the order logic at start, and Submit replaces
    /// them with the edited items.
    /// </summary>
    [Parameter]
    public BookingOrderDetailViewModel Order { get; set; }

    protected override bool EnabledShortcutKey => false;

    /// <summary>
    /// Attribute name stamped on every element and markup string this class renders by hand. This
    /// lets the dialog's scoped styles apply to output that is not produced from Razor markup.
    /// </summary>
    private const string CssScope = "b-n7gwrmhh3w";

    /// <summary>
    /// Search text from the navbar input, passed to the dish list as SearchKeyword so it filters
    /// the shown dishes.
    /// </summary>
    private string keyword = string.Empty;

    // 订单菜品列表
    private OrderDishListComp compOrderDishList;

    // 操作菜品数量操作组件
    private OrderDishShopCartNumOperationComp numOperationComp;

    /// <summary>
    /// 绑定部门菜类ids
    /// </summary>
    private List<long> bindDishTypeIds;

    /// <summary>
    /// Dish types shown on the right. Each RefreshDishData call narrows this list to bound types
    /// that actually have orderable dishes.
    /// </summary>
    private List<BiDishTypeInfo> listTypes;
    /// <summary>
    /// Dish id to its first price model. CanChangeSpec uses it to check whether a dish has more
    /// than one spec.
    /// </summary>
    private Dictionary<long, DishPriceModel> priceDishMaps;
    /// <summary>
    /// The unfiltered price list as returned by BusinessLogicBiz, kept alongside the filtered
    /// listDishes.
    /// </summary>
    private List<DishPriceModel> allDishList;
    /// <summary>
    /// Dishes that passed every filter in RefreshDishData. This is the list handed to the helper
    /// and the dish list component.
    /// </summary>
    private List<DishPriceModel> listDishes;
    /// <summary>
    /// Cooking/request mappings grouped by dish id, read lazily by the interactive helper.
    /// </summary>
    private Dictionary<long, List<BiDishRequestMapInfo>> cookingMappingDishIdList;

    /// <summary>
    /// Created in OnInitializedAsync. BuildRenderTree renders nothing while this or its OrderLogic
    /// is null.
    /// </summary>
    private CommonOrderDishInteractive orderDishInteractive;


    /// <summary>
    /// Makes sure the one-time push of order data into the captured list component happens on a
    /// single render only.
    /// </summary>
    private bool hasRefreshedDishes;
    /// <summary>
    /// Busy flag shared by Submit and ExecuteOpeation. While set, further calls return at once and
    /// the confirm button is disabled.
    /// </summary>
    private bool isExecuteFuncBusinessing = false;

    /// <summary>
    /// Runs inside the base Invoke wrapper, so a failure in building the logic or loading dishes is
    /// handled there rather than thrown out of initialisation.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // 从类库里面查询当前菜品类型与菜品列表数据
        await base.OnInitializedAsync();

        await Invoke(async () =>
        {
            // Builds consumption logic from empty consumption, pay, promo and deposit data plus
            // one order whose items are the booked dishes, so the totals here reflect only the
            // dishes.
            var consumptionLogic = ConsumptionLogic.CreateConsumptionLogic(new ConsumptionData(),
                        new List<ConsumptionPayVModel>(), new List<ConsumptionPromoData>(), new List<ConsumptionDepositData>(),
                        new List<OrderModel>() { new OrderModel(new OrderData(), new List<OrderFeeData>(),
                        Order.DishItems)});

            orderDishInteractive = new CommonOrderDishInteractive(this, consumptionLogic, this, OrderDishHelper.OrderDishFromType.BookOrderDish);

            // These delegates read the fields each time they are called, so lists reassigned by a
            // later RefreshDishData are seen without rewiring the helper.
            orderDishInteractive.GetAllDishes = () => listDishes;
            orderDishInteractive.GetAllDishTypes = () => listTypes;
            orderDishInteractive.GetCookingMappingDishIdList = () => cookingMappingDishIdList;

            await RefreshDishData();//需要放到刷新界面后执行，否则StateHasChanged卡界面
        });

    }

    /// <summary>
    /// 第一次渲染完成后执行
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The list component reference is set by AddComponentReferenceCapture during rendering, so
        // it is still null when RefreshDishData runs during initialisation and RefreshOrderDishes
        // skips it there.
        await base.OnAfterRenderAsync(firstRender);

        // The first render after the reference exists loads the order data once. StateHasChanged
        // then re-renders so the totals and shortcut states match the loaded list.
        if (!hasRefreshedDishes && compOrderDishList != null)
        {
            hasRefreshedDishes = true;

            await RefreshOrderDishes();
            StateHasChanged();
        }
    }

    /// <summary>
    /// 绑定菜品
    /// </summary>
    public async Task RefreshDishData()
    {
        // Starts from the full cached type list on every call; the binding filter below narrows it
        // again.
        listTypes = DataCache.Instance.DishTypes;

        try
        {
            // The binding lookup runs only while the ids are still null. A failed lookup leaves
            // them null and is retried on the next call, while an exception pins them to an empty
            // list, which disables the binding filter.
            if (bindDishTypeIds == null)
            {
                if (DataCache.Instance.FindBinderDishTypeIdsBySerial(SecurityUtil.ClientId, out var typeIds))
                {
                    bindDishTypeIds = typeIds;
                }
            }
        }
        catch
        {
            bindDishTypeIds = new List<long>();
        }

        // A type is kept when its own id or its parent id is bound, so binding a parent type keeps
        // all its child types.
        if (bindDishTypeIds?.Count > 0)
        {
            listTypes = listTypes.FindAll(l => bindDishTypeIds.Contains(l.DishTypeId) || bindDishTypeIds.Contains(l.ParentId));
        }

        allDishList = BusinessLogicBiz.FindDishPriceViewList();
        var query = allDishList.AsEnumerable();
        // A dish is kept only when it is enabled and is not a feeding dish. A 产品 dish must also
        // allow sale on its own; for example, a 产品 with IsAllowAloneSale set to 否 is dropped,
        // while any other property passes that check.
        query = query.Where(o =>
        {
            if (o.Dish.IsEnable == (int)YesOrNoStatus.是)
            {
                if ((o.Dish.DishProperty == DishPropertyType.产品 &&
                o.Dish.Config.IsAllowAloneSale == (int)YesOrNoStatus.是)
                || o.Dish.DishProperty != DishPropertyType.产品)
                {
                    return o.Dish.IsFeedingDish == (int)YesOrNoStatus.否;
                }
            }
            return false;
        });
        // Drops dishes whose type was removed by the binding filter.
        query = query.Where(o => listTypes.Exists(t => t.DishTypeId == o.DishType.DishTypeId));

        // Per-user limits apply only when the user has any configs. A dish then stays if its own
        // id is listed as a 菜品 item or its type id as a 菜类 item. No configs means no limit.
        if (!LocalData.CurrentUser.OrderDishConfigs.IsNullOrEmpty())
        {
            var canOrderDishIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == (int)OrderDishContentType.菜品).Select(t => t.ItemId).ToHashSet();
            var canOrderDishTypeIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == (int)OrderDishContentType.菜类).Select(t => t.ItemId).ToHashSet();
            query = query.Where(t => canOrderDishIds.Contains(t.Dish.DishId) || canOrderDishTypeIds.Contains(t.DishType.DishTypeId));
        }

        listDishes = query.ToList();

        // Groups every cached request map by dish id, so the helper can look up a dish's cooking
        // options with one dictionary read.
        cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());

        // Types that hold at least one remaining dish.
        var useDishTypes = listTypes.Where(o => listDishes.Exists(t => t.DishType.DishTypeId == o.DishTypeId));
        // Because && binds tighter than ||, a type is kept when it is a child type with dishes, or
        // when it is the parent of such a type. For example, with parent P (ParentId 0) and child
        // C under P holding dishes, C passes the first test and P the second; a top-level type
        // holding dishes but no used children fails both.
        listTypes = listTypes.FindAll(o => useDishTypes.Any(t => t.DishTypeId == o.DishTypeId && t.ParentId > 0 || t.ParentId == o.DishTypeId));

        // Collapses duplicate entries for one dish id to the first before building the dictionary,
        // so ToDictionary never meets a duplicate key.
        priceDishMaps = listDishes.GroupBy(g => g.Dish.DishId).Select(g => g.FirstOrDefault()).ToDictionary(k => k.Dish.DishId);

        // Pushes the refreshed catalogue into the order list; this does nothing until the list
        // component reference has been captured.
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 退出
    /// </summary>
    /// <returns></returns>
    public async Task GoBack()
    {
        // Closes with No unless there are dishes and the user confirms the save prompt. An empty
        // order closes with No without asking.
        DialogResult result = DialogResult.No;
        if (Order.DishItems.Count > 0)
        {
            // 如果存在商品信息，询问是否保存
            var dr = await AlertDialog.ShowConfirm("是否保存商品信息", "操作提示", true, true, Size.Small, "确认", "取消");
            if (dr == DialogResult.Yes)
            {
                result = DialogResult.Yes;
            }
        }
        await Close(result);
    }

    #region 点菜界面

    /// <summary>
    /// 订单列表选中商品
    /// </summary>
    /// <returns></returns>
    private async Task OnOrderDishItemSelected(ShowOrderItemVModel item)
    {
        // A null selection is ignored. Errors while refreshing the quantity stepper are logged
        // instead of thrown, so a bad selection cannot break the list.
        if (item != null)
        {
            try
            {
                if (numOperationComp != null)
                {
                    numOperationComp.RefreshUI(item, compOrderDishList.Dishes);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("刷新购物车数据界面错误", ex);
            }
        }
        await Task.CompletedTask;
    }

    #region ICommonOrderDishInteractive
    public bool HasMustRequest(ShowOrderItemVModel item)
    {
        // Delegates to the static check on the underlying order item data.
        return ConsumptionLogic.NeedMustSelectRequest(item.Item);
    }

    /// <summary>
    /// 刷新订单菜品列表
    /// </summary>
    public async Task RefreshOrderDishes()
    {
        await RefreshOrderDishes(null);
    }

    public async Task RefreshOrderDishes(ShowOrderItemVModel defaultSelected)
    {
        // Does nothing until the list component exists; otherwise it reloads the list from the
        // current order logic and selects defaultSelected when one is given.
        if (compOrderDishList != null)
        {
            await compOrderDishList.ResetAllOrderData(orderDishInteractive.OrderLogic, defaultSelected);
        }
    }

    public async Task ClearShopCart()
    {
        // Routed through ExecuteOpeation so clearing is blocked while another operation holds the
        // busy flag.
        await ExecuteOpeation(new OrderOpeationEventArg()
        {
            EventType = OrderOpeationEventType.ClearAllShopCartItem
        });
    }

    public override async Task Submit()
    {
        // Ignores repeat clicks while a submit or operation is running.
        if (isExecuteFuncBusinessing)
        {
            return;
        }
        if (Order.DishItems.Count == 0)
        {
            await AlertDialog.ShowErrorMessage("请选择菜品");
            return;
        }

        // Package-template orders also need a name, a positive price and a positive count. Each
        // missing value shows its own message and stops the submit before the busy flag is set.
        if (this.Order.OrderDishType == OrderDishType.套餐模板菜)
        {
            if (Order.BanquetPackageName.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("请输入套餐名称");
                return;
            }
            if (Order.BanquetPackagePrice <= 0)
            {
                await AlertDialog.ShowErrorMessage("请输入套餐价格");
                return;
            }
            if (Order.BanquetPackageCount <= 0)
            {
                await AlertDialog.ShowErrorMessage("请输入套餐数量");
                return;
            }
        }

        // The flag is set before the async work starts. The third callback given to Invoke clears
        // it again.
        isExecuteFuncBusinessing = true;
        await Invoke(async () =>
        {
            // Replaces the booking's items with the helper's edited list before closing, so the
            // caller reads the result from Order.
            Order.DishItems = orderDishInteractive.OrderLogic.OrderItems;
            await Close(DialogResult.Yes);
        }, null, () =>
        {
            isExecuteFuncBusinessing = false;
            return Task.CompletedTask;
        });
    }

    public async Task ExecuteOpeation(OrderOpeationEventArg opeationEventArg)
    {
        // Shares the busy flag with Submit, so a second click during a running operation is
        // dropped rather than queued.
        if (isExecuteFuncBusinessing)
        {
            return;
        }

        isExecuteFuncBusinessing = true;
        await Invoke(async () =>
        {
            switch (opeationEventArg.EventType)
            {
                case OrderOpeationEventType.DeleteShopCartItem:
                    await orderDishInteractive.DeleteItem();
                    break;
                case OrderOpeationEventType.ClearAllShopCartItem:
                    await orderDishInteractive.ClearAll();
                    break;
                case OrderOpeationEventType.AddItemNum:
                    await orderDishInteractive.AddItemNum();
                    break;
                case OrderOpeationEventType.SubtractItemNum:
                    await orderDishInteractive.SubtractItemNum();
                    break;
                case OrderOpeationEventType.ChangeItemPrice:
                    await orderDishInteractive.ChangeItemPrice();
                    break;
                case OrderOpeationEventType.ChangeShopCartItemNum:
                    await orderDishInteractive.ChangeItemNum();
                    break;
                case OrderOpeationEventType.ChangeShopCartSpec:
                    await orderDishInteractive.ChnageItemSpec();
                    break;
                case OrderOpeationEventType.ItemRemark:
                    await orderDishInteractive.ChangeItemRemark();
                    break;
                case OrderOpeationEventType.OrderRemark:
                    await orderDishInteractive.ChangeOrderRemark();
                    break;
                case OrderOpeationEventType.SetFeedingAndCooking:
                    await orderDishInteractive.ChangeCookingAndFeeding();
                    break;
                case OrderOpeationEventType.ChangePackageDish:
                    // The package item comes from the event argument; the cast yields null when
                    // Arg is not a ShowOrderItemVModel.
                    var item = opeationEventArg.Arg as ShowOrderItemVModel;
                    await orderDishInteractive.ChangePackageDish(item);
                    break;
                // The remaining event types are accepted without action in this dialog, but still
                // pass through the busy flag.
                case OrderOpeationEventType.SetShopCartItemTakeout:
                    break;
                case OrderOpeationEventType.ItemDiscountOrReduce:
                    break;
                case OrderOpeationEventType.ItemGiftAndCancelGift:
                    break;
                case OrderOpeationEventType.SnackHangBill:
                    break;
                case OrderOpeationEventType.SelectPromoActivity:
                    break;
                case OrderOpeationEventType.CancelOrder:
                    break;
                case OrderOpeationEventType.CopyOrderItems:
                    break;
                case OrderOpeationEventType.SplitOrderItem:
                    break;
            }
            await Task.CompletedTask;
        }, null, () =>
        {
            isExecuteFuncBusinessing = false;
            return Task.CompletedTask;
        });
    }

    public async Task OnMustRequestSelect(ShowOrderItemVModel item)
    {
        // Runs through Invoke like the other helper calls but does not take the busy flag, so it
        // can run while an operation is in progress.
        await Invoke(async () =>
        {
            await orderDishInteractive.OnMustRequestSelect(item);
        }, null);
    }
    #endregion

    /// <summary>
    /// 选择菜品
    /// </summary>
    public Task OnOrderDish(DishClickEventData data)
    {
        // Dish clicks from the right-hand list are passed to the helper without the busy flag.
        return Invoke(async () =>
        {
            await orderDishInteractive.OnOrderDish(data);
        }, null);
    }

    #endregion

    #region 菜品数据列表

    private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
    {
        // Gives the dish list component the current types and dishes. A null dish list is replaced
        // by an empty one, while the type list is passed as it is.
        return Tuple.Create(listTypes, listDishes ?? new List<DishPriceModel>());
    }

    private decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
    {
        // Counts how much of a dish is already ordered, using the items shown in the list
        // component, or an empty list when the component is not yet captured.
        return OrderDishHelper.GetDishOrderNums(compOrderDishList?.Dishes?.Select(t => t.Item)?.ToList() ?? Array.Empty<OrderItemData>().ToList(), arg);
    }

    private bool CanDelete()
    {
        // Delete applies only to a selected dish line that is not a package child; child lines are
        // left to their package.
        var item = compOrderDishList?.SelectedItem;
        if (item != null && item.Item.ItemType == OrderDishItemType.菜品 && item.Item.PackageFlag != OrderDishPackageFlag.套餐子菜)
        {
            return true;
        }
        return false;
    }

    private bool CanSetCooking()
    {
        // Same rule as CanDelete: a selected dish that is not a package child.
        var item = compOrderDishList?.SelectedItem;
        if (item != null && item.Item.ItemType == OrderDishItemType.菜品 && item.Item.PackageFlag != OrderDishPackageFlag.套餐子菜)
        {
            return true;
        }
        return false;
    }

    private bool CanChangeSpec()
    {
        var item = compOrderDishList?.SelectedItem;
        // Besides the dish and package-child check, the spec button needs a price entry with more
        // than one spec. A single-spec dish, or one missing from priceDishMaps, leaves it
        // disabled.
        if (item != null && item.Item.ItemType == OrderDishItemType.菜品 && item.Item.PackageFlag != OrderDishPackageFlag.套餐子菜)
        {
            if (priceDishMaps.TryGetValue(item.Item.ItemId, out var priceInfo) && priceInfo.Specs.Count > 1)
            {
                return true;
            }
        }
        return false;
    }

    private bool CanSetRemark()
    {
        var item = compOrderDishList?.SelectedItem;
        // Remarks are allowed on any dish line, package children included.
        if (item != null && item.Item.ItemType == OrderDishItemType.菜品)
        {
            return true;
        }
        return false;
    }

    private bool CanChangePrice()
    {
        var item = compOrderDishList?.SelectedItem;
        // Price changes also need the dish config to allow price modification, and never apply to
        // package children.
        if (item != null && item.Item.PackageFlag != OrderDishPackageFlag.套餐子菜 && item.Item.DishConfig.IsAllowModifyPrice && item.Item.ItemType == OrderDishItemType.菜品)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查是否没有选中点菜仅返回一个选中值
    /// </summary>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    /// <exception cref="MessageException"></exception>
    public ShowOrderItemVModel CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true)
    {
        // Prefers the single selection. Otherwise a multi-selection of exactly one item counts as
        // selected; with zero or several selected it throws, or returns null when throwErrMsg is
        // false. For example, two checked items with throwErrMsg false give null.
        var selectedItem = compOrderDishList.SelectedItem;
        if (selectedItem == null)
        {
            var manySelected = compOrderDishList.MultipleSelectedItems;
            if (manySelected.Count == 1)
            {
                selectedItem = manySelected.FirstOrDefault();
            }
            else if (throwErrMsg)
            {
                throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
            }
        }
        return selectedItem;
    }

    public void ContainerStateHasChanged()
    {
        // Lets code holding this dialog as ICommonOrderDishInteractive ask it to re-render.
        StateHasChanged();
    }

    public Task RefreshDishSaleOutCacheData()
    {
        // Completes at once; this dialog keeps no sold-out cache to refresh.
        return Task.CompletedTask;
    }

    #endregion

    #region 界面渲染

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is rendered until initialisation has built the order logic, which also keeps the
        // component reference captures from running before then.
        if (orderDishInteractive?.OrderLogic == null)
        {
            return;
        }

        // Summary counts skip package children, returned items and non-dish lines. For example,
        // two valid lines with quantities 3 and 1.5 show 2 项 and a total of 4.5 份.
        var validItems = orderDishInteractive.OrderLogic.OrderItems.Where(t => t.PackageFlag != OrderDishPackageFlag.套餐子菜 && t.IsReturn == 0 && t.ItemType == OrderDishItemType.菜品);
        var totalNum = validItems.Sum(t => t.ItemNum);
        var itemCount = validItems.Count();
        // Order-level remarks, shown joined with commas above the list. A missing order or remark
        // list falls back to an empty list, which hides the block.
        var orderRemarks = orderDishInteractive.OrderLogic.MainOrder?.Order?.RemakList ?? new List<string>();
        // Package-template bookings get extra name, price and count inputs and a discount
        // checkbox.
        var isPackageTemplate = Order.OrderDishType == OrderDishType.套餐模板菜;

        // Each OpenScopedElement call uses three sequence numbers (element, class, scope
        // attribute), which is why sequences step by three. For example, the header at 4 uses 4 to
        // 6 and the nav starts at 7.
        OpenScopedElement(builder, 0, "section", "page m-page");
        builder.AddAttribute(3, "data-flag", "BookingAddDishDialog");

        // 顶部导航
        OpenScopedElement(builder, 4, "header", "page__header");
        OpenScopedElement(builder, 7, "nav", "m-navbar navbar");
        OpenScopedElement(builder, 10, "div", "m-navbar__left");
        OpenScopedElement(builder, 13, "div", "m-navbar__menu");
        // The back button runs GoBack, which may ask whether to save before closing.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {CssScope}></i> <span {CssScope}>返回</span>");
        builder.CloseElement();
        builder.AddMarkupContent(18, $"<div class=\"m-navbar__title\" {CssScope}>预订点菜</div>");
        OpenScopedElement(builder, 19, "div", "m-navbar-search m-navbar__search");
        OpenScopedElement(builder, 22, "div", "m-navbar-search__content");
        builder.OpenComponent<DallalinInput>(25);
        builder.AddComponentParameter(26, "Class", "m-navbar-search__dallalin-input");
        builder.AddComponentParameter(27, "ForceDisabledAutoKeybord", true);
        builder.AddComponentParameter(28, "MaxLength", 30);
        builder.AddComponentParameter(29, "PlaceHolder", "菜品名称、编码、助记码");
        builder.AddComponentParameter(30, "UseInputEvent", true);
        builder.AddComponentParameter(31, "ShowKeyBoard", true);
        builder.AddComponentParameter(32, "KeyBoardType", KeyBoardType.字母);
        builder.AddComponentParameter(33, "KeyboardPosition", KeyboardPosition.ScreenBottomRight);
        builder.AddComponentParameter(34, "Value", keyword);
        // Writes the typed text into keyword; the next render passes it to the dish list as
        // SearchKeyword.
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(36, $"<div class=\"m-navbar-search__suffix\" {CssScope}><i class=\"iconfont icon-search\" {CssScope}></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        OpenScopedElement(builder, 37, "div", "m-navbar__right");
        builder.OpenComponent<TopBarCommonComp>(40);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 主体
        OpenScopedElement(builder, 41, "main", "page__main");
        OpenScopedElement(builder, 44, "div", "page__main-left");
        OpenScopedElement(builder, 47, "div", "order");

        OpenScopedElement(builder, 50, "div", "order__top");
        OpenScopedElement(builder, 53, "div", "order__top-title");
        OpenScopedElement(builder, 56, "button", "order__clear-btn");
        builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearShopCart));
        builder.AddMarkupContent(60, "清空");
        builder.CloseElement();
        builder.CloseElement();
        if (isPackageTemplate)
        {
            OpenScopedElement(builder, 61, "div", "temp-dish-form");
            // Each form row gets its own region sequence, so the rows can reuse the same inner
            // numbers.
            RenderTempDishFormItem(builder, 64, "名称", KeyBoardType.手写, Order.BanquetPackageName, value => Order.BanquetPackageName = value, true);
            RenderTempDishFormItem(builder, 65, "价格", KeyBoardType.数字, Order.BanquetPackagePriceStr, value => Order.BanquetPackagePriceStr = value, false);
            RenderTempDishFormItem(builder, 66, "数量", KeyBoardType.数字, Order.BanquetPackageCountStr, value => Order.BanquetPackageCountStr = value, false);
            builder.CloseElement();
        }
        builder.CloseElement();

        OpenScopedElement(builder, 67, "div", "order__middle j-mouse-y-scroll j-wheel-y-scroll");
        if (!orderRemarks.IsNullOrEmpty())
        {
            OpenScopedElement(builder, 70, "div", "order__remark");
            builder.AddMarkupContent(73, $"<div class=\"order__remark-label\" {CssScope}>整单备注：</div>");
            OpenScopedElement(builder, 74, "div", "order__remark-value");
            builder.AddContent(77, string.Join(",", orderRemarks));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenComponent<OrderDishListComp>(78);
        builder.AddComponentParameter(79, "ClassName", "order-list");
        // The list reports selection, must-request checks and operations back to this dialog, and
        // its reference is captured for later refreshes.
        builder.AddComponentParameter(80, "OnItemSelected", new Func<ShowOrderItemVModel, Task>(OnOrderDishItemSelected));
        builder.AddComponentParameter(81, "HasMustRequestEvent", new Func<ShowOrderItemVModel, bool>(HasMustRequest));
        builder.AddComponentParameter(82, "OrderLogic", orderDishInteractive?.OrderLogic);
        builder.AddComponentParameter(83, "OnMsutRequestSelectEvent", new Func<ShowOrderItemVModel, Task>(OnMustRequestSelect));
        builder.AddComponentParameter(84, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, ExecuteOpeation));
        builder.AddComponentParameter(85, "ShowSummaryItem", false);
        // This capture is the only place compOrderDishList is set; OnAfterRenderAsync and the Can*
        // checks depend on it.
        builder.AddComponentReferenceCapture(86, value => compOrderDishList = (OrderDishListComp)value);
        builder.CloseComponent();
        builder.CloseElement();

        OpenScopedElement(builder, 87, "div", "order__bottom");
        OpenScopedElement(builder, 90, "div", "order-pay");
        OpenScopedElement(builder, 93, "div", "pay-total");
        OpenScopedElement(builder, 96, "div", "pay-total__left");
        OpenScopedElement(builder, 99, "span", "pay-total__dish");
        builder.AddMarkupContent(102, "共");
        builder.AddContent(103, itemCount);
        builder.AddMarkupContent(104, " 项");
        builder.CloseElement();
        builder.OpenElement(105, "span");
        builder.AddAttribute(106, CssScope);
        builder.AddContent(107, totalNum.ToString("g0"));
        builder.AddMarkupContent(108, "份");
        builder.CloseElement();
        builder.CloseElement();
        OpenScopedElement(builder, 109, "div", "pay-total__right");
        OpenScopedElement(builder, 112, "span", "pay-total__original");
        builder.AddMarkupContent(115, "￥");
        // Shows the origin total from the consumption logic, or 0 when any link in the chain is
        // null.
        builder.AddContent(116, orderDishInteractive?.OrderLogic?.Consumption?.TotalOriginAmount ?? 0m);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        OpenScopedElement(builder, 117, "div", "order__footer-confirm");
        if (isPackageTemplate)
        {
            OpenScopedElement(builder, 120, "div", "order-template");
            builder.OpenComponent<Checkbox<int>>(123);
            builder.AddComponentParameter(124, "class", "order__footer-checkbox");
            builder.AddComponentParameter(125, "State", Order.IsBanquetPackageDiscount == (int)YesOrNoStatus.是 ? CheckboxState.Checked : CheckboxState.UnChecked);
            // The discount flag is bound as an int by Value, ValueChanged and ValueExpression. The
            // checkbox state follows the flag, and StateChanged writes the flag back.
            builder.AddComponentParameter(126, "Value", Order.IsBanquetPackageDiscount);
            builder.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Order.IsBanquetPackageDiscount = value));
            builder.AddComponentParameter(128, "ValueExpression", (Expression<Func<int>>)(() => Order.IsBanquetPackageDiscount));
            builder.AddComponentParameter(129, "StateChanged", EventCallback.Factory.Create<CheckboxState>(this, state => Order.IsBanquetPackageDiscount = state == CheckboxState.Checked ? (int)YesOrNoStatus.是 : (int)YesOrNoStatus.否));
            builder.AddComponentParameter(130, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, $"<span {CssScope}>参与手动打折/减免</span>")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenComponent<Button>(130);
        builder.AddComponentParameter(131, "class", "order__bs-button");
        builder.AddComponentParameter(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        // The confirm button follows the busy flag as of the last render.
        builder.AddComponentParameter(133, "IsDisabled", isExecuteFuncBusinessing);
        builder.AddComponentParameter(134, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "确认")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 操作栏
        OpenScopedElement(builder, 135, "div", "operate");
        OpenScopedElement(builder, 138, "div", "operate__content");
        OpenScopedElement(builder, 141, "div", "b-shortcut-stepper shortcut-stepper");
        // The quantity stepper sends its actions through ExecuteOpeation; its reference is kept so
        // selection changes can refresh it.
        builder.OpenComponent<OrderDishShopCartNumOperationComp>(144);
        builder.AddComponentParameter(145, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, ExecuteOpeation));
        builder.AddComponentReferenceCapture(146, value => numOperationComp = (OrderDishShopCartNumOperationComp)value);
        builder.CloseComponent();
        builder.CloseElement();
        // Shortcut enabled states are worked out from the current selection at render time, so
        // they change only when the dialog re-renders.
        RenderShortcutItem(builder, 147, CanDelete(), "删除", OrderOpeationEventType.DeleteShopCartItem);
        RenderShortcutItem(builder, 148, CanSetCooking(), "做法/加料", OrderOpeationEventType.SetFeedingAndCooking);
        RenderShortcutItem(builder, 149, CanChangeSpec(), "规格", OrderOpeationEventType.ChangeShopCartSpec);
        RenderShortcutItem(builder, 150, CanSetRemark(), "单品备注", OrderOpeationEventType.ItemRemark);
        RenderShortcutItem(builder, 151, CanChangePrice(), "修改价格", OrderOpeationEventType.ChangeItemPrice);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 菜品列表
        OpenScopedElement(builder, 152, "div", "page__main-right");
        builder.OpenComponent<DishDataListComp>(155);
        // Gives the dish list the already-ordered quantity of each dish through GetDishOrderNums.
        builder.AddComponentParameter(156, "HasOrderNum", new Func<GetDishOrderNumbersArg, decimal>(GetDishOrderNums));
        builder.AddComponentParameter(157, "OnDishClick", EventCallback.Factory.Create<DishClickEventData>(this, OnOrderDish));
        builder.AddComponentParameter(158, "SearchKeyword", keyword);
        builder.AddComponentParameter(159, "UseShowPlan", true);
        builder.AddComponentParameter(160, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, ExecuteOpeation));
        builder.AddComponentParameter(161, "ParentType", ParentContainerType.Other);
        // The dish list pulls its data through this delegate, so it sees lists replaced by
        // RefreshDishData.
        builder.AddComponentParameter(162, "GetOrderDishDatas", new Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>>(GetDishDatas));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
    {
        // Uses sequence for the element, sequence + 1 for the class and sequence + 2 for the scope
        // attribute; callers must leave a gap of three.
        builder.OpenElement(sequence, elementName);
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, CssScope);
    }

    private void RenderTempDishFormItem(RenderTreeBuilder builder, int sequence, string label, KeyBoardType keyBoardType, string value, Action<string> valueChanged, bool isRequired)
    {
        // The region gives each form row its own sequence space, so inner numbers start at 0 for
        // every call.
        builder.OpenRegion(sequence);
        OpenScopedElement(builder, 0, "div", "temp-dish-form__item");
        builder.AddMarkupContent(3, $"<div class=\"temp-dish-form__label\" {CssScope}>{label}</div>");
        OpenScopedElement(builder, 4, "div", "temp-dish-form__control");
        builder.OpenComponent<DallalinInput>(7);
        builder.AddComponentParameter(8, "Class", "temp-dish-form__dallalin-input");
        builder.AddComponentParameter(9, "KeyBoardType", keyBoardType);
        builder.AddComponentParameter(10, "ShowClear", true);
        builder.AddComponentParameter(11, "PlaceHolder", "请输入");
        // IsRequired is added only for required rows; its sequence stays fixed either way, so the
        // diff lines up.
        if (isRequired)
        {
            builder.AddComponentParameter(12, "IsRequired", true);
        }
        builder.AddComponentParameter(13, "Value", value);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderShortcutItem(RenderTreeBuilder builder, int sequence, bool enabled, string text, OrderOpeationEventType eventType)
    {
        // Inside the region, the enabled branch uses sequences 0 to 4 and the disabled branch uses
        // 5. The renderer therefore treats a switch between them as different content.
        builder.OpenRegion(sequence);
        if (enabled)
        {
            OpenScopedElement(builder, 0, "div", "b-shortcut__item");
            // Each enabled item sends its fixed event type through ExecuteOpeation, so it shares
            // the busy flag.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExecuteOpeation(new OrderOpeationEventArg() { EventType = eventType })));
            builder.AddMarkupContent(4, text);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(5, $"<div class=\"b-shortcut__item b-shortcut__item--disabled\" {CssScope}>{text}</div>");
        }
        builder.CloseRegion();
    }

    #endregion
}
