/*
 * Turns a tapped menu dish into one or more order lines for the POS screen, and reopens existing
 * package, cohere and multi-dish lines for editing. OrderDish is the entry point: it rejects
 * sold-out dishes and taps within 100 ms of construction, then routes by dish property and flags
 * to the package, spec-selection, temporary-dish or single-spec path. Each path may open modal
 * dialogs through the shared AlertDialog and returns a list of OrderItemData (main item first for
 * packages), or null or an empty list when the user cancels. Static helpers build package group
 * data and package results from DataCache, count ordered quantities and assemble must-choose
 * cooking metadata.
 */
using BootstrapBlazor.Components;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using static DALLALIN.RMS.BusinessLogicCommon.Enums.Role.PosOperateType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点菜帮助类
/// </summary>
public class OrderDishHelper
{
    /// <summary>
    /// 点菜来源类型
    /// </summary>
    public enum OrderDishFromType
    {
        /// <summary>
        /// 标准
        /// </summary>
        StandardOrder,

        /// <summary>
        /// 加菜
        /// </summary>
        SnackOrder,

        /// <summary>
        /// 编辑临时套餐
        /// </summary>
        OrderTempPackageDish,
        
        /// <summary>
        /// 编辑宴席套餐
        /// </summary>
        OrderYanXiPackageDish,

        /// <summary>
        /// 预约
        /// </summary>
        PreOrderDish,

        /// <summary>
        /// 预约
        /// </summary>
        BookOrderDish,

        /// <summary>
        /// 编辑拼菜
        /// </summary>
        CohereOrderDish,
    }
    /// <summary>
    /// Set once in the constructor and read only by the single-spec path, where it picks the
    /// minimum weight passed to the weighing dialog.
    /// </summary>
    private OrderDishHelper.OrderDishFromType _fromType;


    /// <summary>
    /// 弹窗
    /// </summary>
    protected AlertDialog AlertDialog { get; private set; }


    /// <summary>
    /// 点餐时间
    /// </summary>
    public static int firstLoadTime { get; private set; }

    /// <summary>
    /// AlertDialog is resolved from WindowsHelper.ServiceProvider, so the container must be built
    /// before any helper is created; GetRequiredService throws if the dialog is not registered.
    /// </summary>
    public OrderDishHelper(OrderDishHelper.OrderDishFromType orderDishFromType)
    {
        _fromType = orderDishFromType;
        AlertDialog = WindowsHelper.ServiceProvider.GetRequiredService<AlertDialog>();
        // firstLoadTime is static, so creating any helper resets the 100 ms guard in OrderDish for
        // every instance.
        firstLoadTime = Environment.TickCount;
    }

