/*
 * Builds or edits a saved pre-order dish menu in a dialog, with a ConsumptionLogic as the working
 * order. Initialization either loads and deserializes an existing menu or creates an empty logic.
 * It then wires a CommonOrderDishInteractive to that logic and to the dish lists, and filters the
 * dish catalog by store binding and staff permissions. The order list component exists only after
 * the first render, so the ordered lines are pushed into it from OnAfterRenderAsync. Line
 * operations go through ExecuteOpeation and saving through Submit, which share one busy flag,
 * while the Can* checks gate actions on the selected line.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.PreOrderMenu;

public partial class EditPreOrderMenuDialog : BaseDialog<EditPreOrderMenuDialogResult>, ICommonOrderDishInteractive
{
    /// <summary>
    /// 编辑方案
    /// </summary>
    [Parameter]
    public long EditId { get; set; }

    /// <summary>
    /// The record being edited: it is loaded by EditId or created fresh, and Submit fills it from
    /// the order logic.
    /// </summary>
    private PosPreorderMenuInfo editModel;

    private string keyword = string.Empty;

    private OrderDishListComp compOrderDishList;
    private OrderDishShopCartNumOperationComp numOperationComp;

    /// <summary>
    /// listTypes and listDishes are filtered views that RefreshDishData rebuilds on each call.
    /// </summary>
    private List<BiDishTypeInfo> listTypes = null;
    /// <summary>
    /// Maps each dish id to its first price model in listDishes. CanChangeSpec reads spec counts
    /// here, so a dish missing from the filtered list cannot change spec.
    /// </summary>
    private Dictionary<long, DishPriceModel> priceDishMaps = null;
    /// <summary>
    /// Null means the binding is not yet resolved; an empty list means no binding filter.
    /// </summary>
    private List<long> bindDishTypeIds = null;
    private List<DishPriceModel> allDishList = null;
    private List<DishPriceModel> listDishes = null;
    private Dictionary<long, List<BiDishRequestMapInfo>> cookingMappingDishIdList = null;

    private bool isTemplate = false;

    /// <summary>
    /// Snapshot of the items as loaded. It stays empty for a new menu, which makes GoBack ask for
    /// confirmation whenever any item exists.
    /// </summary>
    private List<OrderItemData> oldItemDatas = new();

    protected override bool EnabledShortcutKey => false;

    private CommonOrderDishInteractive orderDishInteractive = null;

    // 标记是否已经执行过刷新菜品逻辑
    private bool hasRefreshedDishes = false;

    protected async override Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(async () =>
        {
            ConsumptionLogic? consumeLogic = null;
            // A positive EditId loads an existing menu; zero or a negative value starts a new,
            // empty one.
            if (EditId > 0)
            {
                editModel = await (new PreOrderMenuService()).GetById(EditId);
                // A StatusCode of 0 is treated the same as a missing record: an error is shown and
                // the dialog closes before any order logic is set up.
                if (editModel == null || editModel.StatusCode == 0)
                {
                    await AlertDialog.ShowErrorMessage("要编辑的排菜单不存在");
                    await Close();
                    return;
                }
                consumeLogic = ConsumptionLogic.DeserializeAmountLogic(editModel.Content);
                // Amounts are recalculated right after deserializing, before the item snapshot is
                // taken.
                consumeLogic.CalcConsumptionAmount(false, false, false, false);
                isTemplate = editModel.IsTemplate == 1;
                // The snapshot is made with DeepCloneByEmit, and GoBack compares it with the live
                // items through AreEqual.
                oldItemDatas = ObjectCopyUtil.DeepCloneByEmit(consumeLogic.OrderItems);
            }
            else
            {
                // A new menu starts from one empty OrderModel, wrapped in a ConsumptionLogic whose
                // pay, promo and deposit lists are empty.
                var orderLogic = new OrderModel(new OrderData(), new List<OrderFeeData>(), null);
                consumeLogic = ConsumptionLogic.CreateConsumptionLogic(new ConsumptionData(), new List<ConsumptionPayVModel>(), new List<ConsumptionPromoData>(), new List<ConsumptionDepositData>(), new List<OrderModel>() { orderLogic });
                editModel = new PosPreorderMenuInfo()
                {
                    MenuName = "排菜单" + RMSDateTime.Now.ToString("yyMMddHHmm")
                };
            }

            orderDishInteractive = new CommonOrderDishInteractive(this, consumeLogic, this, OrderDishHelper.OrderDishFromType.PreOrderDish);
            // These lambdas read the fields at call time, so the helper sees the lists that
            // RefreshDishData later reassigns.
            orderDishInteractive.GetAllDishes = () => listDishes;
            orderDishInteractive.GetAllDishTypes = () => listTypes;
            orderDishInteractive.GetCookingMappingDishIdList = () => cookingMappingDishIdList;
            // compOrderDishList is still null during initialization, so the RefreshOrderDishes
            // call at the end of RefreshDishData has no effect here. The first fill happens after
            // render.
            await RefreshDishData();
        }, null, null);
    }

    /// <summary>
    /// 渲染后刷新已点菜品
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        
        // compOrderDishList 引用可用后只刷新一次菜品
        if (!hasRefreshedDishes && compOrderDishList is not null)
        {
            // The flag is set before the await, so the refresh runs only once even if another
            // render happens meanwhile.
            hasRefreshedDishes = true;
            await RefreshOrderDishes();
            StateHasChanged();
        }
    }

    /// <summary>
    /// 刷新菜品数据
    /// </summary>
    /// <returns></returns>
    public async Task RefreshDishData()
    {
        listTypes = DataCache.Instance.DishTypes;

        #region 角色门店点单分配菜品分类判断

        try
        {
            // The lookup runs only while the field is null. A lookup that returns false leaves it
            // null, so it is retried on the next refresh. An exception stores an empty list, which
            // turns the binding filter off for later calls.
            if (bindDishTypeIds == null)
            {
                if (DataCache.Instance.FindBinderDishTypeIdsBySerial(SecurityUtil.ClientId, out var dishTypeIds))
                {
                    bindDishTypeIds = dishTypeIds;
                }
            }
        }
        catch
        {
            bindDishTypeIds = new();
        }

        if (bindDishTypeIds?.Count > 0)
        {
            // A type is kept if it or its parent is bound. For example, binding parent type 10
            // keeps 10 and every child type whose ParentId is 10.
            listTypes = listTypes.FindAll(l => bindDishTypeIds.Contains(l.DishTypeId) || bindDishTypeIds.Contains(l.ParentId));
        }

        #endregion

        allDishList = BusinessLogicBiz.FindDishPriceViewList();
        // Keeps enabled, non-feeding dishes whose type survived the binding filter. Dishes with
        // DishProperty 整品 pass only when IsAllowAloneSale is 1; dishes with any other DishProperty
        // pass regardless.
        var useDishList = allDishList.AsEnumerable().Where(o => o.Dish.IsEnable == 1 && ((o.Dish.DishProperty == DishPropertyType.整品 && o.Dish.Config.IsAllowAloneSale == 1) || o.Dish.DishProperty != DishPropertyType.整品) && o.Dish.IsFeedingDish == 0).Where(o => listTypes.Exists(t => t.DishTypeId == o.DishType.DishTypeId));
        
        #region 角色点单菜品权限

        // With no OrderDishConfigs, every dish left so far stays orderable. Otherwise a dish must
        // be listed itself or belong to a listed type.
        if (!LocalData.CurrentUser.OrderDishConfigs.IsNullOrEmpty())
        {
            // Entries with ItemType 1 supply dish ids, and entries with ItemType 2 supply dish
            // type ids.
            var canOrderDishIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 1).Select(t => t.ItemId).ToHashSet();
            var canOrderDishTypeIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 2).Select(t => t.ItemId).ToHashSet();

            useDishList = useDishList.Where(t => canOrderDishIds.Contains(t.Dish.DishId) || canOrderDishTypeIds.Contains(t.DishType.DishTypeId));
        }

        #endregion

        // useDishList is a deferred query over allDishList, so it is materialized once here.
        listDishes = useDishList.ToList();

        // Groups the request maps by dish id so the interactive helper can look up a dish's
        // mappings directly.
        cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());

        var useDishTypes = listTypes.Where(o => listDishes.Exists(t => t.DishType.DishTypeId == o.DishTypeId));

        // A type stays only if some type holding dishes is that same type with ParentId above 0,
        // or has that type as its parent. Example: child 11 (ParentId 10) has dishes, so both 11
        // and 10 stay. A top-level type 20 that holds dishes directly, with no child holding
        // dishes, is dropped.
        listTypes = listTypes.FindAll(o => useDishTypes.Any(t => (t.DishTypeId == o.DishTypeId && t.ParentId > 0) || t.ParentId == o.DishTypeId));
        // When a DishId appears more than once, only the first price model is kept.
        priceDishMaps = listDishes.GroupBy(g => g.Dish.DishId).ToDictionary(k => k.Key, v => v.FirstOrDefault());

        await RefreshOrderDishes();
    }
 
    /// <summary>
    /// 返回
    /// </summary>
    /// <returns></returns>
    public async Task GoBack()
    {
        // Closing needs no confirmation when the order has no items.
        if (orderDishInteractive.OrderLogic is not null && !orderDishInteractive.OrderLogic.OrderItems.IsNullOrEmpty())
        {
            // A new menu has no snapshot, so any item at all counts as a change.
            if (oldItemDatas.IsNullOrEmpty())
            {

                if (await AlertDialog.ShowConfirm("点单菜品有变化，确定不保存并退出吗？", "操作提示", true) != BootstrapBlazor.Components.DialogResult.Yes)
                {
                    return;
                }
            }
            else
            {
                // For an existing menu, the user is asked only when the live items differ from the
                // snapshot taken at load.
                if (!ObjectCopyUtil.AreEqual(oldItemDatas, orderDishInteractive.OrderLogic.OrderItems))
                {
                    if (await AlertDialog.ShowConfirm("点单菜品有变化，确定不保存并退出吗？", "操作提示", true) != BootstrapBlazor.Components.DialogResult.Yes)
                    {
                        return;
                    }
                }
            }
        }

        await Close();
    }

    /// <summary>
    /// 订单选中事件
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private async Task OnOrderDishItemSelected(ShowOrderItemVModel? item)
    {
        // 刷新购物车菜品数量
        if (item is not null)
        {
            // Errors while refreshing the quantity panel are logged and not rethrown, so a failure
            // there does not break selection.
            try
            {
                if (numOperationComp is not null)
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

    /// <summary>
    /// 是否需要做法或加料
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool HasMustRequest(ShowOrderItemVModel item)
    {
        // Checks the underlying OrderItemData through ConsumptionLogic.NeedMustSelectRequest.
        return ConsumptionLogic.NeedMustSelectRequest(item.Item);
    }

    /// <summary>
    /// 刷新菜品记录
    /// </summary>
    /// <returns></returns>
    public async Task RefreshOrderDishes()
    {
        await RefreshOrderDishes(null);
    }

    /// <summary>
    /// 刷新菜品记录，并选中某项
    /// </summary>
    /// <returns></returns>
    public async Task RefreshOrderDishes(ShowOrderItemVModel? defaultSelected)
    {
        // Does nothing until the list component has rendered and its reference is set.
        if (compOrderDishList is not null)
        {
            await compOrderDishList.ResetAllOrderData(orderDishInteractive.OrderLogic, defaultSelected);
        }
    }

    /// <summary>
    /// 清空购物车
    /// </summary>
    /// <returns></returns>
    public async Task ClearShopCart()
    {
        // Goes through ExecuteOpeation, so it is ignored while another operation or a submit holds
        // the busy flag.
        await ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ClearAllShopCartItem });
    }

    /// <summary>
    /// 确定
    /// </summary>
    /// <returns></returns>
    private bool isExecuteFuncBusinessing = false;
    /// <summary>
    /// Returns at once while the shared busy flag is set. The flag is cleared in the final callback
    /// passed to Invoke.
    /// </summary>
    public override async Task Submit()
    {
        if (isExecuteFuncBusinessing)
        {
            return;
        }
        isExecuteFuncBusinessing = true;
        await Invoke(async () =>
        {
            // A missing name or an empty order returns early without saving, and the dialog stays
            // open.
            if (editModel.MenuName.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入排菜名称");
                return;
            }
            if (orderDishInteractive.OrderLogic.OrderItems.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("您还没有点菜");
                return;
            }

            editModel.IsTemplate = isTemplate ? 1 : 0;
            editModel.Content = ConsumptionLogic.SerializeAmountLogic(orderDishInteractive.OrderLogic);
            editModel.ModifiedBy = LocalData.CurrentStaffId;
            editModel.ModifiedName = LocalData.CurrentStaffName;
            // Every save writes StatusCode 1 and SyncStatus 0, whether the menu is new or edited.
            editModel.StatusCode = 1;
            editModel.SyncStatus = 0;

            // Id 0 marks a new record. Only then are the creator, device and terminal fields and
            // MenuStatus set, so edits keep their original values.
            if (editModel.Id == 0)
            {
                editModel.CreatedBy = LocalData.CurrentStaffId;
                editModel.CreatedName = LocalData.CurrentStaffName;

                editModel.DeviceSn = SecurityUtil.ClientId;
                editModel.TerminalType = 101;
                editModel.TerminalId = LocalData.TerminalId;

                editModel.MenuStatus = 1;
            }

            editModel.TotalAmount = orderDishInteractive.OrderLogic.NeedPayAmount;
            // Counts dish lines but not the items inside packages. Example: a package with
            // quantity 1 whose two inner items are flagged PackageItem, plus a dish with quantity
            // 2, gives 1 + 2 = 3.
            editModel.TotalItemNum = orderDishInteractive.OrderLogic.OrderItems.Where(t => t.ItemType == OrderDishItemType.Item && t.PackageFlag != OrderDishPackageFlag.PackageItem).Sum(t => t.ItemNum);

            // The service receives a DeepCloneByEmit copy of editModel rather than the field
            // itself.
            await (new PreOrderMenuService().SaveAsync(ObjectCopyUtil.DeepCloneByEmit(editModel))).ConfigureAwait(false);

            // Closes with an EditPreOrderMenuDialogResult, whereas GoBack calls Close without one.
            await Close(new EditPreOrderMenuDialogResult());
        }, null, () =>
        {
            isExecuteFuncBusinessing = false;
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// 统一执行各操作方法
    /// </summary>
    /// <param name="opeationEventArg"></param>
    /// <returns></returns>
    public async Task ExecuteOpeation(OrderOpeationEventArg opeationEventArg)
    {
        // Re-entry guard, shared with Submit.
        if (isExecuteFuncBusinessing)
        {
            return;
        }
        
        isExecuteFuncBusinessing = true;
        await Invoke(async () =>
        {
            // Each handled event type maps to one method of the interactive helper. The types
            // further down have empty branches, so for them this only releases the busy flag.
            switch (opeationEventArg.EventType)
            {
                case OrderOpeationEventType.DeleteShopCartItem:
                    // 删除购物车商品
                    await orderDishInteractive.DeleteItem();
                    break;
                case OrderOpeationEventType.ClearAllShopCartItem:
                    // 清空购物车
                    await orderDishInteractive.ClearAll();
                    break;
                case OrderOpeationEventType.AddItemNum:
                    // 加数量
                    await orderDishInteractive.AddItemNum();
                    break;
                case OrderOpeationEventType.SubtractItemNum:
                    // 减数量
                    await orderDishInteractive.SubtractItemNum();
                    break;
                case OrderOpeationEventType.ChangeItemPrice:
                    // 调价
                    await orderDishInteractive.ChangeItemPrice();
                    break;
                case OrderOpeationEventType.ChangeShopCartItemNum:
                    // 改数量
                    await orderDishInteractive.ChangeItemNum();
                    break;
                case OrderOpeationEventType.ChangeShopCartSpec:
                    // 改规格
                    await orderDishInteractive.ChnageItemSpec();
                    break;
                case OrderOpeationEventType.ItemRemark:
                    // 单品备注
                    await orderDishInteractive.ChangeItemRemark();
                    break;
                case OrderOpeationEventType.OrderRemark:
                    // 整单备注
                    await orderDishInteractive.ChangeOrderRemark();
                    break;
                case OrderOpeationEventType.SetFeedingAndCooking:
                    // 加料和做法
                    await orderDishInteractive.ChangeCookingAndFeeding();
                    break;
                case OrderOpeationEventType.ChangePackageDish:
                    // 修改套餐内菜品
                    var pvm = opeationEventArg.Arg as ShowOrderItemVModel;
                    await orderDishInteractive.ChangePackageDish(pvm);
                    break;
                case OrderOpeationEventType.SetShopCartItemTakeout:
                    // 单品外带
                    break;
                case OrderOpeationEventType.ItemDiscountOrReduce:
                    // 折扣
                    break;
                case OrderOpeationEventType.ItemGiftAndCancelGift:
                    // 赠菜
                    break;
                case OrderOpeationEventType.SnackHangBill:
                    // 挂帐
                    break;
                case OrderOpeationEventType.SelectPromoActivity:
                    // 优惠活动
                    break;
                case OrderOpeationEventType.CancelOrder:
                    // 退货
                    break;
                case OrderOpeationEventType.CopyOrderItems:
                    // 复制
                    break;
                case OrderOpeationEventType.SplitOrderItem:
                    // 修改单
                    break;
            }
            await Task.CompletedTask;
        }, null, () =>
        {
            isExecuteFuncBusinessing = false;
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// 必选做法加料未选择监听
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task OnMustRequestSelect(ShowOrderItemVModel item)
    {
        // Unlike ExecuteOpeation, this neither checks nor sets the busy flag.
        await Invoke(async () =>
        {
            await orderDishInteractive.OnMustRequestSelect(item);
        }, null, null);
    }

    /// <summary>
    /// 点击菜品事件
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public async Task OnOrderDish(DishClickEventData data)
    {
        await Invoke(async () =>
        {
            await orderDishInteractive.OnOrderDish(data);
        }, null, null);
    }

    /// <summary>
    /// 获取菜品数据菜品数据
    /// </summary>
    /// <returns></returns>
    private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
    {
        // Before the first refresh, a null listDishes becomes an empty list, while listTypes is
        // passed on unchanged.
        return Tuple.Create(listTypes, listDishes ?? new List<DishPriceModel>());
    }

    /// <summary>
    /// 获取已点菜品购物车数量
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    private decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
    {
        // Counts come from the lines shown in the list component, or from no lines when the
        // component or its Dishes is null.
        return OrderDishHelper.GetDishOrderNums((compOrderDishList?.Dishes?.Select(t => t.Item) ?? Array.Empty<OrderItemData>()).ToList(), arg);
    }

    /// <summary>
    /// 是否可删除
    /// </summary>
    /// <returns></returns>
    private bool CanDelete()
    {
        var item = compOrderDishList?.SelectedItem;
        if (item is not null)
        {
            // Allows only dish lines that are not items inside a package; CanSetCooking uses the
            // same test.
            if (item.Item.ItemType == OrderDishItemType.Item && item.Item.PackageFlag != OrderDishPackageFlag.PackageItem)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 是否可设置做法和加料
    /// </summary>
    /// <returns></returns>
    private bool CanSetCooking()
    {
        var item = compOrderDishList?.SelectedItem;
        if (item is not null)
        {
            if (item.Item.ItemType == OrderDishItemType.Item && item.Item.PackageFlag != OrderDishPackageFlag.PackageItem)
            {
                return true;
            }
        }
        return false;
    }

    private bool CanChangeSpec()
    {
        var item = compOrderDishList?.SelectedItem;
        if (item is not null)
        {
            // Also needs the dish in priceDishMaps with more than one spec, so a dish filtered out
            // of listDishes cannot change spec.
            if (item.Item.ItemType == OrderDishItemType.Item && item.Item.PackageFlag != OrderDishPackageFlag.PackageItem && priceDishMaps.TryGetValue(item.Item.ItemId, out var dish) && dish.Specs.Count > 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 是否可设置备注
    /// </summary>
    /// <returns></returns>
    private bool CanSetRemark()
    {
        var item = compOrderDishList?.SelectedItem;
        if (item is not null)
        {
            // Unlike delete, this also accepts items inside a package, as long as their ItemType
            // is Item.
            if (item.Item.ItemType == OrderDishItemType.Item)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 是否可改价格
    /// </summary>
    /// <returns></returns>
    private bool CanChangePrice()
    {
        var item = compOrderDishList?.SelectedItem;
        if (item is not null)
        {
            // On top of the delete test, this requires IsAllowModifyPrice in the dish config.
            if (item.Item.PackageFlag != OrderDishPackageFlag.PackageItem && item.Item.DishConfig.IsAllowModifyPrice && item.Item.ItemType == OrderDishItemType.Item)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 容器刷新状态
    /// </summary>
    public void ContainerStateHasChanged()
    {
        StateHasChanged();
    }

    /// <summary>
    /// 刷新当前门店的不可点菜品缓存
    /// </summary>
    /// <returns></returns>
    public Task RefreshDishSaleOutCacheData()
    {
        // Completes at once without loading anything.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 检查是否选择了菜品
    /// </summary>
    /// <returns></returns>
    public ShowOrderItemVModel? CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true)
    {
        // Expects compOrderDishList to be set already.
        ShowOrderItemVModel? item = compOrderDishList.SelectedItem;
        if (item == null)
        {
            // With no single selection, exactly one multi-selected line is used instead. Zero or
            // several multi-selected lines throw a MessageException with errMsg or the default
            // text, or return null when throwErrMsg is false.
            if (compOrderDishList.MultipleSelectedItems.Count == 1)
            {
                return compOrderDishList.MultipleSelectedItems.FirstOrDefault();
            }
            else
            {
                if (throwErrMsg)
                {
                    throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
                }
            }
        }
        return item;
    }
}
