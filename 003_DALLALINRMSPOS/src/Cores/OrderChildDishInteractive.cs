/*
 * Handles the cashier actions on a cart of child dishes: changing, adding or removing quantity,
 * weighing, switching spec, remarks, deleting a line, clearing the cart, ordering a clicked dish
 * and the forced cooking or feeding choice. Most public actions run inside Container.Invoke and
 * take the selected cart line from DishInteractive. Where quantity grows, they first check stock
 * against SaleoutStateManager's current sale-out data. They then change the cart through the
 * ConsumptionLogic given to the constructor and ask DishInteractive to refresh the dish list and
 * the sale-out cache. Dish, dish-type and cooking-mapping data come from delegates the owner sets
 * after construction. The order-source type fixed at construction drives both the OrderDishHelper
 * used for ordering and the minimum weight in the weighing dialog.
 */
using BootstrapBlazor.Components;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 点菜子菜单交互入口
    /// </summary>
    public class OrderChildDishInteractive : BaseOrderDishInteractive
    {
        /// <summary>
        /// 商品交互容器
        /// </summary>
        public BaseModuleComp Container { get; private set; }

        /// <summary>
        /// 商品交互容器
        /// </summary>
        public IOrderChildDishInteractive? DishInteractive { get; private set; }

        /// <summary>
        /// 全部商品查询
        /// </summary>
        public Func<List<DishPriceModel>>? GetAllDishes { get; set; }

        /// <summary>
        /// 获取全部商品类型
        /// </summary>
        public Func<List<RMS.Models.Entitys.BiDishTypeInfo>>? GetAllDishTypes { get; set; }

        /// <summary>
        /// 料理映射商品
        /// </summary>
        public Func<Dictionary<long, List<RMS.Models.Entitys.BiDishRequestMapInfo>>> GetCookingMappingDishIdList { get; set; } = null!;

        /// <summary>
        /// Wraps the optional delegate so callers always get a list. With no delegate set, or one
        /// that returns null, an empty list comes back and lookups by dish id find nothing.
        /// </summary>
        private List<DishPriceModel> GetAllDishesEvent()
        {
            return this.GetAllDishes?.Invoke() ?? [];
        }

        /// <summary>
        /// Same wrapping for dish types, which OnOrderDish passes on to OrderDishHelper.
        /// </summary>
        private List<RMS.Models.Entitys.BiDishTypeInfo> GetAllDishTypesEvent()
        {
            return this.GetAllDishTypes?.Invoke() ?? [];
        }

        /// <summary>
        /// Returns the whole map from dish id to its request-map rows. The property starts as null,
        /// so until the owner assigns it, or when it returns null, an empty dictionary is returned.
        /// </summary>
        private Dictionary<long, List<RMS.Models.Entitys.BiDishRequestMapInfo>> GetCookingMappingDishIdListEvent()
        {
            return this.GetCookingMappingDishIdList?.Invoke() ?? [];
        }

        /// <summary>
        /// 点单业务逻辑
        /// </summary>
        public ConsumptionLogic OrderLogic => this._orderLogic;

        /// <summary>
        /// The single cart and order logic shared with the owner through OrderLogic. Every cart
        /// change in this class is made through it.
        /// </summary>
        private readonly ConsumptionLogic _orderLogic;

        /// <summary>
        /// Built in the constructor from the same source type as _orderDishFromType, so ordering
        /// and the weight rules follow one source.
        /// </summary>
        private readonly OrderDishHelper orderDishHelper;
        /// <summary>
        /// The initial value is always replaced by the constructor argument. ChangeItemNum reads it
        /// to choose the minimum weight.
        /// </summary>
        private OrderDishHelper.OrderDishFromType _orderDishFromType = OrderDishHelper.OrderDishFromType.OrderTempPackageDish;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="container">商业交互容器</param>
        /// <param name="orderLogic">点单交互</param>
        /// <param name="dishInteractive">商品交互组件</param>
        /// <param name="orderDishFromType">点菜来源类型</param>
        public OrderChildDishInteractive(BaseModuleComp container, ConsumptionLogic orderLogic, IOrderChildDishInteractive dishInteractive, OrderDishHelper.OrderDishFromType orderDishFromType)
        {
            // All four arguments are kept as given. Later methods dereference DishInteractive with
            // ! and assume the component passed here.
            Container = container;
            DishInteractive = dishInteractive;
            _orderLogic = orderLogic;
            _orderDishFromType = orderDishFromType;
            orderDishHelper = new OrderDishHelper(orderDishFromType);
        }

        /// <summary>
        /// 批量修改加减
        /// </summary>
        /// <returns></returns>
        public async Task ChangeItemNum()
        {
            // The MessageExceptions thrown below are raised inside the delegate given to
            // Container.Invoke, which runs the whole action.
            await Container.Invoke(async () =>
            {
                // Gets the currently selected cart line. Every later cart call targets it by its
                // GroupUniFlag.
                var dish = this.DishInteractive!.CheckIsEmptySelectedDish();

                // Lines inside a package can't have their quantity set one by one. Their
                // quantities are derived from the package main dish.
                if (dish.PackageFlag == OrderDishPackageFlag.PackageItem)
                {
                    throw new MessageException("套餐的商品不能设置数量！");
                }

                // A weighed dish takes its quantity from the weighing dialog instead of the number
                // pad.
                if (dish.ConfirmWeightStatus != OrderDishConfirmWeightType.NoWeight)
                {
                    var cacheDish = this.GetAllDishesEvent().FirstOrDefault(w => w.Dish.DishId == dish.ItemId);
                    if (cacheDish == null)
                    {
                        await Container.AlertDialog.ShowErrorMessage($"找不到点单商品[{dish.ItemName}]");
                    }
                    // Of the source types, only OrderYanXiPackageDish and OrderTempPackageDish get
                    // the 0.01 floor. Any other source passes zero as MinWeight.
                    var cp = new DialogCompOption()
                    {
                        Title = "称重菜",
                        Size = Size.Medium,
                        ComponentParamters = new Dictionary<string, object?>()
                        {
                            ["Dish"] = dish,
                            ["MinWeight"] = this._orderDishFromType == OrderDishHelper.OrderDishFromType.OrderYanXiPackageDish || this._orderDishFromType == OrderDishHelper.OrderDishFromType.OrderTempPackageDish ? 0.01m : decimal.Zero// 菜单套餐附加固定菜的情况下，不支持称0的菜
                        }
                    };



                    // A null result means the dialog was closed without a weight, and the cart is
                    // left unchanged.
                    var result = await Container.AlertDialog.ShowDialog<DishWeightDialog, DishWeightDialogResult>(cp);

                    if (result != null)
                    {
                        // The dialog's returned dish supplies the new ItemNum (the weight) and
                        // OrderUnitNum. Both are written to the line with the selected
                        // GroupUniFlag.
                        this._orderLogic.ChangeSharCartWeight(dish.GroupUniFlag, result.OrderDish!.ItemNum, result.OrderDish.OrderUnitNum);
                        await this.DishInteractive.RefreshOrderDishes();
                        await this.DishInteractive.RefreshDishSaleOutCacheData();
                    }
                }
                else
                {
                    // Non-weighed dishes use the number input dialog. Only a result with Action 1
                    // changes the cart.
                    var result = await Container.AlertDialog.ShowDialog<InputDishNumDialog, InputDishNumDialogResult>(new()
                    {
                        Title = $"修改数量({dish.ItemName})",
                        Size = Size.Medium,
                        ComponentParamters = new Dictionary<string, object?>()
                        {
                            ["Dish"] = dish
                        }
                    });

                    if (result != null && result.Action == 1)
                    {
                        // A deep clone carries the proposed quantity through the sale-out checks
                        // without touching the cart line. The real change is applied later as a
                        // difference.
                        OrderItemData copyDish = ObjectCopyUtil.DeepCloneByEmit(dish);
                        decimal inputNum = result.ItemNum;
                        copyDish.ItemNum = inputNum;

                        // 如果是套餐，则套餐子菜依照依次增加
                        var saleoutData = SaleoutStateManager.GetCurrentSaleouts();
                        // Checks are made only when sale-out data exists. With none, no quantity
                        // is rejected.
                        if (saleoutData.IsNullOrEmpty() == false && this._orderLogic.IsDishSaleOut(copyDish, saleoutData))
                        {
                            throw new MessageException("商品销售数量不足");
                        }

                        // Only the clone's children are changed here, not the ones in the cart. A
                        // MessageException thrown inside ForEach ends the action before
                        // ChangeShopCartItemNum runs.
                        if (copyDish.PackageFlag == OrderDishPackageFlag.PackageMainDish)
                        {
                            copyDish.PackageChildItems.ForEach(pd =>
                            {
                                // Each child's new quantity is the typed number times its
                                // MultipleNum. For example, input 3 and MultipleNum 2 give 6.
                                // Each child is checked against the sale-out data before the
                                // cart changes.
                                pd.ItemNum = inputNum * pd.MultipleNum;
                                if (saleoutData.IsNullOrEmpty() == false && this._orderLogic.IsDishSaleOut(pd, saleoutData))
                                {
                                    throw new MessageException("商品销售数量不足");
                                }
                            });
                        }

                        // The cart is changed by the difference from the current quantity. For
                        // example, a line at 2 with input 5 gets +3, and with input 1 gets -2.
                        this._orderLogic.ChangeShopCartItemNum(dish.GroupUniFlag, inputNum - dish.ItemNum);
                        await this.DishInteractive.RefreshOrderDishes();
                        await this.DishInteractive.RefreshDishSaleOutCacheData();
                    }
                }
            });
        }

        /// <summary>
        /// 数量加减交互
        /// </summary>
        /// <returns></returns>
        public async Task AddItemNum()
        {
            // Adds one step to the selected line after checking stock for the main dish and, for a
            // package, each child.
            await Container.Invoke(async () =>
            {
                var dish = this.DishInteractive!.CheckIsEmptySelectedDish();
                //验证是否允许条目继续加
                if (dish != null)
                {
                    // StepNum from the line's price extra model is the amount one press adds.
                    var stepNum = dish.PriceItemExtraVm.StepNum;
                    var checkDish = ObjectCopyUtil.DeepCloneByEmit(dish);
                    // The clone carries only the step, so the main dish is checked with the
                    // increment. For example, at 3 with a step of 1, the check uses 1.
                    checkDish.ItemNum = stepNum;
                    var saleoutData = SaleoutStateManager.GetCurrentSaleouts();
                    if (saleoutData.IsNullOrEmpty() == false && this._orderLogic.IsDishSaleOut(checkDish, saleoutData))
                    {
                        throw new MessageException("商品销售数量不足");
                    }

                    // 如果是套餐，则套餐子菜依照依次增加

                    if (dish.PackageFlag == OrderDishPackageFlag.PackageMainDish)
                    {
                        dish.PackageChildItems.ForEach(pd =>
                        {
                            // Each child is cloned afresh, so the proposed quantity never touches
                            // the cart's child line.
                            checkDish = ObjectCopyUtil.DeepCloneByEmit(pd);
                            // The clone is set to the quantity the child would have after one
                            // step. For example, a main dish at 1, a step of 1 and MultipleNum 2
                            // give 4 before the check.
                            checkDish.ItemNum = (dish.ItemNum + stepNum) * checkDish.MultipleNum;
                            var saleoutData = SaleoutStateManager.GetCurrentSaleouts();
                            if (saleoutData.IsNullOrEmpty() == false && this._orderLogic.IsDishSaleOut(checkDish, saleoutData))
                            {
                                throw new MessageException("商品销售数量不足");
                            }
                        });
                    }

                    // Only the main line's GroupUniFlag and the step are passed. The children were
                    // checked above but are not changed one by one here.
                    this._orderLogic.ChangeShopCartItemNum(dish.GroupUniFlag, stepNum);
                    await this.DishInteractive!.RefreshOrderDishes();
                    await this.DishInteractive.RefreshDishSaleOutCacheData();
                }
            });
        }

        /// <summary>
        /// 减减
        /// </summary>
        /// <returns></returns>
        public async Task SubtractItemNum()
        {
            // Takes one step off the selected line. No sale-out check is made, because the
            // quantity only shrinks.
            await Container.Invoke(async () =>
            {
                var dish = this.DishInteractive!.CheckIsEmptySelectedDish();
                if (dish != null)
                {
                    var stepNum = dish.PriceItemExtraVm.StepNum;
                    // The step is negated, so a step of 0.5 becomes -0.5 before it goes to the
                    // same ChangeShopCartItemNum used for adding.
                    stepNum = stepNum * decimal.MinusOne;
                    this._orderLogic.ChangeShopCartItemNum(dish.GroupUniFlag, stepNum);
                    await this.DishInteractive!.RefreshOrderDishes();
                    await this.DishInteractive.RefreshDishSaleOutCacheData();
                }
            });
        }

        /// <summary>
        /// 取消点菜
        /// </summary>
        /// <returns></returns>
        public async Task ClearAll()
        {
            await Container.Invoke(async () =>
            {
                // The cart is cleared only when the confirm dialog returns Yes. Cancel or close
                // leaves it as is.
                var dialogResult = await Container.AlertDialog.ShowConfirm("确定要清空已点子菜吗？", "操作提示", true, true, Size.Small, "确定清空", "取消");
                if (dialogResult == DialogResult.Yes)
                {
                    // Clears the whole cart held by this ConsumptionLogic, not just the selected
                    // line.
                    this._orderLogic.ClearShopCart();
                    await this.DishInteractive!.RefreshOrderDishes();
                    await this.DishInteractive.RefreshDishSaleOutCacheData();
                }
            }, null, null);
        }

        /// <summary>
        /// 删除子菜
        /// </summary>
        /// <returns></returns>
        public async Task DeleteItem()
        {
            await Container.Invoke(async () =>
            {
                var dish = this.DishInteractive!.CheckIsEmptySelectedDish();
                if (dish != null)
                {
                    // Removes the line by its GroupUniFlag, then refreshes so the list and the
                    // sale-out cache match the cart.
                    this._orderLogic.RemoveShopCartItem(dish.GroupUniFlag);
                    await this.DishInteractive!.RefreshOrderDishes();
                    await this.DishInteractive.RefreshDishSaleOutCacheData();
                }
            }, null, null);
        }

        /// <summary>
        /// 切换规格
        /// </summary>
        /// <returns></returns>
        public async Task ChnageItemSpec()
        {
            await Container.Invoke(async () =>
            {
                var dish = this.DishInteractive!.CheckIsEmptySelectedDish();

                // Finds the catalogue entry by ItemId. When it is missing, the action ends quietly
                // with no message.
                var cacheDish = this.GetAllDishesEvent().FirstOrDefault(w => w.Dish.DishId == dish.ItemId);
                if (cacheDish is null)
                {
                    return;
                }
                // With exactly one spec there is nothing to switch to, so the user gets a message
                // instead of the dialog.
                if (cacheDish.Specs.Count == 1)
                {
                    throw new MessageException("不存在多规格！");
                }

                var dp = new DialogCompOption
                {
                    Title = "选择规格",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        //提供给规格选择页，展示可用规格及当前规格使用
                        ["Specs"] = cacheDish.Specs,
                        ["Dish"] = cacheDish,
                        ["CurrentSpec"] = cacheDish.Specs.Find(m => m.IsDefault)
                    }
                };

                // The dialog returns the chosen DishSpecModel, or null when closed without a
                // choice.
                var result = await Container.AlertDialog.ShowDialog<SelectDishSpecDialog, DALLALIN.RMS.BusinessLogicCommon.Models.DishSpecModel>(dp);
                if (result != null)
                {
                    // The clone is only compared. The uncloned result is what goes to
                    // OrderOneDish.
                    var useSpec = ObjectCopyUtil.DeepCloneByEmit(result);
                    // Picking the spec the line already has changes nothing and skips the refresh.
                    if (dish.SpecId != useSpec.SpecId)
                    {
                        // OrderOneDish builds a new item for the chosen spec at the line's current
                        // quantity. It is used only for its origin price, spec id and spec name,
                        // which ChangeOrderItemSpec writes onto the existing line with the same
                        // GroupUniFlag.
                        var newItem = BusinessLogicBiz.OrderOneDish(cacheDish, result, dish.ItemNum);
                        this._orderLogic.ChangeOrderItemSpec(dish.GroupUniFlag, new()
                        {
                            SalePrice = newItem.ItemOriginPrice,
                            SpecId = newItem.SpecId,
                            SpecName = newItem.SpecName
                        });
                        await this.DishInteractive!.RefreshOrderDishes();
                        await this.DishInteractive.RefreshDishSaleOutCacheData();
                    }
                }
            });
        }

        /// <summary>
        /// 子菜备注
        /// </summary>
        /// <returns></returns>
        public async Task ChangeItemRemark()
        {
            await Container.Invoke(async () =>
            {
                var dish = this.DishInteractive!.CheckIsEmptySelectedDish();
                if (dish != null)
                {
                    //备注
                    var dp = new DialogCompOption()
                    {
                        Title = $"单品备注-{dish.ItemName}",
                        Size = Size.ExtraExtraLarge,
                        ComponentParamters = new Dictionary<string, object?>()
                        {
                            ["GetItemRemarks"] = new Func<List<string>>(() =>
                            {
                                // The dialog reads the remarks through this closure over the
                                // selected line, and gets an empty list when it has none.
                                return dish?.RemakList ?? [];
                            }),
                            ["SetItemRemarks"] = new Func<List<string>, Task>(async remarks =>
                            {
                                // Each save from the dialog runs through Container.Invoke like the
                                // top-level actions. It sets remarks on just this line and calls
                                // ContainerStateHasChanged instead of a full refresh.
                                await Container.Invoke(async () =>
                                {
                                    this._orderLogic.SetItemRemarks([dish.GroupUniFlag], remarks);
                                    this.DishInteractive!.ContainerStateHasChanged();
                                    await Task.CompletedTask;
                                });
                            })
                        }
                    };
                    await Container.AlertDialog.ShowDialog<ItemRemarkDialog, DialogResult>(dp);
                    // After the remark dialog closes, the list is reloaded so the line shows its
                    // saved remarks.
                    await this.DishInteractive!.RefreshOrderDishes();
                }
            });
        }


        /// <summary>
        /// Shared stock check used by OrderDishes. It throws MessageException when the item is sold
        /// out for its ItemNum under the current sale-out data, and passes when there is none.
        /// </summary>
        private void CheckQuantity(OrderItemData m)
        {
            var saleoutData = SaleoutStateManager.GetCurrentSaleouts();
            if (saleoutData.IsNullOrEmpty() == false && this._orderLogic.IsDishSaleOut(m, saleoutData))
            {
                throw new MessageException("商品销售数量不足");
            }
        }

        /// <summary>
        /// 点菜单菜
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task OnOrderDish(DishClickEventData data)
        {
            await Container.Invoke(async () =>
            {
                // The helper turns the clicked dish and count into order items, using the dish
                // types and full dish list from the owner's delegates.
                var orderItemDatas = await orderDishHelper.OrderDish(data.Dish, data.Num, GetAllDishTypesEvent(), GetAllDishesEvent());
                // Only a result of exactly one item is ordered. Null, empty or several items leave
                // the cart unchanged.
                if (orderItemDatas?.Count == 1)
                {
                    // MultipleNum is set to the ordered quantity, so ordering 2 gives MultipleNum
                    // 2.
                    orderItemDatas[0].MultipleNum = orderItemDatas[0].ItemNum;
                    await this.OrderDishes(orderItemDatas);
                }
            });
        }

        private async Task OrderDishes(List<OrderItemData> dishes)
        {
            // Copies the list so the loops below work on their own list object.
            var orderItems = dishes.ToList();
            // Every item is checked before any is prepared or added, so one sold-out item stops
            // the whole batch.
            orderItems.ForEach(CheckQuantity);
            foreach (var orderItem in orderItems)
            {
                orderItem.RefreshDishConfig(orderItem.DishConfig);
                if (orderItem.ItemType == OrderDishItemType.Dish && orderItem.PackageFlag != OrderDishPackageFlag.PackageMainDish)
                {
                    // Plain dishes that are not package main dishes get their must-request extras
                    // from the cooking mapping for their ItemId. With no mapping, null is passed.
                    orderItem.RefreshMustRequestExtra(this.GetCookingMappingDishIdListEvent(orderItem.ItemId));
                }
                // Items still waiting for weight confirmation enter the cart as Confirmed.
                if (orderItem.ConfirmWeightStatus == OrderDishConfirmWeightType.WaitConfirm)
                {
                    orderItem.ConfirmWeightStatus = OrderDishConfirmWeightType.Confirmed;
                }
            }
            // AddToShopCart returns the added items. The first one's Id is used to read back the
            // line as held in the cart.
            var newAddItems = this._orderLogic.AddToShopCart(orderItems);
            var newAddItem = this._orderLogic.GetOrderItemById(newAddItems.FirstOrDefault()!.Id);
            // The forced cooking or feeding dialog opens only for a line that is not a package
            // main dish and that ConsumptionLogic.NeedMustSelectRequest accepts.
            if (newAddItem.PackageFlag != OrderDishPackageFlag.PackageMainDish && ConsumptionLogic.NeedMustSelectRequest(newAddItem))
            {
                //选做做法
                await this.MustRequestSelect(newAddItem);
            }
            await this.DishInteractive!.RefreshOrderDishes();
            await this.DishInteractive.RefreshDishSaleOutCacheData();
        }

        /// <summary>
        /// 强制选择提示
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task MustRequestSelect(OrderItemData item)
        {
            // Repeats the caller's guard because this method is public. Package main dishes and
            // non-dish items return without a dialog.
            if (item.ItemType == OrderDishItemType.Dish && item.PackageFlag != OrderDishPackageFlag.PackageMainDish)
            {
                var dp = new DialogCompOption()
                {
                    Title = "请选择加料或做法",
                    Size = Size.ExtraLarge,
                    ModalClass = "m-bs-custom-modal m-bs-custom-modal--90vh",
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        ["Dish"] = item,
                        ["OnCookingSelected"] = new Func<OrderItemData, List<(RMS.Models.Entitys.BiRequestInfo reqInfo, RMS.Models.Entitys.BiDishRequestTypeMapInfo mapInfo)>, Task<OrderItemData?>>(async (dish, data) =>
                        {
                            // Called by the dialog with the chosen requests. Each one becomes an
                            // order item for the dish before anything is added to the cart.
                            List<OrderItemData> newAddItems = new();
                            foreach (var rt in data)
                            {
                                var reqInfo = rt.reqInfo;
                                var typeInfo = rt.mapInfo;
                                // A RequestTypeId of zero or less uses a new empty request type.
                                // Otherwise the type is looked up in DataCache, and a missing one
                                // returns null before the cart is touched.
                                var requestTypeInfo = typeInfo.RequestTypeId <= 0 ? new() : DataCache.Instance.RequestTypes.Find(m => m.RequestTypeId == typeInfo.RequestTypeId);
                                if (requestTypeInfo == null)
                                {
                                    return null;
                                }
                                var orderItemRequest = BusinessLogicBiz.OrderOneRequest(dish, reqInfo, requestTypeInfo);
                                newAddItems.Add(orderItemRequest);
                            }

                            // Only a non-empty selection changes the cart. With none, the dish is
                            // handed back unchanged.
                            if (!newAddItems.IsNullOrEmpty())
                            {
                                //加料或做法
                                DishMustRequestExtraVModel? mustExtra = this.GetCookingMappingDishIdListEvent(dish.ItemId);
                                // Adds the request items under the dish line, subject to its
                                // must-request rules. The first returned item goes back to the
                                // dialog.
                                var allCookingChildDishItems = this._orderLogic.AddOrderItemCookingOrFeeding(dish.GroupUniFlag, newAddItems, mustExtra);
                                //刷新出品数量缓存
                                await this.DishInteractive!.RefreshDishSaleOutCacheData();
                                await this.DishInteractive.RefreshOrderDishes();
                                this.DishInteractive.ContainerStateHasChanged();
                                return allCookingChildDishItems.FirstOrDefault();
                            }

                            return dish;
                        }),
                        ["OnChangeFeedingNum"] = new Func<OrderItemData, (OrderItemData dish, int newNum), Task<OrderItemData?>>(async (dish, data) =>
                        {
                            //加料或做法
                            DishMustRequestExtraVModel? mustExtra = this.GetCookingMappingDishIdListEvent(dish.ItemId);
                            // Sets the feeding child data.dish under the parent line to
                            // data.newNum with the same must-request rules. It refreshes just like
                            // the cooking callback.
                            var allCookingChildDishItems = this._orderLogic.ChangeOrderItemFeedingNum(dish.GroupUniFlag, data.dish.GroupUniFlag, data.newNum, mustExtra);
                            //刷新出品数量缓存
                            await this.DishInteractive!.RefreshDishSaleOutCacheData();
                            await this.DishInteractive.RefreshOrderDishes();
                            this.DishInteractive.ContainerStateHasChanged();
                            return allCookingChildDishItems.FirstOrDefault();
                        })
                    }
                };

                // The dialog's result is not read. The list is reloaded once the dialog closes,
                // whatever was chosen.
                var result = await Container.AlertDialog.ShowDialog<DishRequestSelectDialog, DialogResult>(dp);

                await this.DishInteractive!.RefreshOrderDishes();
            }
        }

        /// <summary>
        /// Resolves one dish's must-request rules. It returns null when the mapping has no entry
        /// for dishId; otherwise it passes the mapped request type ids to
        /// OrderDishHelper.GetDishMustRequestTypes.
        /// </summary>
        private DishMustRequestExtraVModel? GetCookingMappingDishIdListEvent(long dishId)
        {
            var result = GetCookingMappingDishIdListEvent();
            // The != true form covers both a null map and a missing key with one test.
            if (result?.TryGetValue(dishId, out var list) != true)
            {
                return default;
            }
            // Keeps one id per mapping row in row order. Two rows with type ids 3 and 5 give [3,
            // 5], and duplicates stay.
            var requestTypeIdList = result[dishId].Select(m => m.RequestTypeId).ToList();

            return OrderDishHelper.GetDishMustRequestTypes(dishId, requestTypeIdList);
        }

        /// <summary>
        /// 获取采购购物车商品
        /// </summary>
        /// <returns></returns>
        public List<OrderItemData> GetShopCartItems()
        {
            // Returns the cart lines as ConsumptionLogic gives them, so callers see the same cart
            // the actions above change.
            return this._orderLogic.GetShopCartItems();
        }


    }
}
