/*
 * Helpers of the partial ordering interaction class that sit between the cart's order logic and
 * the POS dialogs. They close the last open dialog, make sure a snack order has a pickup number or
 * table before going on, apply a dish's default requests to cloned copies of an item and merge
 * them into the main order, and compare cart items' original prices with current sale prices so
 * the user can choose to update them. Cart changes go through ExecuteOpeation events or
 * Service.OrderLogic, and slow steps run inside Container.InvokeInLoadingWithLoadingTimer. The
 * Boolean methods return true to let the caller continue and false to cancel.
 */
using BootstrapBlazor.Components;
using BusinessLogicComm.Models.BarcodeModels;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderLogicComm;
using DALLALIN.RMS.BusinessLogicCommon.UserLogic;
using DALLALIN.RMS.BusinessLogicCommon.Utils;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.BizGroups;
using DALLALIN.RMS.Models.BizModels;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.StatisticsReport;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores.ExCommon;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Hubs;
using DALLALIN.RMS.POS.Pages.NewCoMealPickup;
using DALLALIN.RMS.POS.Pages.SharePages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 点餐菜品点餐、加工替换拼单逻辑扩展
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        #region 点餐公共处理

        /// <summary>
        /// 清空当前页面所有选中餐厅项目，切换为普通模式
        /// </summary>
        /// <returns></returns>
        private async Task ClearAllShopCartItemItems()
        {
            // Clearing the cart goes through the shared operation dispatcher as a
            // ClearAllShopCartItem event instead of touching the cart directly.
            await ExecuteOpeation(new() { EventType = OrderOpeationEventType.ClearAllShopCartItem });
        }

        /// <summary>
        /// 关闭上一个弹窗，返回点餐界面
        /// </summary>
        /// <returns>是否关闭了弹窗</returns>
        public async Task<bool> BackToOrder()
        {
            // No dialog is registered to close, so the caller learns that nothing was dismissed.
            if (CloseLastDialogFunc == null)
            {
                return false;
            }
            await CloseLastDialogFunc.Invoke();
            // The handler is cleared after use, so a second call without a new dialog returns
            // false instead of invoking it twice.
            CloseLastDialogFunc = null;
            // Waits 100 ms after the close before reporting success.
            await Task.Delay(100);
            return true;
        }

        #endregion ====

        #region [快餐]支持点单支付自提选择号牌号二次询问逻辑操作

        /// <summary>
        /// Returns true when ordering may go on: for non-snack orders, when a pickup number is
        /// already set, or when the online config asks for nothing. Mode 2 asks for a number and
        /// mode 3 for a table; with NotMealNumberRemind 1 a confirm dialog comes first, with 2 the
        /// input opens at once. It returns false only when input was opened and SnackTakeNumber is
        /// still empty afterwards.
        /// </summary>
        public async Task<bool> SnackDishNumberRemind()
        {
            if (this.Service.OrderLogic.Consumption.OrderProperty != OrderPropertyType.Snack)
            {
                return true;
            }
            if (!this.Service.OrderLogic.MainOrder.Order.SnackTakeNumber.IsNullOrWhiteSpace())
            {
                return true;
            }
            var config = DataCache.Instance.OnlineConfig;
            if (config.MealPickupMode == 2)
            {
                if (config.NotMealNumberRemind == 1)
                {
                    // A No answer opens the number input; any other answer falls through to return
                    // true.
                    var confirm = await Container.AlertDialog.ShowConfirm("当前没有选择号牌，是否继续？", "操作提示", true, true, Size.Small, "不填写，继续操作", "填写号牌");
                    if (confirm == DialogResult.No)
                    {
                        // The busy flag is reset before the input event is dispatched.
                        IsExecuteFuncBusinessing = false;
                        await ExecuteOpeation(new() { EventType = OrderOpeationEventType.SnackTakeNoInput });
                        // The number is read again from the order, so closing the input without
                        // filling it cancels the caller's operation.
                        if (this.Service.OrderLogic.MainOrder.Order.SnackTakeNumber.IsNullOrWhiteSpace())
                        {
                            return false;
                        }
                    }
                }
                else if (config.NotMealNumberRemind == 2)
                {
                    IsExecuteFuncBusinessing = false;
                    await ExecuteOpeation(new() { EventType = OrderOpeationEventType.SnackTakeNoInput });
                    if (this.Service.OrderLogic.MainOrder.Order.SnackTakeNumber.IsNullOrWhiteSpace())
                    {
                        return false;
                    }
                }
            }
            else if (config.MealPickupMode == 3)
            {
                if (config.NotMealNumberRemind == 1)
                {
                    var confirm = await Container.AlertDialog.ShowConfirm("当前没有选择桌台，是否继续？", "操作提示", true, true, Size.Small, "不选择，继续操作", "选择桌台");
                    if (confirm == DialogResult.No)
                    {
                        IsExecuteFuncBusinessing = false;
                        // Table selection is also checked through SnackTakeNumber, so the chosen
                        // table must end up in that field for the call to return true.
                        await ExecuteOpeation(new() { EventType = OrderOpeationEventType.SnackTakeNoSelectTable });
                        if (this.Service.OrderLogic.MainOrder.Order.SnackTakeNumber.IsNullOrWhiteSpace())
                        {
                            return false;
                        }
                    }
                }
                else if (config.NotMealNumberRemind == 2)
                {
                    IsExecuteFuncBusinessing = false;
                    await ExecuteOpeation(new() { EventType = OrderOpeationEventType.SnackTakeNoSelectTable });
                    if (this.Service.OrderLogic.MainOrder.Order.SnackTakeNumber.IsNullOrWhiteSpace())
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        #endregion ====

        #region 单点菜一次请求默认需求逻辑操作

        /// <summary>
        /// 单点菜为菜项指定默认一次下单需求或埋杀菜项下单
        /// </summary>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<OrderItemData> OrderDefaultRequestByDishItem(OrderItemData item, List<(BiRequestInfo, BiDishRequestTypeMapInfo)> data)
        {
            List<OrderItemData> orderRequests = [];
            // Each request and type pair produces its own cart item.
            foreach (var (requestInfo, rt) in data)
            {
                BiRequestTypeInfo requestTypeInfo;
                // A positive type id must exist in DataCache.RequestTypes; one missing id aborts
                // the whole call with null, even after earlier pairs succeeded. A zero or negative
                // id uses an empty type.
                if (rt.RequestTypeId > 0)
                {
                    requestTypeInfo = DataCache.Instance.RequestTypes.Find(c => c.RequestTypeId == rt.RequestTypeId);
                    if (requestTypeInfo == null)
                    {
                        return null;
                    }
                }
                else
                {
                    requestTypeInfo = new();
                }
                // Each request is applied to a fresh DeepCloneByEmit copy of item, so requests do
                // not pile up on one object.
                var orderItem = BusinessLogicBiz.OrderOneRequest(item.DeepCloneByEmit(), requestInfo, requestTypeInfo);
                orderRequests.Add(orderItem);
            }

            // Empty data leaves the list empty, and item comes back as it was.
            if (!IEnumerableExtend.IsNullOrEmpty(orderRequests))
            {
                return await Container.InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // The built items are merged into the main order and only the first returned
                    // item is handed back, or null when the merge returns none.
                    return BusinessLogicBiz.OrderRequestConatienAndItAdd_2025_02_27_BugFix(orderRequests, Service.OrderLogic.MainOrder).FirstOrDefault();
                }, "加载中，请稍候...");
            }
            else
            {
                return item;
            }
        }

        #endregion

        #region 点菜时菜品价格检查和变动

        /// <summary>
        /// 检查订单中菜品价格
        /// </summary>
        /// <returns> true 继续操作 false 取消操作</returns>
        public async Task<bool> CheckOrderItemOriginPrice(List<string>? groupUniKeys = null)
        {
            // 获取整个订单的价格信息
            var shopCartItems = Service.OrderLogic.GetShowItems().Where(c => c.FirstOriginItem != null).ToList();
            // Filtering uses SequenceEqual, so the group keys must match in the same order and
            // count.
            if (!groupUniKeys.IsNullOrEmpty())
            {
                shopCartItems = shopCartItems.Where(c => c.GroupUniKeys.SequenceEqual(groupUniKeys)).ToList();
            }
            if (shopCartItems.IsNullOrEmpty())
            {
                return true;
            }
            // Current dish prices are looked up for the order's main table.
            var dishes = BusinessLogicBiz.FindDishPriceViewList(Service.OrderLogic.MainTableId);
            Dictionary<DishPriceModel, List<OrderItemData>> changedPriceItemMaps = [];
            foreach (var item in shopCartItems)
            {
                // Because && binds tighter than ||, an item is skipped when it is not a dish, when
                // it is a set-meal project, or when it is a ThisHour dish that is not an
                // ItemAsChildDish package.
                if (item.FirstOriginItem.ItemType != OrderDishItemType.Dish
                    || item.FirstOriginItem.PackageFlag == OrderDishPackageFlag.SetMealProject
                    || item.FirstOriginItem.DishProperty == OrderDishProperty.ThisHour
                    && item.FirstOriginItem.PackageType != OrderDishPackageType.ItemAsChildDish)
                {
                    continue;
                }

                // 时价、换价、临时菜已经是当前售价，不能重复变价
                if (item.FirstOriginItem.IsChangePrice == 1 || item.FirstOriginItem.DishConfig.IsCurrentPrice || item.FirstOriginItem.IsTemp == 1)
                {
                    continue;
                }
                var orderItemPrice = item.FirstOriginItem.ItemOriginPrice;
                // 分量菜单价是 售价 减去附加价
                if (item.FirstOriginItem.PackageFlag == OrderDishPackageFlag.PortionOrigin)
                {
                    // Example: ItemOriginPrice 30 with PackageAddPrice 5 gives 25, which is what
                    // gets compared with the spec's sale price.
                    orderItemPrice -= item.FirstOriginItem.PackageAddPrice;
                }
                // 找到菜品
                var dish = dishes.FirstOrDefault(s => s.BasicInfo.BarCode == item.FirstOriginItem.BarCode);
                if (dish is not null)
                {
                    // 找到菜品对应的规格
                    DishSpecModel spec = (dish.Specs.FirstOrDefault(c => c.SpecId == item.FirstOriginItem.SpecId)
                        ?? changedPriceItemMaps.Keys.Where(k => k.BasicInfo.BarCode == dish.BasicInfo.BarCode)
                            .SelectMany(k => k.Specs).FirstOrDefault(c => c.SpecId == item.FirstOriginItem.SpecId))!;
                    if (spec is not null)
                    {
                        var saleInfo = dish.GetSaleInfo(spec);

                        // 已经有该规格了，不同订单中可能存在多个同菜品不同规格的菜品
                        var matchedKey = changedPriceItemMaps.Keys.Where(k => k.BasicInfo.BarCode == dish.BasicInfo.BarCode && k.Specs.Any(s => s.SpecId == spec.SpecId)).FirstOrDefault();
                        // An existing entry for this barcode and spec takes the item whatever its
                        // own price is, so all items of that spec are confirmed together.
                        if (matchedKey is not null)
                        {
                            changedPriceItemMaps[matchedKey].Add(item.FirstOriginItem);
                        }
                        else if (saleInfo.CanSale && saleInfo.SalePrice != orderItemPrice)
                        {
                            var clsDish = dish.DeepCloneByEmit();
                            // The clone keeps only the matched spec, so each map key describes one
                            // dish and one spec.
                            clsDish.Specs.RemoveAll(c => c.SpecId != spec.SpecId);
                            // Removing the spec from the cached dish means a later cart item with
                            // the same dish and spec finds the spec in the clone instead. So it can
                            // never open a second entry for that spec; it gets grouped under the
                            // clone via the matchedKey branch.
                            dish.Specs.RemoveAll(c => c.SpecId == spec.SpecId);
                            changedPriceItemMaps.Add(clsDish, [item.FirstOriginItem]);
                        }
                    }
                }
            }

            // No price differences means there is nothing to confirm.
            if (changedPriceItemMaps.IsNullOrEmpty())
            {
                return true;
            }

            DialogCompOption option = new()
            {
                Title = "",
                FullScreen = false,
                Size = Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(OrderDishPriceConfirmDialog.ChangedPriceItemMaps)] = changedPriceItemMaps,
                },
            };
            // The dialog receives the map of changed dishes and their items; a null result counts
            // as cancel and makes the method return false.
            var result = await Container.AlertDialog.ShowDialog<OrderDishPriceConfirmDialog, OrderDishPriceConfirmDialogResult>(option);
            if (result is not null)
            {
                // 只更新原价，不立即保存
                if (!result.ChangePriceItemKeys.IsNullOrEmpty())
                {
                    await Container.InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // Both branches look up new prices for the chosen keys and update origin
                        // prices while backing up the old ones; only the branch for change types
                        // other than 2 also marks the order as changed.
                        if (result.ChangeType == 2)
                        {
                            // 获取修改了的菜品的实际价格
                            var salePrices = Service.OrderLogic.GetDishChangePrices(result.ChangePriceItemKeys);
                            // 依据获取到的价格更新订单中菜品菜品的价格(变价备份原价)
                            Service.OrderLogic.UpdateDishOriginPriceAndItemBackUpOriginPrice(salePrices);
                        }
                        else
                        {
                            var salePrices = Service.OrderLogic.GetDishChangePrices(result.ChangePriceItemKeys);
                            Service.OrderLogic.UpdateDishOriginPriceAndItemBackUpOriginPrice(salePrices);
                            IsOrderChanged = true;
                        }
                    }, "更新原价中...");
                }
                // A non-null result continues even when no keys were chosen, leaving prices as
                // they were.
                return true;
            }
            return false;
        }

        #endregion ====
    }
}
