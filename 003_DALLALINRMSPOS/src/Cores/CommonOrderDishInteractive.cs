/*
 * Handles the actions a cashier takes on the dish selected in the POS order list: adding, changing
 * quantity or weight, price, spec and remarks, removing, and ordering new dishes. Each public
 * action reads the current selection through DishInteractive, checks package, multi and cart
 * flags, often opens a dialog through Container.AlertDialog, then applies the change to the shared
 * ConsumptionLogic cart. After the change it calls DishInteractive.RefreshOrderDishes, and some
 * actions also call RefreshDishSaleOutCacheData. Dish, dish type and cooking-mapping data come
 * from delegates the host assigns. OrderDishHelper builds new cart items and edits multi-way and
 * package dishes.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using BootstrapBlazor.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 商品点击【POS结算界面】右侧显示商品的交互处理类
    /// 
    /// 商品点击：OnOrderDish
    /// 
    /// 数量
    ///AddItemNum 添加数量
    ///SubtractItemNum 减少数量
    ///ChangeItemNum 更改数量/称重
    /// 改价
    ///ChangeItemPrice
    /// 备注
    ///ChangeItemRemark
    ///ChangeOrderRemark
    ///
    ///DeleteItem 删除商品
    ///ChnageItemSpec 变化
    ///ClearAll
    /// </summary>
    public class CommonOrderDishInteractive : BaseOrderDishInteractive
    {
        /// <summary>
        /// Created once in the constructor from the order-source type. It builds the items for dish
        /// clicks and runs the multi-way and package edit flows.
        /// </summary>
        OrderDishHelper orderDishHelper;
        #region 数据
        /// <summary>
        /// 基础组件
        /// </summary>
        public BaseModuleComp Container { get; private set; }
        /// <summary>
        /// 菜品交互类
        /// </summary>
        public ICommonOrderDishInteractive DishInteractive { get; private set; }

        /// <summary>
        /// 获取所有的商品数据
        /// </summary>
        public Func<List<DishPriceModel>> GetAllDishes { get; set; }
        /// <summary>
        /// 获取所有的菜品分类
        /// </summary>
        public Func<List<BiDishTypeInfo>> GetAllDishTypes { get; set; }
        /// <summary>
        /// 获取做法出品映射数据
        /// </summary>
        public Func<Dictionary<long, List<BiDishRequestMapInfo>>> GetCookingMappingDishIdList { get; set; }
        /// <summary>
        /// Calls the host delegate again on every read, so each use sees the current catalogue. If
        /// GetAllDishes is unassigned, it yields a fresh empty list, so lookups find nothing
        /// instead of failing.
        /// </summary>
        private List<DishPriceModel> allDishes => GetAllDishes?.Invoke() ?? new();
        private List<BiDishTypeInfo> allDishTypes => GetAllDishTypes?.Invoke() ?? new();

        /// <summary>
        /// The same ConsumptionLogic instance passed by the caller. Every cart change in this class
        /// goes through it, so the host and this class share one cart state.
        /// </summary>
        ConsumptionLogic _orderLogic;
        /// <summary>
        /// 订单计算服务
        /// </summary>
        public ConsumptionLogic OrderLogic { get => _orderLogic; }
        #endregion
        #region 构造函数
        public CommonOrderDishInteractive(BaseModuleComp container, ConsumptionLogic orderLogic, ICommonOrderDishInteractive dishInteractive,OrderDishHelper.OrderDishFromType orderDishFromType)
        {
            Container = container;
            DishInteractive = dishInteractive;
            _orderLogic = orderLogic;
            // The helper is bound to orderDishFromType here and is not replaced later, so all dish
            // building uses the source type chosen at construction.
            orderDishHelper = new OrderDishHelper(orderDishFromType);
        }
        #endregion
        #region 方法
        /// <summary>
        /// 修改数量（称重菜弹出称重界面）
        /// </summary>
        /// <returns></returns>
        public async Task ChangeItemNum()
        {
            await Container.Invoke(async () =>
            {
                // The selection is read inside the Container.Invoke wrapper, so the
                // MessageException thrown just below is raised within that wrapper.
                var dish = DishInteractive.CheckIsEmptySelectedDish();
                if (dish.Item.PackageFlag == OrderDishPackageFlag.Child)
                {
                    throw new MessageException("套餐的商品不能设置数量！");
                }
                // Quantity changes apply only to items still in the shopping cart whose ItemType
                // is NoCook. Any other item makes the method return without a dialog.
                if (!dish.Item.IsShopCart || dish.Item.ItemType != OrderDishItemType.NoCook)
                {
                    return;
                }
                // Items whose weight is not yet Confirmed go through the weighing dialog. Items
                // with a Confirmed weight go through the plain quantity dialog in the else branch.
                if (dish.Item.ConfirmWeightStatus != OrderDishConfirmWeightType.Confirmed)
                {
                    if (allDishes.FirstOrDefault(p => p.Dish.DishId == dish.Item.ItemId) == null)
                    {
                        await Container.AlertDialog.ShowErrorMessage($"找不到点单商品[{dish.Item.ItemName}]");
                    }
                    // The dialog receives the first underlying cart item, not the grouped display
                    // row, so it edits the real ItemNum and unit.
                    var option = new DialogCompOption
                    {
                        Title = "称重菜",
                        Size = Size.Medium,
                        ComponentParamters = new Dictionary<string, object>()
                        {
                            ["Dish"] = dish.FirstOriginItem
                        },
                    };
                    var weightResult = await Container.AlertDialog.ShowDialog<DishWeightDialog, DishWeightDialogResult>(option);
                    if (weightResult != null)
                    {
                        // The weight and the order-unit quantity from the dialog are written as
                        // absolute values for the group id. A null result (dialog closed) leaves
                        // the cart unchanged.
                        _orderLogic.ChangeSharCartWeight(dish.Id, weightResult.OrderDish.ItemNum, weightResult.OrderDish.OrderUnitNum);
                        await DishInteractive.RefreshOrderDishes();
                    }
                }
                else
                {
                    // The quantity is captured before the dialog opens because the cart call below
                    // takes a delta. For example, old 3 and entered 5 gives +2, and entered 1
                    // gives -2.
                    var oldNum = dish.FirstOriginItem.ItemNum;
                    var option = new DialogCompOption
                    {
                        Title = $"修改数量({dish.Item.ItemName})",
                        Size = Size.Medium,
                        ComponentParamters = new Dictionary<string, object>()
                        {
                            ["Dish"] = dish.FirstOriginItem
                        },
                    };
                    var numResult = await Container.AlertDialog.ShowDialog<InputDishNumDialog, InputDishNumDialogResult>(option);
                    // The change is applied only when the result is non-null and its Action equals
                    // 1. Any other Action value leaves the cart as it was.
                    if (numResult != null && numResult.Action == 1)
                    {
                        _orderLogic.ChangeShopCartItemNum(dish.Id, numResult.ItemNum - oldNum);
                        await DishInteractive.RefreshOrderDishes();
                    }
                }
            });
        }

        public async Task ChangeItemPrice()
        {
            await Container.Invoke(async () =>
            {
                var item = DishInteractive.CheckIsEmptySelectedDish();
                // The checks run in this order: the dish's allow-modify-price config, then the
                // operator permission check, then the package-child rule. A failed permission
                // returns silently, while the other two raise messages.
                if (!item.Item.DishConfig.IsAllowModifyPrice)
                {
                    throw new MessageException("不允许修改价单!");
                }
                var isRight = await Container.RightVerifyPower(Role.PosOperateType.修改商品单价);
                if (!isRight)
                {
                    return;
                }
                if (item.Item.PackageFlag == OrderDishPackageFlag.Child)
                {
                    throw new MessageException("套餐子商品不允许修改单价!");
                }
                var option = new DialogCompOption
                {
                    Title = "修改商品价格",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        //把点单购物车的Item对象传过去
                        ["Dish"] = item.FirstOriginItem
                    },
                };
                var result = await Container.AlertDialog.ShowDialog<ChangeDishPriceDialog, ChangePriceExtraVModel>(option);
                if (result != null)
                {
                    // The cart is updated only when the dialog's LastPrice differs from the item's
                    // ItemOriginPrice. Confirming an unchanged price does not touch the order.
                    if (result.LastPrice != item.Item.ItemOriginPrice)
                    {
                        var dish = _orderLogic.OrderItems.FirstOrDefault(p => p.GroupUniFlag == item.Id);
                        _orderLogic.ChangeItemPrice(item.Id, result);
                        //（购物车/已下单）
                        await DishInteractive.RefreshOrderDishes();
                    }
                }
            });
        }


        /// <summary>
        /// 添加菜品数量。
        /// </summary>
        /// <returns></returns>
        public async Task AddItemNum()
        {
            await Container.Invoke(async () =>
            {
                var item = DishInteractive.CheckIsEmptySelectedDish();
                if (item == null || item.Item.PackageFlag == OrderDishPackageFlag.Child)
                {
                    return;
                }
                // One press moves the quantity by the dish's StepNum. For example, a step of 0.5
                // on an item with 1 gives 1.5.
                var num = item.Item.PriceItemExtraVm.StepNum;
                _orderLogic.ChangeShopCartItemNum(item.Id, num);
                // After an increase, both the order list and the sold-out cache are refreshed,
                // because more stock is now taken by the cart.
                await DishInteractive.RefreshOrderDishes();
                await DishInteractive.RefreshDishSaleOutCacheData();
            });
        }

        /// <summary>
        /// 减去菜品数量。
        /// 数量不足一步时删除菜品
        /// </summary>
        /// <returns></returns>
        public async Task SubtractItemNum()
        {
            await Container.Invoke(async () =>
            {
                var item = DishInteractive.CheckIsEmptySelectedDish();
                // Package children and items whose IsReturn is non-zero are ignored, so only
                // ordinary main rows can be decremented here.
                if (item.Item.PackageFlag == OrderDishPackageFlag.Child || item.Item.IsReturn != 0)
                {
                    return;
                }
                var num = item.Item.PriceItemExtraVm.StepNum;
                num *= -1;
                // When the remaining quantity is at most one step, the row is removed instead of
                // being taken to zero or below. With step 1, quantity 1 is deleted, while quantity
                // 2 becomes 1.
                if(item.FirstOriginItem.ItemNum <= Math.Abs(num))
                {
                    // DeleteItem reads the current selection again and runs its own
                    // Container.Invoke. It also refreshes the sold-out cache, which the plain
                    // decrement path below does not do.
                    await DeleteItem();
                    return;
                }
                _orderLogic.ChangeShopCartItemNum(item.Id, num);
                await DishInteractive.RefreshOrderDishes();

            });
        }

        /// <summary>
        /// 清空所有
        /// </summary>
        /// <returns></returns>
        public async Task ClearAll()
        {
            await Container.Invoke(async () =>
            {
                // The cart is cleared only when the confirm dialog returns DialogResult.Yes. Any
                // other answer leaves every item in place.
                var confirm = await Container.AlertDialog.ShowConfirm("确认清空已选菜品吗？", "操作提示", true,
                        size: Size.Small, confirmText: "确认", cancelText: "取消");
                //确认结果
                if (confirm == DialogResult.Yes)
                {
                    _orderLogic.ClearShopCart();
                    await DishInteractive.RefreshOrderDishes();
                    await DishInteractive.RefreshDishSaleOutCacheData();
                }
            });
        }


        /// <summary>
        /// 删除菜品
        /// </summary>
        /// <returns></returns>
        public async Task DeleteItem()
        {
            await Container.Invoke(async () =>
            {
                var item = DishInteractive.CheckIsEmptySelectedDish();
                if (item == null)
                {
                    return;
                }
                // Removal uses the grouped row id, so every underlying item sharing that group id
                // goes together. The sold-out cache is refreshed afterwards because the stock is
                // released.
                _orderLogic.RemoveShopCartItem(item.Id);
                await DishInteractive.RefreshOrderDishes();
                await DishInteractive.RefreshDishSaleOutCacheData();
            });
        }

        /// <summary>
        /// 更改单品的规格
        /// </summary>
        /// <returns></returns>
        public async Task ChnageItemSpec()
        {
            await Container.Invoke(async () =>
            {
                var item = DishInteractive.CheckIsEmptySelectedDish();
                // A spec change is allowed only for single, non-multi-way items. Packages and
                // multi-way dishes raise a message before any dialog opens.
                if (item.Item.PackageType != OrderDishPackageType.Single)
                {
                    throw new MessageException("套餐不能更换规格！");
                }
                if (item.Item.MultiFlag != OrderDishMultiFlag.NoMuti)
                {
                    throw new MessageException($"一品多吃商品不能更换规格！");
                }
                // If the dish is no longer in the catalogue, nothing happens and no message is
                // shown.
                var dish = allDishes.Find(p => p.Dish.DishId == item.Item.ItemId);
                if (dish != null)
                {
                    // A dish with exactly one spec has nothing to switch to, so the user gets a
                    // message instead of the dialog.
                    if (dish.Specs.Count == 1)
                    {
                        throw new MessageException("不存在多规格！");
                    }
                    // The dialog is preselected with the dish's default spec, not with the spec
                    // the cart item currently carries.
                    var option = new DialogCompOption
                    {
                        Title = "选择规格",
                        Size = Size.Medium,
                        ComponentParamters = new Dictionary<string, object>()
                        {
                            ["Specs"] = dish.Specs,
                            ["Dish"] = dish,
                            //默认规格作为当前规格
                            ["CurrentSpec"] = dish.Specs.Find(p => p.IsDefault)
                        },
                    };

                    var result = await Container.AlertDialog.ShowDialog<SelectDishSpecDialog, DishSpecModel>(option);
                    if (result != null)
                    {
                        // A deep copy of the chosen spec is used for the id comparison, so
                        // choosing the same SpecId again makes no change.
                        var TempSpec = ObjectCopyUtil.DeepCloneByEmit(result);
                        if (item.Item.SpecId != TempSpec.SpecId)
                        {
                            // A new item is priced for the chosen spec at the current quantity.
                            // Only its price, spec id and spec name are copied onto the existing
                            // cart item.
                            var targetDish = BusinessLogicBiz.OrderOneDish(dish, result, item.Item.ItemNum);//根据规格对象重新获取价格的菜品对象
                            _orderLogic.ChangeOrderItemSpec(item.Id, new ChangeOrderItemSpecParamVModel
                            {
                                //计价特殊处理
                                //当前的价格为手动修改后的价格
                                SalePrice = dish.Dish.IsCurrentPrice == 1 ? item.Item.ItemOriginPrice : targetDish.ItemOriginPrice,
                                SpecId = targetDish.SpecId,
                                SpecName = targetDish.SpecName
                            });
                            await DishInteractive.RefreshOrderDishes();
                        }
                    }
                }
            });
        }
        /// <summary>
        /// 单品备注
        /// </summary>
        /// <returns></returns>
        public async Task ChangeItemRemark()
        {
            await Container.Invoke(async () =>
            {
                var dish = DishInteractive.CheckIsEmptySelectedDish();
                if (dish != null)
                {
                    var option = new DialogCompOption
                    {
                        Title = $"单品备注-{dish.Item.ItemName}",
                        Size = Size.ExtraExtraLarge,
                        ComponentParamters = new Dictionary<string, object>()
                        {
                            ["GetItemRemarks"] = new Func<List<string>>(() => dish.Item?.RemakList ?? new()),
                            ["SetItemRemarks"] = new Func<List<string>,Task>(async(remarks) =>
                            {
                                // Each save from the dialog applies the remarks to this one
                                // grouped id only. It then refreshes the list and the container,
                                // so the changes show while the dialog is still open.
                                await Container.Invoke(async () =>
                                {
                                    _orderLogic.SetItemRemarks(new List<string> { dish.Id }, remarks);
                                    await DishInteractive.RefreshOrderDishes();
                                    DishInteractive.ContainerStateHasChanged();
                                   await Task.CompletedTask;
                                });
                            })
                        },
                    };
                    await Container.AlertDialog.ShowDialog<ItemRemarkDialog, DialogResult>(option);
                    // The list is refreshed again after the dialog closes, whatever the dialog
                    // returned.
                    await DishInteractive.RefreshOrderDishes();
                }
            });
        }
        /// <summary>
        /// 菜品整单备注
        /// </summary>
        /// <returns></returns>
        public async Task ChangeOrderRemark()
        {
            // This action is not wrapped in Container.Invoke. The dialog reads and writes the
            // remarks only through the two delegates, and the write side adds its own wrapper.
            var option = new DialogCompOption
            {
                Title = "整单备注",
                Size = Size.ExtraExtraLarge,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["GetOrderRemarks"] = new Func<List<string>>(() => GetOrderRemarks()),
                    ["SetOrderRemarks"] = new Func<List<string>,Task>(async(remarks) => await SetOrderRemarks(remarks))
                },
            };
            await Container.AlertDialog.ShowDialog<OrderRemarkDialog, DialogResult>(option);
        }
        /// <summary>
        /// 购物车：事物[数据开启&&提交]
        /// 【话术】：键盘加号/减号
        /// </summary>
        /// <returns></returns>
        public async Task ChangeCookingAndFeeding()
        {
            // This method and ChangePackageDish run outside Container.Invoke, so the
            // MessageException below reaches the caller directly.
            var item = DishInteractive.CheckIsEmptySelectedDish();
            if (item.Item.PackageFlag == OrderDishPackageFlag.Main)
            {
                throw new MessageException("套餐主商品不能设置做法");
            }
            if (item.Item.MultiFlag == OrderDishMultiFlag.Muti)
            {
                // For multi-way dishes, the helper edits the child items. Nothing changes unless
                // the first tuple value is true.
                var result = await orderDishHelper.EditOrderMultiDish(item.Item, item.Item.MutilChildItems);
                if (result.Item1)
                {
                    var editedItems = result.Item2;
                    foreach (var play in editedItems)
                    {
                        //设置必点做法出品类型信息
                        if (play.ItemType == OrderDishItemType.NoCook && play.PackageFlag != OrderDishPackageFlag.Main)
                        {
                            // Each edited non-main NoCook item gets its required-request info
                            // again from the cooking mapping for its item id. GetValueOrDefault
                            // yields null when the dish has no mapping entry.
                            play.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(play.ItemId, GetCookingMappingDishIdList.Invoke().GetValueOrDefault(play.ItemId)));
                        }
                    }
                    ConvertOrderItemCooking(editedItems);
                    // The old group is removed and the edited items are added back with both add
                    // flags false. The edited set replaces the old one rather than merging into
                    // another row.
                    _orderLogic.RemoveShopCartItem(item.Id);
                    _orderLogic.AddToShopCart(editedItems, false, false);
                    await DishInteractive.RefreshOrderDishes();
                }
            }
            else
            {
                // Items that are not multi-way go straight to the required-cooking dialog.
                // OnMustRequestSelect itself ignores anything that is not a non-main NoCook item.
                await OnMustRequestSelect(item);
            }
        }

        /// <summary>
        /// 购物车：事物[数据开启&&提交]
        /// 套餐多做法
        /// </summary>
        /// <returns></returns>
        public async Task ChangePackageDish(ShowOrderItemVModel packageItem)
        {
            if (packageItem != null)
            {
                // The checks run in order: the item must still be in the cart, and then it must be
                // a package main item. Each failure shows an error and edits nothing.
                if (!packageItem.Item.IsShopCart)
                {
                    await Container.AlertDialog.ShowErrorMessage("只能修改购物车商品");
                }
                else if (packageItem.Item.PackageFlag != OrderDishPackageFlag.Main)
                {
                    await Container.AlertDialog.ShowErrorMessage("非套餐不能修改");
                }
                else
                {
                    var unitCookings = packageItem.FirstOriginItem.PackageChildItems;
                    // The helper receives the catalogue dish types and dishes so that it can offer
                    // replacement children. It returns a success flag with the edited item list.
                    var result = await orderDishHelper.EditOrderPackageDish(packageItem.FirstOriginItem, unitCookings, allDishTypes, allDishes);
                    if (result.Item1)
                    {
                        var editedItems = result.Item2;
                        foreach (var play in editedItems)
                        {
                            //设置必点做法出品类型信息
                            if (play.ItemType == OrderDishItemType.NoCook && play.PackageFlag != OrderDishPackageFlag.Main)
                            {
                                play.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(play.ItemId, GetCookingMappingDishIdList.Invoke().GetValueOrDefault(play.ItemId)));
                            }
                        }
                        ConvertOrderItemCooking(editedItems);
                        // The package's child set is replaced for the main row's group id, after
                        // the required-request info has been refreshed and cooking conversion has
                        // run.
                        _orderLogic.ChangeShopCartPackageInfo(packageItem.Id, editedItems);
                        //刷新子商品菜单
                        await DishInteractive.RefreshOrderDishes();
                    }
                }
            }
        }

        #region implements
        #region 子方法

        public async Task OnOrderDish(DishClickEventData data)
        {
            await Container.Invoke(async () =>
            {
                // The helper turns the clicked dish and quantity into order items. A null result,
                // for example from a cancelled selection, adds nothing.
                var result = await orderDishHelper.OrderDish(data.Dish, data.Num, allDishTypes, allDishes);
                if (result != null)
                {                   
                    await _OnSelectDishItem(result);
                }
            });
        }
        private async Task _OnSelectDishItem(List<OrderItemData> dishes)
        {
            // A null or empty list returns at once, so no cart change or refresh happens.
            if (dishes.IsNullOrEmpty())
            {
                return;
            }
            var orderDishes = dishes.ToList();
            foreach (var play in orderDishes)
            {
                //设置必点做法出品类型信息
                if (play.ItemType == OrderDishItemType.NoCook && play.PackageFlag != OrderDishPackageFlag.Main)
                {
                    play.RefreshMustRequestExtra(OrderDishHelper.GetDishMustRequestTypes(play.ItemId, GetCookingMappingDishIdList.Invoke().GetValueOrDefault(play.ItemId)));
                }
            }
            ConvertOrderItemCooking(orderDishes);
            // Whether equal dishes merge and whether quantities are multiplied by banquet seats
            // both come from online config values being equal to 1.
            var result = _orderLogic.AddToShopCart(orderDishes,
                DataCache.Instance.OnlineConfig.MergeSameDishesWhenAddingToCart == 1,
                DataCache.Instance.OnlineConfig.AutoMultiplyByBanquetSeatsWhenAddingDishes == 1);
            // The newly added row is found by matching the group id of the first returned item
            // against the display rows. That row drives the highlight and the required-cooking
            // check.
            var addItem = _orderLogic.GetShowItems().FirstOrDefault(i => i.Id== result.FirstOrDefault().GroupUniFlag);
            
            //是否弹框做法选择
            bool IfOpenDishRequestDialog = true;
            //非套餐才需要弹做法 && 加菜品正确添加进来并且有做法要求
            if (addItem.Item.PackageFlag != OrderDishPackageFlag.Main && ConsumptionLogic.NeedMustSelectRequest(addItem.Item))
            {
                //pos专业版特色多一个界面刷新
                await DishInteractive.RefreshOrderDishes(addItem);
                //先刷任何可以刷新的界面
                DishInteractive.ContainerStateHasChanged();
                // The flag ends up false only on the path where the required-cooking dialog opens.
                // Later, that path refreshes without a highlighted row, and the other path
                // refreshes with the added row.
                IfOpenDishRequestDialog = false;

                // The list is refreshed and the container redrawn before this call, so the new
                // item is already visible when the cooking dialog opens.
                await OnMustRequestSelect(addItem);
            }

            if (IfOpenDishRequestDialog)
            {
                //pos专业版特色多一个界面刷新
                await DishInteractive.RefreshOrderDishes(addItem);
            }
            else
            {
                await DishInteractive.RefreshOrderDishes();
            }
        }
        /// <summary>
        /// 点单：弹出菜品必点做法界面(单品)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task OnMustRequestSelect(ShowOrderItemVModel item)
        {
            // Only non-main NoCook items get the dialog. For any other item the method does
            // nothing.
            if (item.Item.ItemType == OrderDishItemType.NoCook && item.Item.PackageFlag != OrderDishPackageFlag.Main)
            {
                var option = new DialogCompOption
                {
                    Title = "请选择加料或做法",
                    ModalClass = "m-bs-custom-modal m-bs-custom-modal--90vh",
                    ComponentParamters = new Dictionary<string, object>()
                    {
                        //把点单购物车的Item对象传过去
                        ["Dish"] = item.FirstOriginItem,
                        ["OnCookingSelected"] = new Func<OrderItemData, List<(BiRequestInfo, BiDishRequestTypeMapInfo)>, Task<OrderItemData>>(async (dish, requests) =>
                        {
                            var requestItems = new List<OrderItemData>();
                            // Each chosen request becomes an order item under its request type. A
                            // positive RequestTypeId must exist in the cached request types, or
                            // else the callback returns null and nothing is added. A zero or
                            // negative id uses an empty type.
                            foreach (var (request, dishRequestType) in requests)
                            {
                                BiRequestTypeInfo requestType;
                                if (dishRequestType.RequestTypeId > 0)
                                {
                                    requestType = DataCache.Instance.RequestTypes.Find(p => p.RequestTypeId == dishRequestType.RequestTypeId);
                                    if (requestType == null)
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    requestType = new BiRequestTypeInfo();
                                }
                                requestItems.Add(BusinessLogicBiz.OrderOneRequest(dish, request, requestType, ChannelType.Pos));
                            }
                            // If no requests were passed, the dish is handed back unchanged and no
                            // cart call is made.
                            if (requestItems.IsNullOrEmpty())
                            {
                                return dish;
                            }
                            var mustRequestTypes = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, GetCookingMappingDishIdList.Invoke().GetValueOrDefault(dish.ItemId));
                            // The requests are attached to the dish's group, together with its
                            // required request types. The first returned item is given back to the
                            // dialog as the updated dish.
                            var targetDishes = _orderLogic.AddOrderItemCookingOrFeeding(dish.GroupUniFlag, requestItems, mustRequestTypes);
                            await DishInteractive.RefreshOrderDishes();
                            return targetDishes.FirstOrDefault();
                        }),
                        ["OnChangeFeedingNum"] = new Func<OrderItemData, (OrderItemData, int), Task<OrderItemData>>(async (dish, feeding) =>
                        {
                            var mustRequestTypes = OrderDishHelper.GetDishMustRequestTypes(dish.ItemId, GetCookingMappingDishIdList.Invoke().GetValueOrDefault(dish.ItemId));
                            // Sets the quantity given in the tuple for one feeding, found by its
                            // group id under the dish's group. The required types are passed
                            // again, and the first returned item goes back to the dialog.
                            var targetDishes = _orderLogic.ChangeOrderItemFeedingNum(dish.GroupUniFlag, feeding.Item1.GroupUniFlag, feeding.Item2, mustRequestTypes);
                            await DishInteractive.RefreshOrderDishes();
                            return targetDishes.FirstOrDefault();
                        }),
                    },
                };

                var result = await Container.AlertDialog.ShowDialog<DishRequestSelectDialog, DialogResult>(option);
            }
        }
        #endregion
        #endregion
        #region private
        private List<string> GetOrderRemarks()
        {
            // A null remark list gives a new empty list that is not stored on the order, so
            // changes to it do not reach the order.
            return _orderLogic.MainOrder.Order.RemakList ?? new();
        }

        /// <summary>
        /// 设置整单备注
        /// </summary>
        /// <param name="remarks"></param>
        /// <returns></returns>
        private async Task SetOrderRemarks(List<string> remarks)
        {
            await Container.Invoke(async () =>
            {
                //整单备注后菜单金额不变
                _orderLogic.SetOrderRemarks(remarks);
                // Only the container is redrawn here, with no RefreshOrderDishes, because setting
                // order remarks does not change the dish rows.
                DishInteractive.ContainerStateHasChanged();
                await Task.CompletedTask;
            });
        }
        #endregion
        #endregion
    }
}
