using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页操作事件（ExecuteOpeation）：购物车菜品换规格、外带、清空、加料做法、套餐/一品多吃/拼菜换子菜、多选、加同款、
/// 部分下单、团购验券点单、沽清管理
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 换规格

    /// <summary>
    /// 购物车菜品换规格：套餐、一品多吃不能换；只有一个规格的菜品不能换；选中与当前不同的规格后按新规格的售价
    /// （时价菜保留当前价格）修改，刷新点餐区
    /// </summary>
    private async Task OnChangeShopCartSpecEvent()
    {
        var item = CheckIsEmptySelectedDish();
        if (item.Item.PackageType != OrderDishPackageType.Single)
        {
            throw new MessageException("套餐不能更换规格！");
        }
        if (item.Item.MultiFlag != OrderDishMultiFlag.NoMuti)
        {
            throw new MessageException($"一品多吃商品不能更换规格！");
        }
        if (!item.Item.IsShopCart)
        {
            throw new MessageException("只能修改购物车商品");
        }
        var dish = AllDishList?.Find(p => p.Dish.DishId == item.Item.ItemId);
        if (dish == null)
        {
            return;
        }
        if (dish.Specs.Count == 1)
        {
            throw new MessageException("不存在多规格！");
        }
        var result = await Container.AlertDialog.ShowDialog<SelectDishSpecDialog, DishSpecModel>(new DialogCompOption
        {
            Title = "选择规格",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Specs"] = dish.Specs,
                ["Dish"] = dish,
                //默认规格作为当前规格
                ["CurrentSpec"] = dish.Specs.Find(p => p.IsDefault)
            }
        });
        if (result == null)
        {
            return;
        }
        var tempSpec = ObjectCopyUtil.DeepCloneByEmit(result);
        if (item.Item.SpecId == tempSpec.SpecId)
        {
            return;
        }
        //根据规格对象重新获取价格的菜品对象
        var targetDish = BusinessLogicBiz.OrderOneDish(dish, result, item.Item.ItemNum);
        await Service.ChangeOrderItemSpec(item.Id, new ChangeOrderItemSpecParamVModel
        {
            //时价菜：当前的价格为手动修改后的价格
            SalePrice = dish.Dish.IsCurrentPrice == 1 ? item.Item.ItemOriginPrice : targetDish.ItemOriginPrice,
            SpecId = targetDish.SpecId,
            SpecName = targetDish.SpecName
        });
        await RefreshOrderDishes();
    }

    #endregion

    #region 外带

    /// <summary>
    /// 打包/取消打包：所选菜品（多选时为全部选中项）都已打包时取消打包，否则设为打包
    /// </summary>
    private async Task OnSetShopCartItemTakeoutEvent()
    {
        var dishes = items;
        if (dishes.All(t => t.Item.IsTakeOut == 1))
        {
            await ConsumptionService.CancelDishTakeout(Service, dishes);
        }
        else
        {
            await ConsumptionService.SetDishTakeout(Service, dishes);
        }
        await RefreshOrderDishes();
    }

    #endregion

    #region 清空购物车

    /// <summary>
    /// 清空购物车：确认后移出全部购物车菜品，刷新点餐区和沽清数据
    /// </summary>
    private async Task OnClearAllShopCartItemEvent()
    {
        var confirm = await Container.AlertDialog.ShowConfirm("确认清空已选菜品吗？", "操作提示", true,
            size: Size.Small, confirmText: "确认", cancelText: "取消");
        if (confirm != DialogResult.Yes)
        {
            return;
        }
        await Service.ClearShopCart();
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData();
    }

    #endregion

    #region 加料做法

    /// <summary>
    /// 加料/做法：套餐主菜不能设置；一品多吃编辑其子菜；其余菜品弹出加料做法窗口（选中即加到菜品上），关闭后刷新
    /// </summary>
    private async Task OnSetFeedingAndCookingEvent()
    {
        var item = CheckIsEmptySelectedDish();
        if (item.Item.PackageFlag == OrderDishPackageFlag.Main)
        {
            throw new MessageException("套餐主商品不能设置做法");
        }
        if (item.Item.MultiFlag == OrderDishMultiFlag.Muti)
        {
            await EditShopCartMultiDish(item);
            return;
        }
        await AfterSelectCookingWithRequestOrEditOrderItem(item);
        await RefreshOrderDishes();
    }

    #endregion

    #region 套餐、一品多吃、拼菜换子菜

    /// <summary>
    /// 修改购物车中的套餐（Arg 为点击的套餐行）：按套餐类型弹出套餐编辑窗口，确认后换成编辑后的套餐
    /// </summary>
    private async Task OnChangePackageDishEvent(OrderOpeationEventArg opeationEventArg)
    {
        var packageItem = opeationEventArg.Arg as ShowOrderItemVModel;
        if (packageItem == null)
        {
            return;
        }
        if (!packageItem.Item.IsShopCart)
        {
            throw new MessageException("只能修改购物车商品");
        }
        if (packageItem.Item.PackageFlag != OrderDishPackageFlag.Main)
        {
            throw new MessageException("非套餐不能修改");
        }
        var result = await orderDishHelper.EditOrderPackageDish(packageItem.FirstOriginItem, packageItem.FirstOriginItem.PackageChildItems, ListTypes, AllDishList);
        if (result.Item1)
        {
            await ReplaceShopCartGroupItems(packageItem, result.Item2);
        }
    }

    /// <summary>
    /// 修改购物车中的一品多吃（Arg 为点击的菜品行）：弹出一品多吃窗口，确认后换成编辑后的主菜与子菜
    /// </summary>
    private async Task OnChangeMultiDishEvent(OrderOpeationEventArg opeationEventArg)
    {
        var multiItem = opeationEventArg.Arg as ShowOrderItemVModel;
        if (multiItem == null)
        {
            return;
        }
        if (!multiItem.Item.IsShopCart)
        {
            throw new MessageException("只能修改购物车商品");
        }
        if (multiItem.Item.MultiFlag != OrderDishMultiFlag.Muti)
        {
            throw new MessageException("非一品多吃不能修改");
        }
        await EditShopCartMultiDish(multiItem);
    }

    /// <summary>
    /// 拼菜：所选的购物车拼菜主菜弹出拼菜窗口编辑其子菜，确认后换成编辑后的子菜
    /// </summary>
    private async Task OnCohereDishEvent()
    {
        var item = CheckIsEmptySelectedDish();
        if (!item.Item.IsShopCart)
        {
            throw new MessageException("只能修改购物车商品");
        }
        if (item.Item.CohereFlag != OrderDishCohereFlag.Cohere)
        {
            throw new MessageException("非拼菜不能修改");
        }
        var main = item.FirstOriginItem;
        // 拼菜子菜挂在主菜下或平铺在购物车中（父项为主菜）
        var subDishes = (main.ChildItems ?? new List<OrderItemData>())
            .Concat(Service.OrderLogic.GetShopCartItems().Where(t => t != main && t.ParentItemId == main.Id))
            .ToList();
        var result = await orderDishHelper.EditOrderCohereDish(main, subDishes, ListTypes, AllDishList);
        if (result.Item1 && !result.Item2.IsNullOrEmpty())
        {
            var items = new List<OrderItemData> { ObjectCopyUtil.DeepCloneByEmit(main) };
            items[0].ChildItems = new List<OrderItemData>();
            items.AddRange(result.Item2);
            await ReplaceShopCartGroupItems(item, items);
        }
    }

    /// <summary>
    /// 一品多吃：弹出一品多吃窗口编辑子菜，确认后换成编辑后的主菜与子菜
    /// </summary>
    private async Task EditShopCartMultiDish(ShowOrderItemVModel item)
    {
        var result = await orderDishHelper.EditOrderMultiDish(item.Item, item.Item.MutilChildItems);
        if (result.Item1)
        {
            await ReplaceShopCartGroupItems(item, result.Item2);
        }
    }

    /// <summary>
    /// 编辑后的主菜与子菜：设置必点做法出品类型信息，换掉购物车中原来的菜品组并刷新
    /// </summary>
    private async Task ReplaceShopCartGroupItems(ShowOrderItemVModel item, List<OrderItemData> editItems)
    {
        foreach (var play in editItems)
        {
            //设置必点做法出品类型信息
            if (play.ItemType == OrderDishItemType.NoCook && play.PackageFlag != OrderDishPackageFlag.Main)
            {
                play.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(play.ItemId, CookingMappingDishIdList?.GetValueOrDefault(play.ItemId)));
            }
        }
        ConvertOrderItemCooking(editItems);
        await Service.ChangeShopCartPackageInfo(item.Id, editItems);
        await RefreshOrderDishes();
    }

    #endregion

    #region 多选

    /// <summary>
    /// 多选：切换点餐区的多选模式
    /// </summary>
    private Task OnOrderMutilDishEvent()
    {
        return SetOrCancelMultiSelect();
    }

    #endregion

    #region 加同款

    /// <summary>
    /// 加同款（重复点单）：所选菜品（多选时为全部选中项，连同做法、加料、子菜）各复制一份新的购物车菜品，
    /// 先检查可售数量，加入后刷新点餐区和沽清数据
    /// </summary>
    private async Task OnAddSameDishEvent()
    {
        var dishes = items;
        if (dishes.Exists(t => t.Item.PackageFlag == OrderDishPackageFlag.Child))
        {
            throw new MessageException("套餐子商品不能加同款!");
        }
        var newItems = dishes.Where(t => t.Item.IsReturn == 0)
            .Select(t => ObjectCopyUtil.DeepCloneByEmit(t.FirstOriginItem))
            .ToList();
        if (newItems.Count == 0)
        {
            throw new MessageException("没有可加的菜品");
        }
        foreach (var newItem in newItems)
        {
            ResetAsNewShopCartItem(newItem, true);
            CheckDishSaleOutCacheAddNum(newItem);
        }
        await Service.AddToShopCart(newItems);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData();
    }

    /// <summary>
    /// 复制出的菜品作为新的购物车菜品：清掉条目Id、标识与下单后的状态（送厨、起菜、催菜、划菜、赠送、退菜），
    /// 子菜、做法、加料一并清掉，加入购物车时重新生成并挂到新菜品下
    /// </summary>
    private static void ResetAsNewShopCartItem(OrderItemData item, bool isMain)
    {
        item.Id = 0;
        item.Guid = null;
        item.GroupUniFlag = null;
        item.UniqueKey = null;
        item.OrderDetailID = 0;
        item.OrderLogId = 0;
        item.PrincipalChildUniFlag = null;
        if (!isMain)
        {
            item.ParentItemId = 0;
        }
        item.IsShopCart = true;
        item.IsRemoved = false;
        item.IsReturn = 0;
        item.FreeType = 0;
        item.IsSendKitchen = 0;
        item.IsCallUp = 0;
        item.IsUrgent = 0;
        item.IsCrossed = 0;
        item.RemindCount = 0;
        item.UrgentRemindCount = 0;
        item.CreatedOn = DateTime.Now;
        foreach (var sub in item.AllSubItems())
        {
            ResetAsNewShopCartItem(sub, false);
        }
    }

    #endregion

    #region 部分下单

    /// <summary>
    /// 部分下单：在弹窗中选择要下单的购物车菜品，只下单选中的菜品（其余留在购物车），刷新桌台与点餐区
    /// </summary>
    private async Task OnPartOrderDishEvent()
    {
        var itemKeys = await Container.AlertDialog.ShowDialog<SelectShopCartItemsDialog, List<string>>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Items"] = Service.OrderLogic.GetShowItems(),
                ["CurrentBusiness"] = SelectShopCartItemsDialog.BusinessType.PartOrderDish
            }
        });
        if (itemKeys == null || itemKeys.Count == 0)
        {
            return;
        }
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.StandartSaveOrder(new OrderDishParam
            {
                CheckSaleout = true,
                IsCrossDish = true,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                PrintKitBill = PrintKitchenBill,
                PrintTableBill = PrintTableBill,
                IsOrderDish = true,
                GroupUniKeys = itemKeys
            });
            LocalData.LocalMessage.SendTableRefreshMsg();
        }, "下单中..");
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(true);
        await Container.AlertDialog.ShowInfoMessage("下单成功");
    }

    #endregion

    #region 团购验券点单

    /// <summary>
    /// 团购验券点单：验券并选择核销张数后，券指定的菜品按核销张数点菜加入购物车，再按核销结果记一笔团购券支付
    /// </summary>
    private async Task OnThirdGroupPayOrderDishEvent()
    {
        var result = await Container.AlertDialog.ShowDialog<ThirdCouponPayOrderDishDialog, ThirdCouponPayOrderDishDialogResult>(new DialogCompOption
        {
            Title = "团购验券点单",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(ThirdCouponPayOrderDishDialog.Settle)] = Service.OrderLogic,
                [nameof(ThirdCouponPayOrderDishDialog.DishIsSaleFunc)] = new Func<long, long, DishPriceModel>(GetSaleDishBySpec)
            }
        });
        if (result?.PayCouponResult == null || result.PrepareResponseModel?.ThirdCouponTemplateVModel == null)
        {
            return;
        }
        var dishMap = result.PrepareResponseModel.ThirdCouponTemplateVModel.DishMapInfos?.FirstOrDefault();
        var dish = dishMap == null ? null : GetSaleDishBySpec(dishMap.DataId, dishMap.SpecId);
        if (dish == null)
        {
            throw new MessageException("该券使用的菜品未销售，请选择其他券！");
        }
        await OrderGroupPackageDish(dish, result.PayCouponResult.UsedCouponNum, true);
        await PayThirdGroupCoupon(result.PrepareResponseModel, result.PayCouponResult, result.CouponCode, result.PlatformType, result.Payment);
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 在售菜品中按菜品与规格找券使用的菜品（副本：验券窗口只保留券的规格）；没有在售时为 null
    /// </summary>
    private DishPriceModel GetSaleDishBySpec(long dishId, long specId)
    {
        var dish = ListDishes?.FirstOrDefault(t => t.Dish.DishId == dishId && t.Specs.Any(s => s.SpecId == specId));
        return dish == null ? null : dish.DeepCloneByEmit();
    }

    #endregion

    #region 沽清管理

    /// <summary>
    /// 沽清管理：打开沽清设置（各页面内按操作校验权限），关闭后从数据库刷新沽清数据
    /// </summary>
    private async Task OnSaleoutManageEvent()
    {
        await UIHelper.OpenSaleoutSetting(Container.AlertDialog);
        await RefreshDishSaleOutCacheData(true);
    }

    #endregion
}