    /// <summary>
    /// 编辑拼菜
    /// </summary>
    /// <param name="mainDish"></param>
    /// <param name="subDishes"></param>
    /// <returns></returns>
    internal async Task<Tuple<bool,List<OrderItemData>>> EditOrderCohereDish(OrderItemData mainDish, List<OrderItemData> subDishes, List<BiDishTypeInfo> dishTypes, List<DishPriceModel> allDishes)
    {
        // Opens the cohere dialog in edit mode, passing the caller's main dish, sub-dishes and
        // catalogs as they are, without DeepCloneByEmit copies.
        var result = await AlertDialog.ShowDialog<OrderCohereDishDialog, List<OrderItemData>>(new DialogCompOption()
        {
            Title = "拼菜",
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CurrentDish"] = mainDish,
                ["DishTypes"] = dishTypes,
                ["BaseDishes"] = allDishes,
                ["EditSubDishes"] = subDishes,
                ["IsEdit"] = true
            }
        });
        // A confirmed list comes back as (true, list); a null dialog result becomes (false, null)
        // so the caller keeps its existing items.
        if (result != null)
            return new Tuple<bool, List<OrderItemData>>(true, result);
        return new Tuple<bool, List<OrderItemData>>(false, null);
    }

    /// <summary>
    /// 编辑一品多吃
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="subDishes"></param>
    /// <returns></returns>
    internal async Task<Tuple<bool, List<OrderItemData>>> EditOrderMultiDish(OrderItemData dish, List<OrderItemData> subDishes)
    {
        // Same contract as EditOrderCohereDish. Only the current dish and its sub-dishes are
        // passed, because the multi-dish dialog needs no catalog.
        var result = await AlertDialog.ShowDialog<OrderMultiDishDialog, List<OrderItemData>>(new DialogCompOption()
        {
            Title = "一品多吃",
            FullScreen = true,
            Size = Size.ExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CurrentDish"] = dish,
                ["EditSubDishes"] = subDishes,
            }
        });
        // A null result means the dialog was dismissed and is reported as (false, null).
        if (result != null)
            return new Tuple<bool, List<OrderItemData>>(true, result);
        return new Tuple<bool, List<OrderItemData>>(false, null);
    }

    /// <summary>
    /// 编辑套餐
    /// </summary>
    /// <param name="mainDish"></param>
    /// <param name="subDishes"></param>
    /// <returns></returns>
    internal async Task<Tuple<bool,List<OrderItemData>>> EditOrderPackageDish(OrderItemData mainDish, List<OrderItemData> subDishes, List<BiDishTypeInfo> dishTypes, List<DishPriceModel> allDishes)
    {
        // Dispatches on the existing line's PackageType. Any other type skips every dialog and
        // ends in (false, null).
        if (mainDish.PackageType == OrderDishPackageType.CustomizePackage)
        {
            // Rebuilds the group structure from DataCache on each edit and throws MessageException
            // when the package is no longer cached.
            var packageGroups = InitGroupPackageData(mainDish);
            // Unlike the temp and banquet branches, this one hands the dialog DeepCloneByEmit
            // copies of the main dish and sub-dishes, not the caller's own objects.
            var result = await AlertDialog.ShowDialog<OrderGroupPackageDishDialog, List<OrderItemData>>(new DialogCompOption()
            {
                Title = "套餐",
                FullScreen = true,
                Size = Size.ExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["PackageGroups"] = packageGroups,
                    ["CurrentDish"] = mainDish.DeepCloneByEmit(),
                    ["EditSubDishes"] = subDishes.DeepCloneByEmit(),
                    ["IsEdit"] = true,
                }
            });

            if (result != null)
                return new Tuple<bool, List<OrderItemData>>(true, result);
        }
        else if (mainDish.PackageType == OrderDishPackageType.TempPackage)
        {
            // Temporary packages are edited against the full dish-type and dish catalogs, so any
            // dish can be added as a sub-item.
            var result = await AlertDialog.ShowDialog<OrderTempPackageDishDialog, List<OrderItemData>>(new DialogCompOption()
            {
                Title = "临时套餐",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["CurrentDish"] = mainDish,
                    ["DishTypes"] = dishTypes,
                    ["BaseDishes"] = allDishes,
                    ["EditSubDishes"] = subDishes,
                    ["IsEdit"] = true,
                }
            });

            if (result != null)
                return new Tuple<bool, List<OrderItemData>>(true, result);
        }
        else if (mainDish.PackageType == OrderDishPackageType.BanquetPackage)
        {
            // Banquet packages use the same parameter set as temporary packages but open the
            // banquet dialog.
            var result = await AlertDialog.ShowDialog<OrderYanXiPackageDishDialog, List<OrderItemData>>(new DialogCompOption()
            {
                Title = "宴席套餐",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["CurrentDish"] = mainDish,
                    ["DishTypes"] = dishTypes,
                    ["BaseDishes"] = allDishes,
                    ["EditSubDishes"] = subDishes,
                    ["IsEdit"] = true,
                }
            });

            if (result != null)
                return new Tuple<bool, List<OrderItemData>>(true, result);
        }
        // Reached when the package type is unmatched or the chosen dialog returned null.
        return new Tuple<bool, List<OrderItemData>>(false, null);
    }


    /// <summary>
    /// 点菜
    /// </summary>
    /// <param name="dish"></param>
    /// <returns></returns>
    /// <exception cref="MessageException"></exception>
    public async Task<List<OrderItemData>> OrderDish(DishPriceModel dish, decimal dishNum, List<BiDishTypeInfo> dishTypes, List<DishPriceModel> dishes)
    {
        //估清商品，无法操作
        if (IsDishSaleout(dish) || !(dish.Specs?.Count > 0))
        {
            // A dish with no specs, or whose tracked specs are all sold out, shows an error and
            // returns null. dish itself must not be null, because DishName is read here.
            await AlertDialog.ShowErrorMessage($"商品[{dish.Dish.DishName}]已售罄");
            return null;
        }
        // Taps that arrive within 100 ms of the latest helper construction are ignored silently.
        // For example, a helper built at tick 5000 and a tap at tick 5060 give 60, so the call
        // returns null.
        if (Environment.TickCount - firstLoadTime < 100)
        {
            return null;
        }


        // Relies on enum order: every DishProperty at or above CustomizePackage is treated as a
        // package. The limit-sale check uses the first spec, and a refusal returns null.
        if (dish.Dish.DishProperty >= DishPropertyType.CustomizePackage)
        {
            if (await VerifyLimitSaleDish(dish, dish.Specs.FirstOrDefault()))
            {
                return await OrderDishPackage(dish, dishTypes, dishes);
            }
            return null;
        }
        else if (dish.Dish.IsMultiMainDish)
        {
            //一品多吃
        }

        bool hasuseCoupon = false;
        //优惠券验证
        if (!hasuseCoupon && dish.Dish.IsTemporary == 0 && dish.Specs?.Count > 1 && !hasuseCoupon)
        {
            return await OrderMultiSpecDish(dish, dishNum);
        }
        else if (dish.Dish.IsTemporary == 1 && dish.Dish.IsConfirmWeight == 0)
        {
            // Temporary dishes without weight confirmation open the temporary-dish dialog. A
            // temporary dish that needs weighing skips this branch and takes the final else. A
            // refused limit check here leads to the null at the end.
            if (await VerifyLimitSaleDish(dish, dish.Specs.FirstOrDefault()))
                return await OrderTempDish(dish, dishNum);
        }
        else
        {
            // Prefers the spec flagged IsDefault, otherwise the first spec. The chosen spec is
            // passed as a DeepCloneByEmit copy rather than the cached object.
            var copySpec = (dish?.Specs?.Find(a => a.IsDefault)) ?? dish?.Specs?.First() ;
            if (copySpec == null)
                return null;
            return await OrderDish(dish, dishNum, copySpec.DeepCloneByEmit());
        }
        // Reached only when the temporary-dish limit check was declined.
        return null;
    }

    /// <summary>
    /// 判断商品是否售罄
    /// </summary>
    /// <param name="dish"></param>
    /// <returns></returns>
    private static bool IsDishSaleout(DishPriceModel dish)
    {
        // A null dish or an empty spec list counts as sold out, which also blocks ordering in
        // OrderDish.
        if (dish?.Specs == null || dish.Specs.Count == 0)
        {
            return true;
        }

        // Queries the sale-out state for each spec with quantity 0. When
        // SaleoutStateManager.Current is null, SaleoutCheckResult.Empty is used instead. Only
        // results that carry a Saleout record are kept.
        var results = dish.Specs.Select(spec => SaleoutStateManager.Current?.CheckDish(dish.Dish.DishId, spec.SpecId, 0) ?? SaleoutCheckResult.Empty).Where(x => x.Saleout != null).ToList();
        // The dish counts as sold out only when every spec has a record and all of them are sold
        // out. For example, with 3 specs and 2 records that are both sold out, 2 < 3, so the dish
        // stays orderable.
        if (results.Count > 0 && dish.Specs.Count <= results.Count)
        {
            return results.All(x => x.IsSaleout);
        }
        return false;
    }

    /// <summary>
    /// 一品多吃
    /// </summary>
    /// <param name="dish"></param>
    /// <returns></returns>
    private async Task<List<OrderItemData>> OrderMultiDish(DishPriceModel dish)
    {
        // Starts from the default (or first) spec at quantity 1.
        OrderItemData orderDish = CreateOrderDish(dish, 1);

        // Raises the starting quantity to the spec's StartNum. For example, StartNum 2 turns
        // ItemNum 1 into 2, while StartNum 0 leaves it unchanged.
        decimal startnum = (dish.Specs.FirstOrDefault(a => a.IsDefault) ?? dish.Specs.FirstOrDefault()).StartNum;
        if (startnum > 0 && orderDish.ItemNum < startnum) { orderDish.ItemNum = startnum; }

        // Weighed dishes get their quantity from the weighing dialog. Null cancels the order; a
        // returned OrderDish replaces the prepared item, and otherwise the prepared item is kept.
        if (dish.Dish.IsConfirmWeight == 1)
        {
            var r = await AlertDialog.ShowDialog<DishWeightDialog, DishWeightDialogResult>(new DialogCompOption()
            {
                Title = "称重菜",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object?>()
                {
                    ["Dish"] = orderDish
                }
            });
            if (r == null)
            {
                return null;
            }
            if (r.OrderDish != null)
            {
                orderDish = r.OrderDish;
            }
        }
        else if (dish.Dish.IsModifyNum == 1)
        {
            (var confirmed, var orders) = await VerifySetDishNum(dish, orderDish);
            // On cancel VerifySetDishNum yields an empty list, so this path returns [] rather than
            // null. On confirm the quantity has already been written into orderDish.
            if (!confirmed) return orders;
        }

        // The multi-dish dialog receives the prepared main item and returns the full line list, or
        // null on cancel.
        var result = await AlertDialog.ShowDialog<OrderMultiDishDialog, List<OrderItemData>>(new DialogCompOption()
        {
            Title = "一品多吃",
            Size = Size.ExtraExtraLarge,
            FullScreen = true,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CurrentDish"] = orderDish
            }
        });
        if (result != null)
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// 点菜临时菜，非多规格
    /// </summary>
    /// <param name="dish"></param>
    /// <returns></returns>
    private async Task<List<OrderItemData>> OrderDish(DishPriceModel dish, decimal dishNum, DishSpecModel copySpec)
    {
        // Only Normal dishes may use this path; packages and other properties must be routed
        // elsewhere or a MessageException is thrown.
        if (dish.Dish.DishProperty != DishPropertyType.Normal)
            throw new MessageException("点餐参数错误！");
        // The limit-sale check runs against the chosen spec, so a multi-spec dish is checked per
        // selected spec.
        if (!await VerifyLimitSaleDish(dish, copySpec))
        {
            return null;
        }


        // Weighed sub-dishes in banquet or temporary package editing must weigh at least 0.01;
        // elsewhere the dialog gets a minimum of 0.
        decimal minweight = _fromType == OrderDishFromType.OrderYanXiPackageDish || _fromType == OrderDishFromType.OrderTempPackageDish ? 0.01M : 0;
        if (dish.Dish.IsConfirmWeight == 1)
        {
            // The weighing dialog starts from an item with quantity 0, and its returned OrderDish
            // is used as is. Weighed dishes therefore skip open pricing, StartNum and the manual
            // quantity dialog.
            var tempdish = BusinessLogicBiz.OrderOneDish(dish, copySpec, 0);
            var r = await AlertDialog.ShowDialog<DishWeightDialog, DishWeightDialogResult>(new DialogCompOption()
            {
                Title = "称重菜",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object?>()
                {
                    ["Dish"] = tempdish,
                    ["MinWeight"] = minweight
                }
            });
            if (r != null)
            {
                return ToItemList(r.OrderDish);
            }
            return null;
        }

        // The catalog sale price for the spec. It only matters when the dish has an open price and
        // the dialog overrides it.
        decimal price = dish.GetSaleInfo(copySpec).SalePrice;
        if (dish.Dish.IsCurrentPrice == 1)
        {
            // Open-price dishes ask for a price. Cancelling (no value) aborts the whole order with
            // null.
            var dishprice = await AlertDialog.ShowDialog<InputRandomPriceDialog, decimal?>(new DialogCompOption()
            {
                Title = "修改价格",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object?>()
                {
                    ["Dish"] = dish,
                    ["Spec"] = copySpec
                }
            });
            if (dishprice.HasValue)
            {
                price = dishprice.Value;
            }
            else
            {
                return null;
            }
        }
        // The line is built at the requested quantity before any price override or StartNum
        // adjustment.
        OrderItemData orderDish = BusinessLogicBiz.OrderOneDish(dish, copySpec, dishNum);
        if (dish.Dish.IsCurrentPrice == 1)
        {
            // Open price replaces the origin price, and both origin and actual amount become price
            // × dishNum rounded by ToFixed(2). For example, 12.345 × 2 = 24.69 gives 24.69.
            orderDish.ItemOriginPrice = price;
            orderDish.ItemOriginAmount = orderDish.ItemActualAmount = (orderDish.ItemOriginPrice * dishNum).ToFixed(2);
        }

        // Enforces the spec's minimum order quantity. For example, StartNum 3 with dishNum 1 sets
        // ItemNum to 3, while StartNum 0 means no minimum.
        decimal startnum = copySpec.StartNum;
        if (startnum > 0 && dishNum < startnum) { orderDish.ItemNum = startnum; }

        // Dishes flagged IsModifyNum ask for the quantity. Cancel returns an empty list; confirm
        // has already updated orderDish.
        if (dish.Dish.IsModifyNum == 1)
        {
            (var confirmed, var orders) = await VerifySetDishNum(dish, orderDish);
            if (!confirmed) return orders;
        }

        // A single-spec dish always yields exactly one line.
        return ToItemList(orderDish);
    }

    /// <summary>
    /// 点菜单位菜，多规格菜
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="dishNum"></param>
    /// <returns></returns>
    private async Task<List<OrderItemData>> OrderMultiSpecDish(DishPriceModel dish, decimal dishNum)
    {
        // Spec picker for multi-spec dishes.
        DialogCompOption option = new()
        {
            Title = "选择规格",
            Size = Size.Medium,
            ModalClass = "m-bs-custom-modal m-bs-custom-modal--80vh"
        };
        // CurrentSpec preselects the IsDefault spec. It is null when no spec is flagged default.
        option.ComponentParamters = new Dictionary<string, object?>
        {
            ["Specs"] = dish.Specs,
            ["Dish"] = dish,
            ["CurrentSpec"] = dish.Specs.Find(a => a.IsDefault)
        };
        var r = await AlertDialog.ShowDialog<SelectDishSpecDialog, DishSpecModel>(option);

        // The picked spec is copied and then goes through the same single-spec path, so limit,
        // weight, open-price, StartNum and quantity rules all still apply. Cancelling the picker
        // returns null.
        if (r != null)
        {
            var copySpec = r.DeepCloneByEmit();
            return await OrderDish(dish, dishNum, copySpec);
        }
        return null;


    }

    /// <summary>
    /// 点菜临时菜，多规格
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="dishNum"></param>
    /// <returns></returns>
    private async Task<List<OrderItemData>> OrderTempDish(DishPriceModel dish, decimal dishNum)
    {
        // Guards against being called for a non-temporary dish.
        if (dish.Dish.IsTemporary == 0)
            throw new MessageException("点餐参数错误！");
        // The item is prefilled from the default spec at the requested quantity. The
        // temporary-dish dialog returns the finished line, and the method returns null if the
        // dialog does.
        var orderDish = CreateOrderDish(dish, dishNum);
        DialogCompOption option = new()
        {
            Title = "临时商品",
            Size = Size.Medium,
        };
        option.ComponentParamters = new Dictionary<string, object?>
        {
            ["CurrentDish"] = orderDish
        };
        var result = await AlertDialog.ShowDialog<OrderTemporaryDishDialog, OrderItemData>(option);

        if (result != null)
        {
            return ToItemList(result);
        }
        return null;

    }
    
    /// <summary>
    /// 编辑套餐
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="dishTypes"></param>
    /// <param name="allDishes"></param>
    /// <returns></returns>
    /// <exception cref="MessageException"></exception>
    public async Task<List<OrderItemData>> OrderDishPackage(DishPriceModel dish, List<BiDishTypeInfo> dishTypes, List<DishPriceModel> allDishes)
    {
        // Customize packages are built from their configured groups; main quantity starts at 1.
        if (dish.Dish.DishProperty == DishPropertyType.CustomizePackage)
        {
            OrderItemData orderDish = CreateOrderDish(dish, 1);
            var packageGroups = InitGroupPackageData(orderDish);

            //套餐无可选、可替换菜品时直接下单
            if (packageGroups.All(t => t.PackageGroup.PackageGroupNotMustDishList.IsNullOrEmpty() && t.PackageGroup.PackageGroupMustDishList.All(p => p.ReplacePackageDishList.IsNullOrEmpty())))
            {
                List<PackageOrderDishViewModel> selectedDishes = [];
                // When no group has optional dishes and no must dish has replacements, there is
                // nothing to choose. The must dishes with a positive quantity are turned into the
                // result directly. If none qualify, the dialog is still shown.
                packageGroups.ForEach(g => selectedDishes.AddRange(g.DataSouce.Where(t => t.OrderDishModel.ItemNum > 0 && t.IsPackageMust)));
                if (!selectedDishes.IsNullOrEmpty())
                {
                    // Uses the line's own origin price, name and quantity, so the package price is
                    // the base price plus the summed add-on prices of the selected dishes.
                    return SetGroupPackageDishesResult(orderDish, selectedDishes, orderDish.ItemOriginPrice, orderDish.ItemName, orderDish.ItemNum);
                }
            }

            // The group dialog receives the built groups and returns the main line plus chosen
            // sub-lines, or null on cancel.
            var result = await AlertDialog.ShowDialog<OrderGroupPackageDishDialog, List<OrderItemData>>(new DialogCompOption()
            {
                Title = "套餐",
                FullScreen = true,
                Size = Size.ExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["CurrentDish"] = orderDish,
                    ["PackageGroups"] = packageGroups,
                }
            });
            if (result != null)
            {
                return result;
            }

        }
        else if (dish.Dish.DishProperty == DishPropertyType.TempPackage)
        {
            // Temporary packages start empty apart from the main line; sub-dishes are picked in
            // the dialog from the passed catalogs.
            OrderItemData orderDish = CreateOrderDish(dish, 1);
            var result = await AlertDialog.ShowDialog<OrderTempPackageDishDialog, List<OrderItemData>>(new DialogCompOption()
            {
                Title = "临时套餐",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["CurrentDish"] = orderDish,
                    ["DishTypes"] = dishTypes,
                    ["BaseDishes"] = allDishes,
                }
            });
            if (result != null)
            {
                return result;
            }
        }
        else if (dish.Dish.DishProperty == DishPropertyType.BanquetPackage)
        {
            // Banquet packages are expanded from the cached package definition without any dialog,
            // and the main line is flagged MainDish.
            OrderItemData orderDish = CreateOrderDish(dish, 1);
            orderDish.PackageFlag = OrderDishPackageFlag.MainDish;
            // A banquet dish missing from DataCache.PackageView throws MessageException.
            var package = DataCache.Instance.PackageView.Find(t => t.Dish.Dish.DishId == orderDish.ItemId);
            if (package == null)
                throw new MessageException("套餐不存在！");
            List<OrderItemData> dishitems = [];
            // Package identity is stamped on the main line first, because every child copies
            // PackageName and PackageType from it below.
            orderDish.PackageName = orderDish.ItemName;
            orderDish.PackageId = orderDish.ItemId;
            orderDish.PackageType = OrderDishPackageType.BanquetPackage;

            // Records the dish's PackagePriceShare as the apportionment type. An existing
            // DishConfig is reused, otherwise a new one is made, and RefreshDishConfig applies it.
            OrderDishExtraConfig orderDishExtraConfig = orderDish.DishConfig ?? new OrderDishExtraConfig();
            orderDishExtraConfig.PackageAmountApportionmentType = dish.Dish.PackagePriceShare;

            orderDish.RefreshDishConfig(orderDishExtraConfig);


            // 拷贝副本，避免影响全局
            var dishes = allDishes.DeepCloneByEmit();
            // Must-choose request maps are grouped by dish id once per package instead of once per
            // sub-dish.
            var mustRequestMaps = DataCache.Instance.DishRequestMaps.GroupBy(x => x.DishId).ToDictionary(a => a.Key, a => a.ToList());
            // Sub-dishes without a CurrentSpec, or missing from the cached dish view, are skipped
            // silently and do not appear in the result.
            foreach (var d in package.PackageDishList)
            {
                if (d.CurrentSpec != null)
                {
                    var dishView = DataCache.Instance.GetDishViewById(d.Dish.Dish.DishId);
                    if (dishView != null)
                    {
                        // Prefers the matching entry from the copied catalog, falling back to a
                        // model built from the cached dish view.
                        var newdish = dishes.Find(t => t.Dish.DishId == d.Dish.Dish.DishId);
                        if (newdish == null)
                        {
                            newdish = dishView.ToDishPriceModel();
                        }
                        if (newdish != null)
                        {
                            // The sub-dish is ordered at the package's configured spec, matched by
                            // SpecId.
                            var spec = newdish.Specs.Find(a => a.SpecId == d.CurrentSpec.SpecId);
                            var tmpdish = BusinessLogicBiz.OrderOneDish(newdish, spec, 1);
                            if (tmpdish != null)
                            {
                                if (!string.IsNullOrWhiteSpace(d.PackageDish.SubDishAlias))
                                {
                                    tmpdish.ItemName = d.PackageDish.SubDishAlias;
                                }
                                tmpdish.MultipleNum = 1;
                                tmpdish.PackgeFixedNum = d.PackageDish.SubDishFixNum;
                                // Child quantity is the fixed number × multiple (1) × main
                                // quantity. Since the main line was created with quantity 1,
                                // SubDishFixNum 2 gives ItemNum 2.
                                tmpdish.ItemNum = d.PackageDish.SubDishFixNum * tmpdish.MultipleNum * orderDish.ItemNum;
                                tmpdish.PackageName = orderDish.PackageName;
                                tmpdish.PackageType = orderDish.PackageType;
                                // ParentItemId ties each child to the main line's Id; PackageId
                                // comes from the package-dish link, not from the main dish.
                                tmpdish.ParentItemId = orderDish.Id;
                                tmpdish.PackageId = d.PackageDish.DishPackageId;
                                tmpdish.PackageFlag = OrderDishPackageFlag.DisplayDish;
                                tmpdish.DishProperty = OrderDishProperty.Normal;

                                OrderDishExtraConfig dishExtraConfig = tmpdish.DishConfig ?? new OrderDishExtraConfig();
                                // Each child carries its own apportionment rate for splitting the
                                // package amount.
                                dishExtraConfig.PackageSubShareRate = d.PackageDish.SubDishAmountApportionmentRate;
                                tmpdish.RefreshDishConfig(dishExtraConfig);

                                // Cooking requests preset on the package dish, or an empty list
                                // when none are configured.
                                List<long>? cookingIds = [];
                                if (!d.PackageDish.CookingIds.IsNullOrEmpty())
                                {
                                    cookingIds = d.PackageDish.CookingIds;
                                }
                                // Resolves the preset request ids against the cached cookings; ids
                                // not in the cache are dropped.
                                var cookings = DataCache.Instance.Cookings.FindAll(i => cookingIds.Contains(i.RequestId));
                                if (cookings != null && cookings.Count > 0)
                                {
                                    foreach (var c in cookings)
                                    {
                                        // A cooking whose request type is not cached is skipped.
                                        var type = DataCache.Instance.RequestTypes.Find(t => t.RequestTypeId == c.RequestTypeId);
                                        if (type != null)
                                        {
                                            tmpdish.FeedItems ??= [];

                                            tmpdish.CookItems ??= [];
                                            // Must-choose metadata for the child, built from the
                                            // grouped request maps. It is null when the child has
                                            // no maps.
                                            var mustRequestExtraVModel = GetDishMustRequestTypes(tmpdish.ItemId, mustRequestMaps.GetValueOrDefault(tmpdish.ItemId));
                                            var req = BusinessLogicBiz.OrderOneRequest(tmpdish, c, type, ChannelType.RMS2);
                                            var cookItems = tmpdish.CookItems ?? [];
                                            var feedItems = tmpdish.FeedItems ?? [];
                                            // Cook and feed lines are merged into one list, cook
                                            // lines first, so AddOrderItemCookingOrFeeding can add
                                            // the new request to it. The result is then split back
                                            // by ItemType.
                                            var items = new List<OrderItemData>(cookItems.Count + feedItems.Count);
                                            items.AddRange(cookItems);
                                            items.AddRange(feedItems);
                                            BusinessLogicCommon.OrderAmountLogic.OrderModel.AddOrderItemCookingOrFeeding(items, tmpdish, req, mustRequestExtraVModel);
                                            tmpdish.FeedItems?.Clear();
                                            tmpdish.CookItems?.Clear();
                                            // Rebuilds both child collections from the merged
                                            // list, so each holds only items of its own ItemType.
                                            tmpdish.CookItems = [.. items.Where(t => t.ItemType == OrderDishItemType.Cook)];
                                            tmpdish.FeedItems = [.. items.Where(t => t.ItemType == OrderDishItemType.Feed)];
                                        }
                                    }
                                }

                                dishitems.Add(tmpdish);
                            }
                        }
                    }
                }
            }
            // Returns the main line followed by the children in package-definition order.
            return [orderDish, .. dishitems];
        }
        // Any other DishProperty yields null.
        return null;
    }
    /// <summary>
    /// 套餐减价购,
    /// </summary>
    /// <param name="mainItem"></param>
    /// <param name="selectedDishes"></param>
    /// <returns></returns>
    public static List<OrderItemData> SetGroupPackageDishesResult(OrderItemData mainItem, List<PackageOrderDishViewModel> selectedDishes, decimal packageOrgPrice, string packageDishName, decimal packageItemNum)
    {
        // Builds the final line list of a customize package from the selected group dishes. The
        // main line comes first, and callers can then add the list to the order.
        var packageItems = new List<OrderItemData>();

        // Works on a copy of the main item, so the caller's item is not modified here.
        OrderItemData orderDish = mainItem.DeepCloneByEmit();

        // Add-on total is rounded to 2 places and added to the base price. For example, add-ons 3
        // and 5.5 give 8.50, and base 58 gives an origin price of 66.50.
        decimal packageAddPrice = selectedDishes.Sum(t => t.OrderDishModel.PackageAddPrice).ToFixed(2);
        decimal orgPrice = (packageOrgPrice + packageAddPrice).ToFixed(2);

        // The package must still exist in the base dish cache, otherwise MessageException is
        // thrown.
        var baseDishPriceModel = DataCache.Instance.GetBaseDishById(orderDish.ItemId);
        if (baseDishPriceModel == null)
        {
            throw new MessageException("套餐不存在！");
        }
        // The passed name overrides the main line's name, and both the new origin price and the
        // add-on total are stored on it.
        orderDish.ItemName = packageDishName;
        if (baseDishPriceModel.IsTemporary == 1)
        {
            orderDish.ItemOriginPrice = orgPrice;
            orderDish.PackageAddPrice = packageAddPrice;
        }
        else
        {
            orderDish.ItemOriginPrice = orgPrice;
            orderDish.PackageAddPrice = packageAddPrice;
        }

        // Selected dishes are copied so the view models handed in keep their original values.
        var tmpSelectedDishes = selectedDishes.DeepCloneByEmit();

        foreach (var tdish in tmpSelectedDishes)
        {

            // Child quantity = MultipleNum × the main line's current quantity, which is read
            // before packageItemNum is applied below. For example, MultipleNum 2 and main ItemNum
            // 1 give 2.
            tdish.OrderDishModel.ItemNum = tdish.OrderDishModel.MultipleNum * orderDish.ItemNum;
            tdish.OrderDishModel.PackageAddPrice = tdish.OrderDishModel.PackageAddPrice;
            // Links each child to the cloned main line's Id and records its group, so the group
            // each dish came from stays known on the order line.
            tdish.OrderDishModel.ParentItemId = orderDish.Id;
            tdish.OrderDishModel.PackageFlag = OrderDishPackageFlag.DisplayDish;
            tdish.OrderDishModel.PackageGroupId = tdish.GroupId;
            tdish.OrderDishModel.PackageGroupName = tdish.GroupName;
            tdish.OrderDishModel.PackageName = orderDish.PackageName;
            tdish.OrderDishModel.PackageType = OrderDishPackageType.CustomizePackage;
            tdish.OrderDishModel.DishProperty = OrderDishProperty.Normal;
            // Package children are never marked as take-out here.
            tdish.OrderDishModel.IsTakeOut = 0;
        }

        // The main line must be first in the list handed to ChangeOrderPackageItemsNum.
        packageItems.Add(orderDish);
        packageItems.AddRange(tmpSelectedDishes.Select(t => t.OrderDishModel));

        // The requested package quantity is set on the main line only after the children were
        // sized from the earlier quantity. The whole list then goes to
        // OrderModel.ChangeOrderPackageItemsNum.
        orderDish.ItemNum = packageItemNum;
        OrderModel.ChangeOrderPackageItemsNum(packageItems);
        return packageItems;
    }

    /// <summary>
    /// 初始化套餐分组数据
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    /// <exception cref="MessageException"></exception>
    public static List<PackageGroupData> InitGroupPackageData(OrderItemData item)
    {
        var dataCacheInstance = DataCache.Instance;
        // Throws MessageException when the line's item is not a cached package.
        PackageView package = dataCacheInstance.PackageView.Find(t => t.Dish.Dish.DishId == item.ItemId) ?? throw new MessageException("套餐不存在！");
        List<PackageGroupData> packageGroupDatas = [];
        // Loads the price list for the line's table on the RMS2 channel, so table-specific spec
        // prices are used when available.
        var dishes = BusinessLogicBiz.FindDishPriceViewList(item.TableId, null, ChannelType.RMS2);
        // Groups must-choose request maps by dish id once for the whole package.
        var mustRequestMaps = dataCacheInstance.DishRequestMaps.GroupBy(x => x.DishId).ToDictionary(a => a.Key, a => a.ToList());
        // Every package group yields one PackageGroupData, even if none of its dishes can be
        // resolved.
        foreach (var p in package.PackageGroupList)
        {
            PackageGroupData dtos = new()
            {
                PackageGroup = p
            };
            foreach (var d in p.PackageDishList)
            {
                // Package dishes without a configured spec, or missing from the sub-dish view, are
                // skipped.
                if (d.CurrentSpec != null)
                {
                    var dish = DataCache.Instance.FindPackageSubDishViewList(d.Dish.Dish.DishId);
                    if (dish != null)
                    {
                        var spec = dish.Specs.Find(a => a.SpecId == d.CurrentSpec.SpecId);
                        var pdish = dishes.FirstOrDefault(a => a.Dish.DishId == dish.Dish.DishId);

                        OrderItemData tmpdish = null;
                        // When the table price list lacks the dish or this spec, the sub-dish
                        // view's own spec is used. Otherwise the table's spec with the same SpecId
                        // is used. In both cases the line is built from the sub-dish view model.
                        if (pdish == null || !pdish.Specs.Exists(a => a.SpecId == spec.SpecId))
                        {
                            tmpdish = BusinessLogicBiz.OrderOneDish(dish, spec, 1);
                        }
                        else
                        {
                            spec = pdish.Specs.FirstOrDefault(a => a.SpecId == spec.SpecId);
                            tmpdish = BusinessLogicBiz.OrderOneDish(dish, spec, 1);
                        }

                        // A fixed number of 0 or less is treated as 1.
                        decimal subDishNum = d.PackageDish.SubDishFixNum > 0 ? d.PackageDish.SubDishFixNum : 1;
                        if (tmpdish != null)
                        {
                            // Must dishes get MultipleNum = subDishNum and ItemNum = subDishNum ×
                            // package quantity; optional dishes start at 1 and 0. For example, fix
                            // 2 with package quantity 3 gives ItemNum 6.
                            tmpdish.MultipleNum = d.PackageDish.IsMust == 1 ? subDishNum : 1;
                            tmpdish.PackgeFixedNum = d.PackageDish.SubDishFixNum;
                            tmpdish.ItemNum = d.PackageDish.IsMust == 1 ? (tmpdish.MultipleNum * item.ItemNum) : 0;
                            tmpdish.ParentItemId = item.Id;
                            tmpdish.PackageId = d.PackageDish.DishPackageId;
                            tmpdish.PackageFlag = OrderDishPackageFlag.DisplayDish;

                            // Attaches must-choose cooking limits so the dialog can enforce them
                            // per sub-dish.
                            tmpdish.RefreshMustRequestExtra(GetDishMustRequestTypes(tmpdish.ItemId, mustRequestMaps.GetValueOrDefault(tmpdish.ItemId)));
                            PackageOrderDishViewModel groupDish = new()
                            {
                                OrderDishModel = tmpdish,
                                Dish = d.Dish.Dish,
                                IsGroupDish = true,
                                SpecName = spec.SpecName,
                                PackageId = d.PackageDish.DishPackageId,
                                GroupId = d.PackageDish.PackageGroupId,
                                SubDishFixNum = d.PackageDish.SubDishFixNum,
                                IsPackageMust = d.PackageDish.IsMust == 1,
                                SubDishMaxChoiceNum = d.PackageDish.SubDishMaxChoiceNum,
                                GroupName = p.PackageGroup.GroupName,
                            };

                            // IsPackageMust was already set from the same flag in the initializer.
                            if (d.PackageDish.IsMust == 1)
                            {
                                groupDish.IsPackageMust = true;
                            }
                            else
                            {
                                // Optional dishes carry their add-on price, and their default
                                // count is capped by SubDishMaxChoiceNum. For example, fix 3 with
                                // max 2 gives 2.
                                tmpdish.PackageAddPrice = d.PackageDish.SubDishAddPrice;
                                subDishNum = Math.Min(d.PackageDish.SubDishMaxChoiceNum, subDishNum);
                                // Default optional dishes are preselected at subDishNum, not
                                // multiplied by package quantity, and added to SelectedData.
                                if (d.PackageDish.IsDefault == 1)
                                {
                                    tmpdish.MultipleNum = subDishNum;
                                    tmpdish.ItemNum = subDishNum;
                                    dtos.SelectedData.Add(groupDish);
                                }
                            }
                            // Every resolved dish, must or optional, is listed in DataSouce for
                            // the group.
                            dtos.DataSouce.Add(groupDish);
                        }
                    }
                }
            }


            packageGroupDatas.Add(dtos);
        }
        return packageGroupDatas;
    }

    /// <summary>
    /// 限时菜校验，超出售卖时间时需授权并确认
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="copySpec"></param>
    /// <returns></returns>
    private async Task<bool> VerifyLimitSaleDish(DishPriceModel dish, DishSpecModel copySpec)
    {
        // Dishes inside their sale window pass at once. Outside it the operator needs the
        // LimitSaleDishConfirm permission and must then confirm the tip dialog.
        var saleinfo = dish.GetSaleInfo(copySpec);
        if (!saleinfo.CanSale)
        {
            DialogCompOption option = new()
            {
                Size = Size.Medium,
            };
            option.ComponentParamters = new Dictionary<string, object?>
            {
                ["Dish"] = dish,
                ["Spec"] = copySpec,
                ["SpecSaleResult"] = saleinfo
            };
            //限时菜，超出时间提示是否继续
            if (await UIHelper.RightVerifyPower(LimitSaleDishConfirm, AlertDialog, 0, "", null, null))
            {
                // Only DialogResult.Close counts as "continue"; any other result rejects the
                // order.
                if ((await AlertDialog.ShowDialog<TimeSpanSaleTipDialog, DialogResult>(option)) != DialogResult.Close)
                {
                    return false;
                }
                option = null;
            }
            else
            {
                // Without the permission the dish is rejected.
                return false;
            }
        }
        return true;
    }





    /// <summary>
    /// 修改点菜数量
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="orderitem"></param>
    /// <returns></returns>
    private async Task<(bool Confirmed, List<OrderItemData> OrderItem)> VerifySetDishNum(DishPriceModel dish, OrderItemData orderitem)
    {
        DialogCompOption option = new()
        {
            Title = $"修改数量({dish.Dish.DishName})",
            Size = Size.Medium
        };
        option.ComponentParamters = new Dictionary<string, object?>
        {
            ["Dish"] = orderitem
        };

        // Action 1 is the confirming action; a null result or any other action counts as cancel.
        var result = await AlertDialog.ShowDialog<InputDishNumDialog, InputDishNumDialogResult>(option);
        if (result != null && result.Action == 1)
        {
            decimal num = result.ItemNum;

            // A zero or negative quantity throws MessageException instead of returning false.
            if (num <= 0)
            {
                throw new MessageException("数量不能小于等于0");
            }
            // The new quantity is written straight into the caller's item, which is why the
            // confirm path returns no list.
            orderitem.ItemNum = num;
        }
        else
        {
            // Cancel yields an empty list, which the ordering paths return as their result.
            return (false, []);
        }
        // Confirmed: the list is null, and the caller keeps using its own modified item.
        return (true, null);
    }

    /// <summary>
    /// Wraps a single line in a one-element list; a null item gives a list holding null.
    /// </summary>
    private static List<OrderItemData> ToItemList(OrderItemData item)
    {
        return [item];
    }

    /// <summary>
    /// 创建下单菜
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="dishNum"></param>
    /// <returns></returns>
    public static OrderItemData CreateOrderDish(DishPriceModel dish, decimal dishNum)
    {
        // Uses the IsDefault spec, otherwise the first. A null dish or an empty spec list throws
        // MessageException.
        var defaultSpec = dish?.Specs?.Find(a => a.IsDefault) ?? dish?.Specs?.FirstOrDefault() ?? throw new MessageException("默认单位不存在！");
        return BusinessLogicBiz.OrderOneDish(dish, defaultSpec.DeepCloneByEmit(), dishNum);
    }

    /// <summary>
    /// 统计已点数量
    /// </summary>
    /// <param name="dishes"></param>
    /// <param name="arg"></param>
    /// <returns></returns>
    public static decimal GetDishOrderNums(List<OrderItemData> dishes, GetDishOrderNumbersArg arg)
    {
        // Type 1 counts by item id, 2 by small dish type, 3 by big dish type, and 10 by a list of
        // dish ids. Package display children are excluded in all cases, so sub-dishes are not
        // counted twice.
        if (arg.Type == 1)
        {
            return dishes?.Where(t => t.ItemId == arg.ItemId && t.PackageFlag != OrderDishPackageFlag.DisplayDish).Sum(t => t.ItemNum) ?? 0;
        }
        if (arg.Type == 2)
        {
            // Lines without ItemTypeExtraVm never match the type filters.
            return dishes?.Where(t => t.ItemTypeExtraVm?.SmallDishTypeId == arg.ItemId && t.PackageFlag != OrderDishPackageFlag.DisplayDish).Sum(t => t.ItemNum) ?? 0;
        }
        if (arg.Type == 3)
        {
            return dishes?.Where(t => t.ItemTypeExtraVm?.BigDishTypeId == arg.ItemId && t.PackageFlag != OrderDishPackageFlag.DisplayDish).Sum(t => t.ItemNum) ?? 0;
        }
        if (arg.Type == 10)
        {
            // Type 10 with a null or empty DishIds list returns 0, as do a null dishes list and
            // unknown types.
            if (arg.DishIds?.Count > 0)
            {
                return dishes?.Where(t => arg.DishIds.Contains(t.ItemId) && t.PackageFlag != OrderDishPackageFlag.DisplayDish).Sum(t => t.ItemNum) ?? 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// 检查商品是否有必选做法
    /// </summary>
    /// <param name="dishId"></param>
    /// <param name="cookingMaps"></param>
    /// <param name="cookings"></param>
    /// <param name="cookingTypes"></param>
    /// <returns></returns>
    public static bool CheckDishCookingMustChoice(long dishId, Dictionary<long, List<BiDishRequestMapInfo>> cookingMaps, out List<BiDishRequestMapInfo> cookings, out List<BiDishRequestTypeMapInfo> cookingTypes)
    {
        // Both outs start null. When the dish has no map entry, TryGetValue leaves cookings at
        // null and false is returned.
        cookings = null;
        cookingTypes = null;
        // cookings is the list object stored in cookingMaps, so setting Request and calling
        // RemoveAll below change the caller's dictionary entry.
        if (!cookingMaps.TryGetValue(dishId, out cookings))
        {
            return false;
        }
        var cookingTypeIds = cookingMaps[dishId].Select(t => t.RequestTypeId);
        // Request-type settings are taken only for this dish and the types its requests belong to.
        cookingTypes = DataCache.Instance.DishRequestTypeMaps.FindAll(t => cookingTypeIds.Contains(t.RequestTypeId) && t.DishId == dishId);
        foreach (var c in cookings)
        {
            // Requests and types are resolved against the cache; entries that fail to resolve are
            // removed next.
            c.Request = DataCache.Instance.Cookings.Find(t => t.RequestId == c.RequestId);
        }
        foreach (var c in cookingTypes)
        {
            c.RequestType = DataCache.Instance.RequestTypes.Find(t => t.RequestTypeId == c.RequestTypeId);
        }
        cookings.RemoveAll(t => t.Request == null);
        cookingTypes.RemoveAll(t => t.RequestType == null);
        // False when no resolvable requests or types remain.
        if (cookings.IsNullOrEmpty() || cookingTypes.IsNullOrEmpty())
        {
            return false;
        }
        // True as soon as any type for this dish demands at least one choice.
        if (cookingTypes.Exists(t => t.MinChoiceNum > 0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 备注转换
    /// </summary>
    /// <param name="dishId"></param>
    /// <param name="dishCookieMaps"></param>
    /// <returns></returns>
    public static DishMustRequestExtraVModel? GetDishMustRequestTypes(long dishId, List<BiDishRequestMapInfo> dishCookieMaps)
    {
        // Null or empty maps give null. Otherwise the distinct request-type ids are passed on.
        if (dishCookieMaps.IsNullOrEmpty()) return null;

        var cookTypeIds = dishCookieMaps.Select(t => t.RequestTypeId).Distinct();
        return GetDishMustRequestTypes(dishId, cookTypeIds);
    }


    public static DishMustRequestExtraVModel? GetDishMustRequestTypes(long dishId, IEnumerable<long> cookingTypeIds)
    {
        // Null or empty type ids give null, so callers receive null rather than an empty model.
        if (cookingTypeIds.IsNullOrEmpty()) return null;

        // Keeps settings with a minimum above 0, or a maximum from 1 to 998. For example, min 0
        // max 3 is kept, min 0 max 999 is dropped, and min 1 max 999 is kept.
        var dishMustRequestDetails = DataCache.Instance.DishRequestTypeMaps.FindAll(t => cookingTypeIds.Contains(t.RequestTypeId) && t.DishId == dishId).Where(d => d.MinChoiceNum > 0 || (d.MaxChoiceNum > 0 && d.MaxChoiceNum < 999)).Select(t =>
        {
            // Settings whose request type is not cached produce null and are filtered out below.
            var cookType = DataCache.Instance.RequestTypes.Find(t2 => t2.RequestTypeId == t.RequestTypeId);
            if (cookType == null) return null;
            return new DishMustRequestDetailVModel
            {
                MaxNum = t.MaxChoiceNum,
                MinNum = t.MinChoiceNum,
                Type = (RomRequestType)cookType.RequestType,
                TypeId = t.RequestTypeId,
            };
        })
        .Where(t => t != null).ToList();

        // Once type ids were given, a model is always returned, even if no setting qualified and
        // MustRequestTypes is empty.
        var dishMustRequestExtraVModel = new DishMustRequestExtraVModel
        {
            MustRequestTypes = dishMustRequestDetails
        };
        return dishMustRequestExtraVModel;
    }
}
