/*
 * Turns three kinds of ordering into order items and passes them to ShowAllDishList: group-package
 * coupon dishes, tray dishes, and weighed dishes from an electronic or hand scale. Coupon dishes
 * that need choices open one package dialog per coupon. The dialog's callback adds items as each
 * selection is made. Tray dishes are each expanded into a tray item plus a dish item. Scale codes
 * either add a new cart item or update the cart item that already carries the same tag uid. Most
 * paths clear IsExecuteFuncBusinessing before AfterOrderDish runs.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive: BaseOrderDishInteractive, IAsyncDisposable
{
    public async Task OrderGroupPackageDish(DishPriceModel dishPriceModel,decimal dishNum,bool isGroupCouponOrderDish)
    {
        if(orderDishHelper is null || Service is null || Service.OrderLogic is null) return;
        // Only a group-coupon order of a Coupon-type dish with a quantity other than one takes the
        // package path; every other case goes through the helper's normal ordering.
        if(!isGroupCouponOrderDish || dishPriceModel.Dish.DishProperty!=DishPropertyType.Coupon || dishNum == 1)
        {
            var newOrderDishItems=await orderDishHelper.OrderDish(dishPriceModel,dishNum,ListTypes,AllDishList);
            if(newOrderDishItems is not null)
                await ShowAllDishList(newOrderDishItems);
            IsExecuteFuncBusinessing = false;
            await AfterOrderDish();
            return;
        }

        List<OrderItemData>? result = null;
        var orderDish=OrderDishHelper.CreateOrderDish(dishPriceModel,dishNum);
        var groupPackages=OrderDishHelper.InitGroupPackageData(orderDish);
        // When every group is already complete, no dialog is shown. The preselected dishes of all
        // groups are combined into one result for the whole quantity (ItemNum).
        if (groupPackages.All(x => x.IsCompleted))
        {
            var selectedDishes=new List<PackageOrderDishViewModel>();
            groupPackages.ForEach(bs => selectedDishes.AddRange(bs.DataSouce.Where(m =>m.IsSelected)));
            if (!selectedDishes.IsNullOrEmpty())
            {
                result =OrderDishHelper.SetGroupPackageDishesResult(orderDish, selectedDishes, orderDish.ItemOriginPrice,
                    orderDish.ItemName, orderDish.ItemNum);
            }

            if (!result.IsNullOrEmpty())
            {
                await ShowAllDishList(result);
                IsExecuteFuncBusinessing = false;
                await AfterOrderDish();
            }
            return;
        }
        
        
        // One dialog is shown per coupon, with i as the current coupon number shown against the
        // total.
        int i = 1;
        for (; i <= dishNum; i++)
        {
            // A fresh order dish and group data are built for each pass, so one dialog's
            // selections do not carry into the next.
            var currentOrderDish=OrderDishHelper.CreateOrderDish(dishPriceModel, dishNum);
            groupPackages=OrderDishHelper.InitGroupPackageData(currentOrderDish);
            bool? isBreak = null;
            // Called by the dialog with its selection. isAll applies it to every remaining coupon
            // and stops the loop. Otherwise it covers just this coupon. Example: dishNum 3 and
            // isAll at i = 2 gives a quantity of 3 + 1 - 2 = 2.
            async Task GroupOrderDishFunc(bool isAll,List<PackageOrderDishViewModel> selectDishes)
            {
                if(selectDishes.IsNullOrEmpty()) return;
                List<OrderItemData> res=new();
                if (isAll)
                {
                    isBreak = true;
                    res =OrderDishHelper.SetGroupPackageDishesResult(currentOrderDish, selectDishes, currentOrderDish.ItemOriginPrice,
                        currentOrderDish.ItemName,dishNum+1-i);
                }
                else
                {
                    res =OrderDishHelper.SetGroupPackageDishesResult(currentOrderDish, selectDishes, currentOrderDish.ItemOriginPrice,
                        currentOrderDish.ItemName, 1);
                }
                await ShowAllDishList(res);
            }
            DialogCompOption dialogComponentOption = new DialogCompOption()
            {
                Title = $"套餐",
                FullScreen = true,
                Size = Size.ExtraLarge,
                ModalClass="m-bs-fullscreen-modal",
                ComponentParamters = new()
                {
                    { nameof(OrderGroupPackageDishDialog.CurrentDish), currentOrderDish },
                    { nameof(OrderGroupPackageDishDialog.PackageGroups), groupPackages },
                    { nameof(OrderGroupPackageDishDialog.CurrentCouponCount), i },
                    { nameof(OrderGroupPackageDishDialog.TotalCouponCount), (int)dishNum },
                    { nameof(OrderGroupPackageDishDialog.GroupOrderDishFunc), GroupOrderDishFunc },
                }
            };
            result = await Container.AlertDialog.ShowDialog<OrderGroupPackageDishDialog, List<OrderItemData>>(dialogComponentOption);
            // The loop ends after an "apply to all" selection, or when the dialog returns no
            // result.
            if (isBreak == true||result is null)
                break;
        }

        await AfterOrderDish();
    }
    
    public async Task OrderTrayDish(List<ShowOrderItemVModel> trayDishData)
    {
        if(Service is null || orderDishHelper is null) return;
        try
        {
            var orderItems = new List<OrderItemData>();
            // Select keeps one entry per tray entry, including nulls, so index i in datas matches
            // index i in trayDishData.
            var datas = trayDishData.Select(bs => bs.OriginItems.FirstOrDefault(m => !m.BizExtraVm.IsWeightTrayItem))
                .ToList();
            for (var i=0; i < datas.Count; i++)
            {
                var innerItem = datas[i];
                if (innerItem is null) continue;
                // Each tray dish uses the weigh unit of its own entry in trayDishData.
                var weighUnit=trayDishData[i].FirstOriginItem.BizExtraVm.WeighUnit;
                // The dish item is a deep copy, so the source entry is not changed. Clearing
                // TreeParentItemId detaches it from any parent item.
                var trayDishItem = innerItem.DeepCloneByEmit();
                trayDishItem.BizExtraVm.WeighUnit = weighUnit;
                trayDishItem.BizExtraVm.TreeParentItemId = "";
                trayDishItem.RefreshBizExtra(trayDishItem.BizExtraVm);
                
                // The tray item is cloned from the already adjusted dish item, so it shares the
                // weigh unit, and is then flagged as the tray. The tray item is added before its
                // dish.
                var trayItem = trayDishItem.DeepCloneByEmit();
                trayItem.BizExtraVm.IsWeightTrayItem = true;
                trayItem.RefreshBizExtra(trayItem.BizExtraVm);
                orderItems.AddRange(new List<OrderItemData> { trayItem ,trayDishItem });
            }
            var result=orderItems;
            await ShowAllDishList(result);

            IsExecuteFuncBusinessing = false;
            await AfterOrderDish();
            
        }
        catch (Exception ex)
        {
            // Any failure is only logged; no partial items are shown and AfterOrderDish is
            // skipped.
            LogUtil.Error(nameof(OrderDishInteractive), ex);
        }
        
    }
    
     public async Task GetDishByWeightCode(string code)
    {
        if(orderDishHelper is null || Service is null || Service.OrderLogic is null) return;
        // The code is split on "$" into weigh unit, weight and tag uid. It needs at least two
        // separators, or the index reads throw.
        var weighUnit=code?.Split("$")[0];
        var weightStr = code?.Split("$")[1];
        var tagUid = code?.Split("$")[2];
        
                    
        var weight=weightStr.ToDecimal();
        OrderItemData? result=null;
        // The dish is matched on its serial against the whole code string, not just one part.
        var dish = AllDishList.FirstOrDefault(bs => bs.Dish.DishSerial == code);
        if (dish is not null)
        {
            // Existing shop-cart items with the same scale tag uid decide between adding a new
            // item and updating the existing one.
            var weightDishes = Service.OrderLogic.OrderItems
                .Where(m => m.IsShopCart && m.BizExtraVm?.ZhiPanTagUid == tagUid)
                .ToList();
            if (weightDishes is [])
            {
                IsExecuteFuncBusinessing = true;
                // A new item starts at quantity 1 in Confirming state. Weight and package weight
                // are zero until the parsed weight is applied below.
                result = BusinessLogicBiz.OrderOneDish(dish, dish.Specs.FirstOrDefault(), 1);
                result.RefreshBizExtra(result.BizExtraVm);
                result.ConfirmWeightStatus = OrderDishConfirmWeightType.Confirming;
                result.BizExtraVm.DeviceWeightUnit = weighUnit;
                result.Weight = 0;
                result.BizExtraVm.PackageWeight = 0;
                result.BizExtraVm.ZhiPanTagUid = tagUid;
                result.RefreshBizExtra(result.BizExtraVm);
            }
            else
            {
                IsExecuteFuncBusinessing = true;
                // Among matching items, the one with the highest ConfirmWeightStatus wins, and
                // ties go to the most recently created.
                result = weightDishes.OrderByDescending(m => m.ConfirmWeightStatus)
                    .ThenByDescending(m => m.CreatedOn)
                    .First();
                result.ConfirmWeightStatus = OrderDishConfirmWeightType.Confirming;
                result.BizExtraVm.ZhiPanTagUid = tagUid;
            }

            // Both paths get the parsed weight and the scale flag. New items are shown, while
            // existing ones have their cart weight changed through the service.
            result.OrderUnitNum = 1;
            result.BizExtraVm.FromElecScale = true;
            result.Weight = weight;
            result.RefreshBizExtra(result.BizExtraVm);
            if (weightDishes is [])
                await ShowAllDishList(new List<OrderItemData> { result });
            else
                await Service.ChangeSharCartWeight(result.GroupUniFlag, result.ItemNum, result.OrderUnitNum);
        }

        // Reached even when no dish matches the code, so the busy flag is always cleared.
        IsExecuteFuncBusinessing = false;
    }
    
    public async Task OrderHandScaleDish(DishPriceModel dish,decimal weight)
    {
        if(orderDishHelper is null || Service is null || Service.OrderLogic is null) return;
        // The weight is passed as the ordered quantity. The item is marked UnConfirm, unlike the
        // Confirming state of the electronic-scale path.
        var orderDish = BusinessLogicBiz.OrderOneDish(dish, dish.Specs.FirstOrDefault(),weight);
        orderDish.ConfirmWeightStatus = OrderDishConfirmWeightType.UnConfirm;
        orderDish.BizExtraVm.FromElecScale = true;
        orderDish.OrderUnitNum=1;
        orderDish.RefreshBizExtra(orderDish.BizExtraVm);
        await ShowAllDishList(new List<OrderItemData>(1) { orderDish });
            
        IsExecuteFuncBusinessing = false;
    }
}
