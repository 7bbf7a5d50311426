/*
 * Adds ordered dishes to the order page's cart. ShowAllDishList is the shared path: it prepares
 * must-pick requests, adds the lines through Service and refreshes the order area with the first
 * added line selected. It then opens the request dialog when that line needs one. Smart-plate tags
 * and required-order plans both go through it.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页调用的加菜、沽清、下单必点
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 支付

    /// <summary>
    /// 本次支付操作所选的支付方式（随支付参数传给支付服务）
    /// </summary>
    private BiPaymentPatternInfo payment;

    /// <summary>
    /// 等待扫码支付结果的取消令牌，随本实例保留
    /// </summary>
    private readonly List<CancellationTokenSource> cancellationTokens = new List<CancellationTokenSource>();

    #endregion

    #region 沽清

    /// <summary>
    /// 当前已沽清（售罄）的菜品Id
    /// </summary>
    public List<long> SaleOutDishs
    {
        get
        {
            // One timestamp serves the whole pass, so every entry is judged against the same
            // moment. Distinct removes dishes that have several sale-out entries.
            var now = DateTime.Now;
            return ListSaleOutDishes.Where(s => s.IsSaleout(now).isSaleout).Select(s => s.DishId).Distinct().ToList();
        }
    }

    #endregion

    #region 加菜

    /// <summary>
    /// 点好的菜品加入购物车并刷新点餐区；加入的菜品需选必选做法时弹出做法选择
    /// </summary>
    private async Task ShowAllDishList(List<OrderItemData> dishes)
    {
        if (dishes.IsNullOrEmpty() || Service?.OrderLogic == null)
        {
            return;
        }
        var orderDishes = dishes.ToList();
        foreach (var play in orderDishes)
        {
            //设置必点做法出品类型信息
            if (play.ItemType == OrderDishItemType.NoCook && play.PackageFlag != OrderDishPackageFlag.Main)
            {
                // Only non-cooking lines that are not package main lines get their must-pick
                // request types refreshed.
                play.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(play.ItemId, CookingMappingDishIdList?.GetValueOrDefault(play.ItemId)));
            }
        }
        ConvertOrderItemCooking(orderDishes);
        // Matching dishes merge into existing cart lines only when the online setting equals 1.
        var result = await Service.AddToShopCart(orderDishes, DataCache.Instance.OnlineConfig.MergeSameDishesWhenAddingToCart == 1);
        // 选中第一个加入的菜品
        var groupFlag = result.FirstOrDefault()?.GroupUniFlag;
        // The group flag of the first returned line locates it among the displayed items. If it is
        // not displayed, the area is refreshed with nothing selected.
        var addItem = Service.OrderLogic.GetShowItems().FirstOrDefault(i => i.Id == groupFlag);
        if (addItem == null)
        {
            await RefreshOrderDishes();
            return;
        }
        await RefreshOrderDishes(addItem);
        //非套餐才需要弹做法
        if (addItem.Item.PackageFlag != OrderDishPackageFlag.Main && ConsumptionLogic.NeedMustSelectRequest(addItem.Item))
        {
            // Only the first added line is checked. The order area is refreshed again after the
            // dialog so that its result shows.
            DishInteractive.ContainerStateHasChanged();
            await AfterSelectCookingWithRequestOrEditOrderItem(addItem);
            await RefreshOrderDishes();
        }
    }

    #endregion

    #region 智盘

    /// <summary>
    /// 智盘标签：标签块数据是绑定菜品的编码（DishSerial），点一份该菜品并把标签Uid记在菜品上；
    /// 订单中已有该标签的菜品时跳过（同一盘子只点一次）。处理中读到的标签丢弃
    /// </summary>
    public async Task HandleZhiPanTag(string blockData, string uid)
    {
        // The flag drops tags that are read while one is still being handled. It is cleared in
        // finally, so an error or an early return never leaves tag reading blocked.
        if (string.IsNullOrWhiteSpace(blockData) || isHandleZhiPanBuiness)
        {
            return;
        }
        isHandleZhiPanBuiness = true;
        try
        {
            var code = blockData.Trim();
            var item = ListDishes?.FirstOrDefault(x => x.Dish.DishSerial == code);
            if (item == null)
            {
                return;
            }
            // The duplicate check runs only when a uid is present; tags without a uid are never
            // de-duplicated.
            if (!uid.IsNullOrWhiteSpace() && Service?.OrderLogic?.OrderItems?.Any(x => x.BizExtraVm?.ZhiPanTagUid == uid) == true)
            {
                return;
            }
            var dish = item.DeepCloneByEmit();
            // 多规格菜品需选规格，标签不点
            if (dish.Specs.Count != 1)
            {
                return;
            }
            var data = await orderDishHelper.OrderDish(dish, 1, ListTypes, AllDishList);
            if (data.IsNullOrEmpty())
            {
                return;
            }
            if (!uid.IsNullOrWhiteSpace())
            {
                foreach (var d in data)
                {
                    // The uid is set on each returned line and applied through RefreshBizExtra, so
                    // the duplicate check above can match it on a later read.
                    d.BizExtraVm.ZhiPanTagUid = uid;
                    d.RefreshBizExtra(d.BizExtraVm);
                }
            }
            await ShowAllDishList(data);
            await AfterOrderDish();
        }
        catch (Exception ex)
        {
            LogUtil.Error($"处理智盘标签{blockData}错误", ex);
        }
        finally
        {
            isHandleZhiPanBuiness = false;
        }
    }

    #endregion

    #region 下单必点

    /// <summary>
    /// 下单必点：必点方案中还需点的菜品加入购物车。按金额的方案（数量为0）由点菜人自选，不自动加入
    /// </summary>
    public async Task CreateOrderMustPlanDishes()
    {
        if (Service?.OrderLogic == null)
        {
            return;
        }
        var mustItems = Service.GetMustOrderItemForSaveOrder();
        // Lines with a quantity of zero are skipped, as are entries that have no item.
        var items = mustItems.Where(t => t.Item != null && t.Item.ItemNum > 0).Select(t => t.Item).ToList();
        if (items.Count == 0)
        {
            return;
        }
        await ShowAllDishList(items);
    }

    #endregion
}
