/*
 * Applies one mobile POS dish action to a single consumption and returns the order state that
 * results. The method checks the request, loads a consumption service for the given consumption
 * and order context, and then switches on the operation type to call the matching
 * consumption-service method. Sensitive edits first pass a role check. Branches that need more
 * input read it from the request through ParseDishOperationParam, and they take operator identity
 * from the current service-context user. After the switch, contexts other than Snack call
 * FlushPending, and the result is always built from the same consumption service.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DishOperationType = DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums.DishOperationType;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// Every input problem found here surfaces as a MessageException, which carries a user-facing
    /// message. The unsupported-type case throws only after the consumption service has been
    /// loaded, but before anything is flushed.
    /// </summary>
    public async Task<OrderLogicResult> DishOperation(DishOperationRequest request)
    {
        if (request == null)
        {
            throw new MessageException("参数错误");
        }

        // An empty key list is rejected up front, so every branch below can assume at least one
        // dish key.
        if (request.DishKeys.IsNullOrEmpty())
        {
            throw new MessageException("请选择菜品");
        }

        // The value is cast without a range check; any value with no matching case reaches the
        // default branch and throws.
        var operationType = (DishOperationType)request.OperationType;
        // The snack check runs before the consumption service is loaded, so a disallowed snack
        // operation fails without loading any order data.
        ValidateSnackDishOperation(request.OrderContextType, operationType);
        var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        var currentUser = ServiceContext.Current.User;
        // With no current user these fall back to 0 and an empty name. They fill the Operator
        // fields, which stay separate from the Auth fields that come from GetAuthorizedLoginInfo.
        var authId = currentUser?.StaffId ?? 0;
        var authName = currentUser?.DisplayName ?? string.Empty;

        switch (operationType)
        {
            case DishOperationType.AddDish:
            case DishOperationType.MergeDish:
                var editItems = ParseDishOperationParam<List<OrderItemData>>(request);
                if (editItems.IsNullOrEmpty())
                {
                    throw new MessageException("编辑数据不能为空");
                }

                // The first entry is the edited dish itself, and any further entries are its child
                // items.
                var editItem = editItems.FirstOrDefault();
                // The null-forgiving operator holds because the list was checked as non-empty just
                // above.
                if (editItem!.ItemType != OrderDishItemType.Dish)
                {
                    throw new MessageException("当前菜品不允许修改");
                }

                // Package, multi and cohere dishes update their children instead: for a list
                // [parent, childA, childB], the call receives parent.GroupUniFlag, parent.Remark
                // and [childA, childB].
                if (editItem.PackageFlag == OrderDishPackageFlag.Yes ||
                    editItem.MultiFlag == OrderDishMultiFlag.Yes ||
                    editItem.CohereFlag == OrderDishCohereFlag.Yes)
                {
                    await consumptionService.ChangeShopCartChildItemInfo(
                        editItem.GroupUniFlag,
                        editItem.Remark,
                        editItems.Skip(1).ToList());
                    break;
                }

                // A plain dish is edited by its selected keys, using the whole edit list.
                await consumptionService.ChangeShopCartItems(request.DishKeys, editItems);
                break;

            case DishOperationType.ReturnOrder:
                // The parsed parameter may be null; in that case PrintKitBill below defaults to
                // true.
                var returnParam = ParseDishOperationParam<DishOperationReturnParam>(request);
                CheckRole(PosOperateType.C_14_12_PosEditing, "");
                // This one dictionary feeds both return calls, so both act on the same items and
                // quantities.
                var itemAmounts = BuildItemAmountDictionary(consumptionService.OrderLogic, request.DishKeys);
                var authLoginInfo = GetAuthorizedLoginInfo();
                // This step runs before the consumption-side return and receives a clone of the
                // order items rather than the live list that the service keeps using.
                await ReturnOrderItemsAsync(
                    consumptionService.OrderLogic.Consumption.Id,
                    consumptionService.OrderLogic.OrderItems.DeepCloneByEmit(),
                    itemAmounts,
                    authLoginInfo);
                // The operator (the current user) and the authorizer (the authorized login) are
                // recorded separately, so the two can be different staff.
                await consumptionService.ReturnOrderItem(new ReturnOrderItemParamVModel
                {
                    ItemIdNumMaps = itemAmounts,
                    ReasonName = GetRemark(returnParam),
                    OperatorId = authId,
                    OperatorName = authName,
                    AuthId = authLoginInfo.StaffId,
                    AuthName = authLoginInfo.DisplayName,
                    PrintKitBill = returnParam?.PrintKitBill ?? true,
                    ReturnType = OrderDishReturnType.Normal
                });
                break;

            case DishOperationType.CancelReturnOrder:
                CheckRole(PosOperateType.C_14_34_PosEditing, "");
                await consumptionService.CancelReturnOrderItem(request.DishKeys);
                break;

            case DishOperationType.ManualOrderItemDiscount:
                var discountValue = ParseDishOperationParam<DishOperationDiscountParam>(request);
                // A missing parameter, or a value of zero or less, is rejected whatever the
                // discount type.
                if (discountValue == null || discountValue.OperationValue <= 0)
                {
                    throw new MessageException("请输入有效的折扣或减免金额");
                }

                // Only DiscountType 2 selects AMOUNT; every other value, 0 included, is treated as
                // COMMON.
                var discountType = discountValue.DiscountType == 2
                    ? ManualItemDiscountParamVModel.DiscountType.AMOUNT
                    : ManualItemDiscountParamVModel.DiscountType.COMMON;

                // COMMON and AMOUNT discounts need different roles. The cancel branches further
                // down check the same two roles for undoing each kind.
                if (discountType == ManualItemDiscountParamVModel.DiscountType.COMMON)
                {
                    CheckRole(PosOperateType.C_14_15_PosEditing, "");
                }
                else
                {
                    CheckRole(PosOperateType.C_14_16_PosEditing, "");
                }

                // A COMMON value must be strictly between 0 and 10: 8.5 passes, while 10 and 12
                // are rejected. AMOUNT values have no upper bound at this point.
                if (discountType == ManualItemDiscountParamVModel.DiscountType.COMMON &&
                    discountValue.OperationValue >= 10)
                {
                    throw new MessageException("折扣范围在0到10之间");
                }

                var discountParam = new ManualItemDiscountParamVModel
                {
                    GroupUniFlags = request.DishKeys,
                    DiscountOrAmount = discountValue.OperationValue,
                    Type = discountType,
                    ReasonId = discountValue.ReasonId,
                    ReasonName = GetRemark(discountValue),
                    OperatorId = authId,
                    OperatorName = authName
                };
                // The helper runs first, and then the same parameter object is stored on the
                // consumption through SetItemManualDiscount.
                await ApplyManualItemDiscountAsync(consumptionService, discountParam);
                await consumptionService.SetItemManualDiscount(discountParam);
                break;

            case DishOperationType.ManualOrderItemPresent:
                var giftParam = ParseDishOperationParam<DishOperationGiftParam>(request);
                // The gift needs an item-to-quantity map; the dish keys alone do not say how many
                // to present.
                if (giftParam == null || giftParam.ItemIdNumMaps.IsNullOrEmpty())
                {
                    throw new MessageException("请选择赠送菜品");
                }

                CheckRole(PosOperateType.C_14_13_PosEditing, "");
                var operatorInfo = GetAuthorizedLoginInfo();

                // Present-related promotions are revoked against a clone of the items before the
                // gift is applied, using the authorized login as the actor.
                await RevokePresentPromotionsAsync(
                    consumptionService.OrderLogic.Consumption,
                    consumptionService.OrderLogic.ConsumptionPromos,
                    consumptionService.OrderLogic.OrderItems.DeepCloneByEmit(),
                    giftParam.ItemIdNumMaps,
                    operatorInfo);

                // Only the first dish key goes into UniFlag; which items are gifted, and how many,
                // comes from ItemIdNumMaps.
                await consumptionService.OrderItemPresent(new ManualPresentParamVModel
                {
                    UniFlag = request.DishKeys.FirstOrDefault(),
                    ItemIdNumMaps = giftParam.ItemIdNumMaps,
                    ReasonName = GetRemark(giftParam),
                    OperatorId = authId,
                    OperatorName = authName,
                    AuthId = operatorInfo.StaffId,
                    AuthName = operatorInfo.DisplayName,
                });
                break;

            case DishOperationType.CancelPresentOrderItem:
                // Cancelling a gift checks the same role as presenting one.
                CheckRole(PosOperateType.C_14_13_PosEditing, "");
                await consumptionService.CancelPresent(request.DishKeys);
                break;

            case DishOperationType.CancelItemManualDiscount:
                CheckRole(PosOperateType.C_14_15_PosEditing, "");
                await consumptionService.CancelManualItemDiscount(request.DishKeys);
                break;

            case DishOperationType.CancelItemManualReduce:
                CheckRole(PosOperateType.C_14_16_PosEditing, "");
                await consumptionService.CancelManualItemReduce(request.DishKeys);
                break;

            case DishOperationType.ChangeDishPrice:
                // Unlike the discount branch, the role check here comes before the parameter is
                // parsed.
                CheckRole(PosOperateType.C_14_19_PosEditing, "");
                var changePriceParam = ParseDishOperationParam<DishOperationChangePriceParam>(request);
                if (changePriceParam == null || changePriceParam.OperationValue <= 0)
                {
                    throw new MessageException("Please input a valid price");
                }

                foreach (var key in request.DishKeys)
                {
                    // If no item matches the key, item is null and the recorded OriginalPrice
                    // falls back to 0.
                    var item = consumptionService.OrderLogic?.OrderItems?.FirstOrDefault(a => a.GroupUniFlag == key);
                    // An existing OriginalPrice above 0 is kept, so repeated changes keep the
                    // first base price. For example, a dish first changed from 30 to 25 and then
                    // to 20 still records 30. Each key is updated in turn with the same new price
                    // and the local time.
                    await consumptionService.ChangeItemPrice(key, new ChangePriceExtraVModel
                    {
                        OriginalPrice = item?.ChangePriceExtraVm?.OriginalPrice > 0
                            ? item.ChangePriceExtraVm.OriginalPrice
                            : item?.ItemOriginPrice ?? 0,
                        LastPrice = changePriceParam.OperationValue,
                        LastChangeTime = DateTime.Now,
                        Reason = GetRemark(changePriceParam),
                        ReasonId = changePriceParam.ReasonId,
                        OperatorId = authId,
                        OperatorName = authName
                    });
                }

                break;

            case DishOperationType.CheckAddedItems:
                // Checking added items, checking dishes, syncing, packing boxes and locking are
                // handed to helpers that receive the same consumption service and keys.
                await CheckAddedItemsAsync(consumptionService, request.DishKeys);
                break;

            case DishOperationType.CheckDishes:
                await CheckDishesAsync(consumptionService, request.DishKeys);
                break;

            case DishOperationType.SyncDishes:
                await SyncDishesAsync(consumptionService, request.DishKeys);
                break;

            case DishOperationType.PackingBox:
                await GetPackingBoxChildItems(consumptionService, request.DishKeys);
                break;

            case DishOperationType.CrossDish:
                // No role check is made before crossing items in this branch.
                await consumptionService.CrossItems(new CrossItemParamVModel
                {
                    ItemUniKeys = request.DishKeys,
                    OperatorId = authId,
                    OperatorName = authName
                });
                break;

            case DishOperationType.LockDishes:
                await LockDishesAsync(consumptionService, request.DishKeys);
                break;

            case DishOperationType.RepairPrintOrderItem:
                // Without a parameter, the print flags keep the default values of a freshly
                // constructed object.
                var repairPrintParam = ParseDishOperationParam<DishOperationPrintKitchenParam>(request) ??
                                       new DishOperationPrintKitchenParam();
                await consumptionService.RepairPrintKitBill(
                    request.DishKeys,
                    repairPrintParam.PrintSingleBill,
                    repairPrintParam.PrintTotalBill);
                break;

            case DishOperationType.CancelSuitMenuOrderItem:
                // Removing a set-menu item needs its own role.
                CheckRole(PosOperateType.C_14_35_PosEditing, "");
                await consumptionService.RemoveShopCartItem(request.DishKeys);
                break;

            case DishOperationType.SplitDish:
                var splitParam = ParseDishOperationParam<DishOperationValueParam>(request);
                if (splitParam == null || splitParam.OperationValue <= 0)
                {
                    throw new MessageException("拆菜数量必须大于0");
                }

                // The cast truncates toward zero, so a value of 2.7 splits off 2.
                var splitItemNum = (int)splitParam.OperationValue;
                // Only the first key is split, even if more keys were sent.
                var splitItemKey = request.DishKeys.FirstOrDefault();
                // The list is non-empty, but its first key can still be blank, so it is checked
                // again here.
                if (splitItemKey.IsNullOrWhiteSpace())
                {
                    throw new MessageException("请选择要拆分的菜品");
                }

                await consumptionService.SplitOrderItem(splitItemKey, splitItemNum);
                break;

            case DishOperationType.CopyDish:
                // Keys are mapped to item Ids; keys without a matching item are dropped, and a
                // null item list gives an empty Id list.
                var itemIds = consumptionService.OrderLogic?.OrderItems
                                  ?.Where(item => request.DishKeys.Contains(item.GroupUniFlag))
                                  .Select(item => item.Id)
                                  .ToList()
                              ?? [];
                var copyParam = ParseDishOperationParam<CopyDishOperationParam>(request);
                var tables = copyParam?.TableOrderIdMaps?.Select(item => Tuple.Create(item.TableId, item.OrderId))
                    .ToList();
                // The current main order's table and order are used only when no map was supplied
                // at all; a supplied empty map stays empty.
                tables ??= [
                    Tuple.Create(consumptionService.OrderLogic.MainOrder.Order.TableId,
                        consumptionService.OrderLogic.MainOrder.Order.Id)
                ];
                // When no copy type is given, 3 is passed on as it stands.
                var type = copyParam?.CopyType ?? 3;
                await consumptionService.CopyOrderItems(new CopyOrderItemParamVModel
                {
                    ItemIds = itemIds,
                    TableOrderIdMaps = tables,
                    CopyType = type,
                    OperatorId = authId,
                    OperatorName = authName
                });
                break;

            case DishOperationType.ChangeDishCommissionStaff:
                var commissionParam = ParseDishOperationParam<DishOperationCommissionParam>(request) ??
                                      new DishOperationCommissionParam();
                // A StaffId of zero or less passes null as the commission staff instead of looking
                // one up in the cache.
                var commissionStaff = commissionParam.StaffId > 0
                    ? DataCache.Instance.GetStaffById(commissionParam.StaffId)
                    : null;
                await consumptionService.ChangeOrderedDishCommissionStaff(commissionStaff, request.DishKeys);
                break;

            case DishOperationType.MoveDish:
                var moveParam = ParseDishOperationParam<MoveDishOperationParam>(request);
                // Both the target table and the target order must be positive Ids.
                if (moveParam == null || moveParam.TableId <= 0 || moveParam.OrderId <= 0)
                {
                    throw new MessageException("请选择目标桌台");
                }

                // The target is compared with the tables of every order in this consumption, not
                // only the main order.
                if (consumptionService.OrderLogic.Orders.Any(order => order.Order.TableId == moveParam.TableId))
                {
                    throw new MessageException("目标桌台不能为当前桌台");
                }

                var sourceItemIds = consumptionService.OrderLogic?.OrderItems
                                        ?.Where(item => request.DishKeys.Contains(item.GroupUniFlag))
                                        .Select(item => item.Id)
                                        .ToList()
                                    ?? [];
                // Keys that match no item are dropped, so a request whose keys all miss fails here
                // instead of sending an empty move.
                if (sourceItemIds.Count == 0)
                {
                    throw new MessageException("未找到要移动的菜品");
                }

                await consumptionService.ItemSwitchOrder(new ItemSwitchOrderParam
                {
                    OrderItemIds = sourceItemIds,
                    AimOrderId = moveParam.OrderId,
                    AimTableId = moveParam.TableId,
                    OperatorId = authId,
                    OperatorName = authName
                });
                break;

            case DishOperationType.EditOrderedDishWeight:
                // Editing weight checks its role before the parameter is read.
                CheckRole(PosOperateType.C_14_17_PosEditing, "");
                var weightParam = ParseDishOperationParam<DishOperationEditWeightParam>(request);
                if (weightParam == null || weightParam.ItemNum <= 0)
                {
                    throw new MessageException("请输入菜品重量");
                }

                var weightItemKey = request.DishKeys.FirstOrDefault();
                if (weightItemKey.IsNullOrWhiteSpace())
                {
                    throw new MessageException("请选择菜品");
                }

                // The order-unit quantity and the weight-bill print flag are passed through
                // exactly as they came in the request.
                await consumptionService.ConfirmItemWeight(
                    weightItemKey,
                    weightParam.ItemNum,
                    weightParam.OrderUnitNum,
                    weightParam.PrintWeightBill);
                break;

            default:
                throw new MessageException("Unsupported dish operation");
        }

        // Snack contexts skip FlushPending; all other contexts flush after every successful
        // operation.
        if (request.OrderContextType != MPosOrderContextType.Snack)
        {
            await FlushPending();
        }

        // The result is built from the consumption service's state after the branch has run.
        var result = BuildOrderLogicResult(consumptionService);
        return result;
    }
}
