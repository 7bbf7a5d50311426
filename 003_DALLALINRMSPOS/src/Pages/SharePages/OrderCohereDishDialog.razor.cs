/*
 * Lets the user pick side dishes to combine with a main dish (CurrentDish) and returns them as
 * child order items through Close. OnInitializedAsync builds a virtual consumption for the main
 * dish's shop and order. When sub-dishes are passed in for editing, it replays them into that
 * consumption's cart and wraps it in an OrderChildDishInteractive, which carries out adds,
 * quantity, spec, remark and delete actions. After the first render the filtered dish catalogue is
 * loaded and the cart is pushed into the order list component. Submit clones the listed dishes,
 * marks them as cohere children of CurrentDish, clears this dialog's temporary sell-out entries
 * and closes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Print;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public partial class OrderCohereDishDialog : BaseDialog<List<OrderItemData>>, IOrderChildDishInteractive
    {
        // 组件
        private DishDataListComp compDishList;
        /// <summary>
        /// Its Dishes and SelectedDish are the source for Submit, CheckIsEmptySelectedDish and
        /// GetDishOrderNums, so the list shown to the user is what gets returned.
        /// </summary>
        private TempPackageOrderDishListComp compOrderDishList;

        // 数据
        private List<BiDishTypeInfo> _dishTypes;
        private List<DishPriceModel> _dishes;
        /// <summary>
        /// Starts empty rather than null so the getter handed to orderDishInteractive returns a
        /// usable dictionary before InitDishData fills it.
        /// </summary>
        private Dictionary<long, List<BiDishRequestMapInfo>> _cookingMappingDishIdList = new();
        /// <summary>
        /// The Guid in "N" format makes the key unique per dialog instance, so this dialog's
        /// temporary sell-out items can be set and cleared without touching those of other open
        /// dialogs.
        /// </summary>
        private readonly string saleoutTempKey = $"OrderCohereDishDialog_{Guid.NewGuid():N}";

        // 参数
        [Parameter] public OrderItemData CurrentDish { get; set; }
        [Parameter] public List<BiDishTypeInfo> DishTypes { get; set; }
        [Parameter] public List<DishPriceModel> BaseDishes { get; set; }
        [Parameter] public List<OrderItemData> EditSubDishes { get; set; }
        [Parameter] public bool IsEdit { get; set; }

        // 当前选择菜品
        private OrderItemData currentSelectedDish;

        // 菜品交互
        private OrderChildDishInteractive orderDishInteractive;

        // 当前升级的数据
        private List<string> replacedGroupUniFlags;

        protected override bool NeedConfirmInputFoucs => true;

        /// <summary>
        /// Loading waits for the first render because component references such as compDishList and
        /// compOrderDishList are only assigned after rendering; StateHasChanged then redraws with
        /// the loaded data.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await InitDishData();
                await RefreshOrderDishes();
                StateHasChanged();
            }
        }

        /// <summary>
        /// 是否已选择
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool IsSelectedItem(OrderItemData item)
        {
            // Compares by Id, so two different instances with the same Id count as selected; if
            // both item and the selection are null, null equals null and the result is true.
            return item?.Id == currentSelectedDish?.Id;
        }

        /// <summary>
        /// 是否需要必要选项弹窗
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool HasMustRequest(OrderItemData item)
        {
            return ConsumptionLogic.NeedMustSelectRequest(item);
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(async () =>
            {
                var ordersaleOutbiz = new DishSaleOutBusiness();

                // 虚拟订单
                var cl = ConsumptionLogic.CreateConsumptionLogic(new ConsumptionData()
                {
                    Id = CurrentDish.ConsumptionId,
                    ShopCode = CurrentDish.ShopCode,
                    ShopName = CurrentDish.ShopName,
                    OrgId = CurrentDish.OrgId,
                    BrandId = CurrentDish.BrandId,
                    BusinessDate = CurrentDish.BusinessDate
                }, new List<ConsumptionPayVModel>(), new List<ConsumptionPromoData>(), new List<ConsumptionDepositData>(), new List<OrderModel>()
                {
                    new OrderModel(new OrderData()
                    {
                        Id = CurrentDish.OrderId,
                        TableId = CurrentDish.TableId,
                        ShopCode = CurrentDish.ShopCode,
                        ShopName = CurrentDish.ShopName,
                        OrgId = CurrentDish.OrgId,
                        BrandId = CurrentDish.BrandId,
                        BusinessDate = CurrentDish.BusinessDate
                    }, new List<OrderFeeData>())
                });

                // With the virtual consumption cl above (empty pay, promo and deposit lists and
                // one order with no fees), the clone is what gets reset and added to the cart,
                // while the GroupUniFlag values are read from EditSubDishes itself, skipping blank
                // ones.
                var editSubDishes = ObjectCopyUtil.DeepCloneByEmit(EditSubDishes);
                if (!editSubDishes.IsNullOrEmpty())
                {
                    replacedGroupUniFlags = EditSubDishes
                        .Select(t => t.GroupUniFlag)
                        .Where(t => !string.IsNullOrWhiteSpace(t))
                        .ToList();

                    foreach (var item in editSubDishes)
                    {
                        // Each edited child is reset to a plain standalone cart dish (multiple 1,
                        // no cohere flag, no parent, no package type) so the cart treats it like a
                        // freshly ordered dish.
                        item.MultipleNum = 1;
                        item.CohereFlag = OrderDishCohereFlag.None;
                        item.ParentItemId = 0;
                        item.PackageType = OrderDishPackageType.None;
                        item.IsShopCart = true;

                        // The first returned group item's Id is looked up again in the
                        // consumption; when no item is found, its feeds and cooking requests are
                        // not re-attached.
                        var groupItems = cl.AddToShopCart(new List<OrderItemData>() { item });
                        var newItem = cl.GetOrderItemById(groupItems.FirstOrDefault().Id);
                        if (newItem == null)
                            continue;

                        if (!item.FeedItems.IsNullOrEmpty())
                        {
                            foreach (var feed in item.FeedItems)
                            {
                                // Feeds and cooking requests are attached by the item's
                                // GroupUniFlag, together with its must-request extra data.
                                cl.AddOrderItemCookingOrFeeding(item.GroupUniFlag, feed, item.MustRequestExtraVm);
                            }
                        }

                        if (!item.CookItems.IsNullOrEmpty())
                        {
                            foreach (var cook in item.CookItems)
                            {
                                cl.AddOrderItemCookingOrFeeding(item.GroupUniFlag, cook, item.MustRequestExtraVm);
                            }
                        }
                    }
                }

                // The getters are lambdas because _dishes, _dishTypes and
                // _cookingMappingDishIdList are only assigned later in InitDishData; each call
                // reads the field's current value.
                orderDishInteractive = new OrderChildDishInteractive(this, cl, this, OrderDishHelper.OrderDishFromType.CohereOrderDish);
                orderDishInteractive.GetAllDishes = () => _dishes;
                orderDishInteractive.GetAllDishTypes = () => _dishTypes;
                orderDishInteractive.GetCookingMappingDishIdList = () => _cookingMappingDishIdList;
            });
        }

        private async Task InitDishData()
        {
            // Filtering below works on these clones, while DishTypes and BaseDishes themselves are
            // only read.
            _dishTypes = ObjectCopyUtil.DeepCloneByEmit(DishTypes);
            _dishes = ObjectCopyUtil.DeepCloneByEmit(BaseDishes);
            // Only enabled, non-add-on, mixable dishes from normal up to optional kinds are
            // offered, and the main dish itself is excluded so it cannot be combined with itself.
            _dishes = _dishes.FindAll(t =>
                t.Dish.DishProperty >= DishPropertyType.NormalDish &&
                t.Dish.DishProperty <= DishPropertyType.OptionalDish &&
                t.Dish.IsEnable == 1 &&
                t.Dish.IsFeedingDish == 0 &&
                t.Dish.DishId != CurrentDish.ItemId &&
                t.Dish.IsAllowedMixDish == 1); // 是否存在可以混吃的菜品

            // All request mappings from the cache are grouped by dish id, giving one list of
            // mappings per dish.
            _cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId)
                      .ToDictionary(k => k.Key, d => d.ToList());

            // A type is used when at least one offered dish belongs to it.
            var useDishTypes = _dishTypes.FindAll(o => _dishes.Exists(t => t.DishType.DishTypeId == o.DishTypeId));
            // && binds tighter than ||, so a type is kept if it is a used type with ParentId > 0
            // or the parent of a used type. Example: used type 5 with ParentId 2 keeps both 5 and
            // 2, while a used top-level type 3 (ParentId 0) stays only if another used type has
            // ParentId 3.
            _dishTypes = _dishTypes.FindAll(o => useDishTypes.Exists(t => t.DishTypeId == o.DishTypeId && t.ParentId > 0 || t.ParentId == o.DishTypeId));

            // If Refresh returns a null task, the coalesce awaits a completed one; compDishList
            // must already be assigned here, which the first-render call order ensures.
            await (compDishList.Refresh() ?? Task.CompletedTask);
        }

        /// <summary>
        /// 菜品选中
        /// </summary>
        /// <param name="dish"></param>
        /// <returns></returns>
        private async Task OnOrderDishItemSelected(OrderItemData dish)
        {
            // Stored even when null, so deselecting clears the current selection.
            currentSelectedDish = dish;
            if (dish == null)
            {
                return;
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <returns></returns>
        private Task ClearAll()
        {
            // These handlers forward to orderDishInteractive, which acts on the virtual cart built
            // in OnInitializedAsync.
            return orderDishInteractive.ClearAll();
        }

        /// <summary>
        /// 加数量
        /// </summary>
        /// <returns></returns>
        private async Task OnAddNum()
        {
            await orderDishInteractive.AddItemNum();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        private Task OnDelete()
        {
            return orderDishInteractive.DeleteItem();
        }

        /// <summary>
        /// 改数量
        /// </summary>
        /// <returns></returns>
        private async Task OnChangeNum()
        {
            await orderDishInteractive.ChangeItemNum();
        }

        /// <summary>
        /// 减数量
        /// </summary>
        /// <returns></returns>
        private async Task OnSubtractNum()
        {
            await orderDishInteractive.SubtractItemNum();
        }

        /// <summary>
        /// 规格
        /// </summary>
        /// <returns></returns>
        private async Task OnChnageSpec()
        {
            await orderDishInteractive.ChnageItemSpec();
        }

        /// <summary>
        /// 单品备注
        /// </summary>
        /// <returns></returns>
        private Task OnItemRemark()
        {
            return orderDishInteractive.ChangeItemRemark();
        }

        /// <summary>
        /// 菜品点击
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Task OnOrderDish(DishClickEventData data)
        {
            return orderDishInteractive.OnOrderDish(data);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <returns></returns>
        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // Only entries of type Dish are returned; other item types in the list are left
                // out, and an empty result stops submission with a message.
                var dishesItem = compOrderDishList.Dishes
                                 .Where(t => t.ItemType == OrderDishItemType.Dish);
                if (!dishesItem.Any())
                {
                    throw new MessageException("当前没有子商品！");
                }

                var dishes = new List<OrderItemData>();
                dishes.AddRange(dishesItem);
                if (dishes.Count == 0)
                {
                    throw new MessageException("请选择子商品！");
                }

                // 拼菜重新设置
                var returnItems = new List<OrderItemData>();
                // The clones are modified and returned, so the items held by compOrderDishList are
                // not changed by the settings below.
                var newDishes = ObjectCopyUtil.DeepCloneByEmit(dishes);
                foreach (var item in newDishes)
                {
                    if (item.ItemType == OrderDishItemType.Dish)
                    {
                        // Each dish becomes a displayed cohere child of the main dish, with no
                        // package flags and a multiple of 1.
                        item.ParentItemId = CurrentDish.Id;
                        item.DishProperty = OrderDishProperty.Show;
                        item.PackageFlag = OrderDishPackageFlag.None;
                        item.PackageType = OrderDishPackageType.None;
                        item.CohereFlag = OrderDishCohereFlag.Cohere;
                        item.MultipleNum = 1;
                        item.IsTakeOut = 0; // 屏蔽此字段

                        if (!item.FeedItems.IsNullOrEmpty())
                        {
                            foreach (var ditem in item.FeedItems)
                            {
                                // Child quantity is the per-unit multiple times the dish count,
                                // e.g. MultipleNum 2 on a dish with ItemNum 3 gives ItemNum 6.
                                ditem.ItemNum = ditem.MultipleNum * item.ItemNum;
                            }
                        }

                        if (!item.CookItems.IsNullOrEmpty())
                        {
                            foreach (var ditem in item.CookItems)
                            {
                                ditem.ItemNum = ditem.MultipleNum * item.ItemNum;
                            }
                        }
                    }
                }

                returnItems.AddRange(newDishes);

                // The temporary sell-out entries are cleared before closing; DisposeAsync clears
                // them again so any other way out of the dialog drops them too.
                SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
                await Close(returnItems);
            });
        }

        public override async ValueTask DisposeAsync()
        {
            SaleoutStateManager.ClearTemporaryItems(saleoutTempKey);
            await base.DisposeAsync();
        }

        /// <summary>
        /// This does nothing until OnInitializedAsync has created orderDishInteractive; after that
        /// it replaces the list component's contents with the current cart items.
        /// </summary>
        public async Task RefreshOrderDishes()
        {
            if (orderDishInteractive == null)
            {
                return;
            }

            await compOrderDishList.ResetAllOrderDishes(orderDishInteractive.GetShopCartItems());
        }

        public async Task RefreshDishSaleOutCacheData()
        {
            // The cart is registered under this dialog's key before the dish list refreshes;
            // compDishList may still be unassigned here, hence the null-conditional call.
            SyncTemporarySaleoutItems();
            await (compDishList?.Refresh() ?? Task.CompletedTask);
        }

        private void SyncTemporarySaleoutItems()
        {
            // When orderDishInteractive or its logic is missing, a null cart is passed;
            // replacedGroupUniFlags is null unless sub-dishes were passed in for editing.
            SaleoutStateManager.SetTemporaryItems(
                saleoutTempKey,
                orderDishInteractive?.OrderLogic?.GetShopCartItems(),
                replacedGroupUniFlags);
        }

        private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
        {
            // The dish types may be null before InitDishData runs, but dishes fall back to an
            // empty list.
            return new Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>(GetShowDishTypes(),
                (_dishes ?? new List<DishPriceModel>()));
        }

        private List<BiDishTypeInfo> GetShowDishTypes()
        {
            return _dishTypes;
        }

        /// <summary>
        /// 必要点单选择
        /// </summary>
        /// <returns></returns>
        private async Task OnMustRequestSelect()
        {
            await Invoke(async () =>
            {
                // Throws a MessageException when nothing is selected, so MustRequestSelect is
                // never reached with a null item on this path.
                var item = CheckIsEmptySelectedDish();
                await orderDishInteractive.MustRequestSelect(item);
            });
        }

        /// <summary>
        /// Unlike OnMustRequestSelect, this takes the item directly and does no selection check.
        /// </summary>
        private async Task MustRequestSelect(OrderItemData item)
        {
            await Invoke(async () =>
            {
                await orderDishInteractive.MustRequestSelect(item);
            });
        }

        /// <summary>
        /// 检查是否选中
        /// </summary>
        /// <param name="errMsg"></param>
        /// <param name="throwErrMsg"></param>
        /// <returns></returns>
        public OrderItemData CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true)
        {
            // Reads the list component's selection, not currentSelectedDish; with throwErrMsg
            // false a missing selection returns null, and a blank errMsg falls back to the default
            // message.
            var item = compOrderDishList.SelectedDish;
            if (item == null)
            {
                if (throwErrMsg)
                {
                    throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
                }
            }

            return item;
        }

        private decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
        {
            // Counts are taken from the dishes currently listed, or from an empty list while the
            // component is unassigned.
            var items = compOrderDishList?.Dishes ?? new List<OrderItemData>();
            return OrderDishHelper.GetDishOrderNums(items, arg);
        }

        /// <summary>
        /// StateHasChanged is protected on components, so this public wrapper lets other objects
        /// holding the dialog request a re-render.
        /// </summary>
        public void ContainerStateHasChanged()
        {
            StateHasChanged();
        }
    }
}
