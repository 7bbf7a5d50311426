using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页调用的加菜、沽清、下单必点
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 沽清

    /// <summary>
    /// 当前已沽清（售罄）的菜品Id
    /// </summary>
    public List<long> SaleOutDishs
    {
        get
        {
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
                play.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(play.ItemId, CookingMappingDishIdList?.GetValueOrDefault(play.ItemId)));
            }
        }
        ConvertOrderItemCooking(orderDishes);
        var result = await Service.AddToShopCart(orderDishes, DataCache.Instance.OnlineConfig.MergeSameDishesWhenAddingToCart == 1);
        // 选中第一个加入的菜品
        var groupFlag = result.FirstOrDefault()?.GroupUniFlag;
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
            DishInteractive.ContainerStateHasChanged();
            await OnMustRequestSelect(addItem, true);
            await RefreshOrderDishes();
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
        var items = mustItems.Where(t => t.Item != null && t.Item.ItemNum > 0).Select(t => t.Item).ToList();
        if (items.Count == 0)
        {
            return;
        }
        await ShowAllDishList(items);
    }

    #endregion
}
