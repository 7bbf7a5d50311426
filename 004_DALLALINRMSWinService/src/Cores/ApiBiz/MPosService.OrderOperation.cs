/*
 * Runs one mPOS order action, chosen by request.OperationType, against a consumption and returns
 * the resulting order state. The request is checked first: every operation except 联台, 取消联台 and
 * 修改联台 needs a positive ConsumptionId unless the context is Shopping. Next a ConsumptionService is
 * loaded when there is a consumption to load, and the switch runs the chosen case. Each case reads
 * its own typed body through ConvertRequestBody and checks roles through CheckRole or an approver.
 * ServiceContext.Current.User supplies the operator id and name throughout. FlushPending then runs
 * for non-Shopping contexts, and the result is built from whatever consumptionService holds at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// The returned LogicResult comes from consumptionService after the switch. For 联台 and 取消联台
        /// in a non-Shopping context with ConsumptionId 0, no service is ever loaded, so
        /// BuildOrderLogicResult receives null.
        /// </summary>
        public async Task<OrderOperationResult> OrderOperation(OrderOperationRequest request)
        {
            if (request == null)
            {
                throw new MessageException("参数错误");
            }

            // Casting an int to an enum does not reject undefined values. Such a value reaches the
            // default branch and throws, unless ValidateSnackOrderOperation rejects it first.
            var eventType = (OrderOperationEventType)request.OperationType;
            ValidateSnackOrderOperation(request.OrderContextType, eventType);
            // The three group operations take their order and consumption ids from the body, and
            // Shopping loads by context, so only they skip this check. Example: 预结 with
            // ConsumptionId 0 outside Shopping throws here.
            if (eventType != OrderOperationEventType.联台
                && eventType != OrderOperationEventType.取消联台
                && eventType != OrderOperationEventType.修改联台
                && request.OrderContextType != MPosOrderContextType.Shopping
                && request.ConsumptionId <= 0)
            {
                throw new MessageException("消费单ID不能为空");
            }

            ConsumptionService consumptionService = null;
            // consumptionService stays null when neither condition holds. The check above means
            // only the three group operations can reach the switch that way.
            if (request.OrderContextType == MPosOrderContextType.Shopping || request.ConsumptionId > 0)
            {
                consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            }

            switch (eventType)
            {
                // The body is validated before CheckRole, so a malformed request fails without a
                // role check. The operator falls back to 0 and "" when no user is set.
                case OrderOperationEventType.换桌:
                    ChangeTableParam changeParam = ConvertRequestBody<ChangeTableParam>(request);
                    if (changeParam == null || changeParam.TableId <= 0)
                    {
                        throw new MessageException("目标桌台ID不能为空");
                    }
                    CheckRole(PosOperateType.换桌);
                    await consumptionService.ChangeOrderTable(new ChangeOrderTableParamVModel
                    {
                        TableId = changeParam.TableId,
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? ""
                    });
                    break;

                // 预结 reads no body and acts only on the loaded consumption.
                case OrderOperationEventType.预结:
                    CheckRole(PosOperateType.预结);
                    await consumptionService.OrderPreSettle(new OrderPreSettleParam
                    {
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? ""
                    });
                    break;

                // Only ToOrderId is passed on. ToConsumptionId is checked for being positive but
                // is not used further.
                case OrderOperationEventType.并单:
                    MergeOrderParam mergeParam = ConvertRequestBody<MergeOrderParam>(request);
                    if (mergeParam == null || mergeParam.ToConsumptionId <= 0 || mergeParam.ToOrderId <= 0)
                    {
                        throw new MessageException("目标订单信息不能为空");
                    }
                    CheckRole(PosOperateType.并单);
                    // The merge runs on a service built fresh from the shop cart for
                    // request.ConsumptionId, not on the service loaded above. The returned result
                    // is still built from that earlier consumptionService.
                    var cService = await ConsumptionService.CreateConsumptionServiceFromShopCart(request.ConsumptionId);
                    await cService.MergeOrder(new MergeOrderParamVModel
                    {
                        FromOrderId = request.OrderId,
                        ToOrderId = mergeParam.ToOrderId,
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? ""
                    });
                    break;

                // IsNullOrEmpty guards the null case before Count is read. Count < 2 then rejects
                // a single table, so grouping always needs at least two tables.
                case OrderOperationEventType.联台:
                    GroupOrderParam groupParam = ConvertRequestBody<GroupOrderParam>(request);
                    if (groupParam == null || groupParam.Tables.IsNullOrEmpty() || groupParam.Tables.Count < 2)
                    {
                        throw new MessageException("联台参数错误，至少需要2个桌台");
                    }
                    // CheckRole's return value is the approving staff member. Its StaffId and
                    // BuildStaffLabel output become the AuthId and AuthName sent with the
                    // grouping.
                    var groupApprover = CheckRole(PosOperateType.联台);
                    await ConsumptionService.GroupOrders(new GroupOrdersParamVModel
                    {
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? "",
                        AuthId = groupApprover.StaffId,
                        AuthName = BuildStaffLabel(groupApprover),
                        Tables = groupParam.Tables.Select(x => new GroupOrdersTableParamVModel
                        {
                            TableId = x.TableId,
                            OrderId = x.OrderId
                        }).ToList()
                    });
                    break;

                // Ungrouping checks the same 联台 role. It takes the consumption id and order ids
                // from the body rather than from request.ConsumptionId.
                case OrderOperationEventType.取消联台:
                    CancelGroupOrderParam cancelGroupParam = ConvertRequestBody<CancelGroupOrderParam>(request);
                    if (cancelGroupParam == null || cancelGroupParam.ConsumptionId <= 0 || cancelGroupParam.OrderIds.IsNullOrEmpty())
                    {
                        throw new MessageException("取消联台参数错误");
                    }
                    CheckRole(PosOperateType.联台);
                    await ConsumptionService.RemoveGroupOrder(cancelGroupParam.ConsumptionId, cancelGroupParam.OrderIds);
                    break;

                // Rebuilds an existing group from a complete desired table list. The current group
                // is the set of non-empty tables whose current order belongs to
                // CurrentConsumptionId. Tables to drop and tables to add are found by diffing that
                // set against the body.
                case OrderOperationEventType.修改联台:
                    ChangeGroupOrderParam changeGroupParam = ConvertRequestBody<ChangeGroupOrderParam>(request);
                    if (changeGroupParam == null
                        || changeGroupParam.CurrentConsumptionId <= 0
                        || changeGroupParam.Tables.IsNullOrEmpty()
                        || changeGroupParam.Tables.Count < 2)
                    {
                        throw new MessageException("修改联台参数错误，至少需要2个桌台");
                    }

                    var changeGroupApprover = CheckRole(PosOperateType.联台);
                    var orderDal = new OrderBusiness();
                    // This snapshot is taken before any write. It is used both to work out the
                    // diff and to validate every table being added.
                    var orderList = await orderDal.FindTableOrderList().ConfigureAwait(false);
                    var currentTables = orderList.Where(x =>
                        x.CurrentOrder != null
                        && x.CurrentOrder.ConsumptionId == changeGroupParam.CurrentConsumptionId
                        && !x.IsEmpty).ToList();
                    var currentTableIds = currentTables.Select(x => x.TableId).ToHashSet();
                    var finalTableIds = changeGroupParam.Tables.Select(x => x.TableId).ToHashSet();
                    // Example: current group {1,2,3} and a body of {2,3,4} gives tables to remove
                    // [1] and added [4]. Table 4 is added because it is not in the current set.
                    var currentTableIdsToRemove = currentTables.Where(x => !finalTableIds.Contains(x.TableId)).ToList();
                    // A table is also treated as added when it is sent with OrderId <= 0, even if
                    // it is already in the group. So {2 with OrderId 0} lands in addedTables while
                    // being current.
                    var addedTables = changeGroupParam.Tables.Where(x =>
                        x.OrderId <= 0 || !currentTableIds.Contains(x.TableId)).ToList();

                    // Every added table is checked against the snapshot. It must exist, have no
                    // share order, not already have a positive GroupSerial, and not be a banquet.
                    // Non-empty tables must also have no payment, no coupon promo and no deposit.
                    // Any failure throws before the transaction opens, so nothing has been written
                    // yet.
                    foreach (var addedItem in addedTables)
                    {
                        var existingTable = orderList.FirstOrDefault(x => x.TableId == addedItem.TableId);
                        if (existingTable == null)
                        {
                            throw new MessageException("桌台不存在");
                        }
                        if (existingTable.HasShareOrder)
                        {
                            throw new MessageException($"桌台[{existingTable.DisplayTableName}]存在拼桌，不能联台");
                        }
                        if (existingTable.CurrentOrder?.GroupSerial > 0)
                        {
                            throw new MessageException($"桌台[{existingTable.DisplayTableName}]已是联台，不能重复联台");
                        }
                        if (existingTable.CurrentOrder?.BanquetType > 0)
                        {
                            throw new MessageException($"桌台[{existingTable.DisplayTableName}]为宴席，不能联台");
                        }
                        // Empty tables skip the payment, coupon and deposit checks. They are still
                        // validated by the earlier checks.
                        if (!existingTable.IsEmpty)
                        {
                            if (existingTable.OrderLogic.ExistsPay)
                            {
                                throw new MessageException($"桌台[{existingTable.DisplayTableName}]有支付，请撤销支付再重试");
                            }
                            if (existingTable.OrderLogic.ConsumptionPromos.Any(x => x.PromoType == OrderPromoType.优惠券))
                            {
                                throw new MessageException($"桌台[{existingTable.DisplayTableName}]有票券优惠，请先撤销再重试");
                            }
                            if (existingTable.OrderLogic.ConsumptionDeposits.Count > 0)
                            {
                                throw new MessageException($"桌台[{existingTable.DisplayTableName}]有订金，请先撤销再重试");
                            }
                        }
                    }

                    // 修改联台需要保证原子性，避免移出后新增失败导致原联台被清空
                    var dbProvider = orderDal.GetDb();
                    // Both the removal and the addition receive dbProvider, so they run in the
                    // context opened here. Commit is reached only if both steps finish without
                    // throwing.
                    using (var tran = dbProvider.CreateContext(dbProvider.Ado.IsNoTran()))
                    {
                        if (!currentTableIdsToRemove.IsNullOrEmpty())
                        {
                            // Only removed tables with a positive OrderId are sent. A current
                            // table whose OrderId is 0 or less is left out of the call.
                            var orderIdsToRemove = currentTableIdsToRemove.Where(x => x.OrderId > 0).Select(x => x.OrderId).ToList();
                            if (!orderIdsToRemove.IsNullOrEmpty())
                            {
                                await ConsumptionService.RemoveGroupOrder(changeGroupParam.CurrentConsumptionId, orderIdsToRemove, false, dbProvider);
                            }
                        }
                        if (!addedTables.IsNullOrEmpty())
                        {
                            // The list is read again after the removal step to choose a main table
                            // for the additions. The match also requires membership in
                            // finalTableIds, so a table being removed is never picked even if it
                            // is still listed.
                            var latestOrderList = await orderDal.FindTableOrderList().ConfigureAwait(false);
                            var oriTableOrder = latestOrderList.FirstOrDefault(x =>
                                x.CurrentOrder != null
                                && x.CurrentOrder.ConsumptionId == changeGroupParam.CurrentConsumptionId
                                && finalTableIds.Contains(x.TableId)
                                && !x.IsEmpty);
                            // Example: current {1,2,3} and final {2,3,4} picks table 2 or 3,
                            // whichever comes first in the list. If none of the final tables still
                            // belongs to the consumption, this throws before Commit.
                            if (oriTableOrder == null)
                            {
                                throw new MessageException("联台主台数据异常");
                            }

                            await ConsumptionService.AddGroupOrders(new GroupAddOrdersParamVModel
                            {
                                OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                                OperatorName = ServiceContext.Current.User?.DisplayName ?? "",
                                AuthId = changeGroupApprover.StaffId,
                                AuthName = BuildStaffLabel(changeGroupApprover),
                                MainOrder = new GroupOrdersTableParamVModel
                                {
                                    TableId = oriTableOrder.TableId,
                                    OrderId = oriTableOrder.OrderId
                                },
                                Tables = addedTables.Select(x => new GroupOrdersTableParamVModel
                                {
                                    TableId = x.TableId,
                                    OrderId = x.OrderId
                                }).ToList()
                            }, dbProvider);
                        }
                        tran.Commit();
                    }
                    // The service is rebuilt for CurrentConsumptionId, so the returned result
                    // describes the regrouped consumption and not whatever request.ConsumptionId
                    // loaded.
                    consumptionService = await ConsumptionService.CreateConsumptionServiceFromShopCart(changeGroupParam.CurrentConsumptionId);
                    break;

                // A blank or whitespace Remark falls back to the fixed reason text. PrintKitBill
                // is always true here.
                case OrderOperationEventType.作废:
                    CheckRole(PosOperateType.作废);
                    await consumptionService.CancelOrder(new CancelOrderParamVModel
                    {
                        ReasonName = string.IsNullOrWhiteSpace(request.Remark) ? "MPOS作废" : request.Remark,
                        PrintKitBill = true,
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty
                    });
                    break;

                // This case toggles the lock. A LockStatus of 1 unlocks, and any other value
                // locks. No CheckRole call guards either path.
                case OrderOperationEventType.解锁:
                    if (consumptionService.OrderLogic.MainOrder.Order.LockStatus == 1)
                    {
                        await consumptionService.UnLockOrder();
                    }
                    else
                    {
                        await consumptionService.LockOrder(new LockOrderParamVModel
                        {
                            OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                            OperatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty
                        });
                    }
                    break;

                case OrderOperationEventType.打印预结单:
                    await consumptionService.PrintPreSettleBill();
                    break;

                case OrderOperationEventType.补打小票:
                    await consumptionService.RepairPrintTableBill();
                    break;

                // A missing body or empty Remarks list sends an empty list, which sets the remarks
                // to nothing instead of throwing.
                case OrderOperationEventType.设置表头:
                    EditOrderRemarkParam remarkParam = ConvertRequestBody<EditOrderRemarkParam>(request);
                    if (remarkParam == null || remarkParam.Remarks.IsNullOrEmpty())
                    {
                        await consumptionService.SetOrderRemarks(new List<string>());
                    }
                    else
                    {
                        await consumptionService.SetOrderRemarks(remarkParam.Remarks);
                    }
                    break;

                // The ActivityId must be positive. It is passed straight to ManualUsePromoActivity
                // with no lookup in the current promos.
                case OrderOperationEventType.手动选择促销活动:
                    UsePromoActivityParam usePromoParam = ConvertRequestBody<UsePromoActivityParam>(request);
                    if (usePromoParam == null || usePromoParam.ActivityId <= 0)
                    {
                        throw new MessageException("活动ID不能为空");
                    }
                    await consumptionService.ManualUsePromoActivity(usePromoParam.ActivityId);
                    break;

                case OrderOperationEventType.清除促销活动:
                    UsePromoActivityParam cancelParam = ConvertRequestBody<UsePromoActivityParam>(request);
                    if (cancelParam == null || cancelParam.ActivityId <= 0)
                    {
                        throw new MessageException("促销活动ID不能为空");
                    }
                    // The promo is found by ActivityId before clearing, so its PromoType is still
                    // known after ClearPromoByActivityId has run.
                    var selectedPromoData = consumptionService.OrderLogic.ConsumptionPromos?.FirstOrDefault(x => x.ActivityId == cancelParam.ActivityId);
                    if (selectedPromoData == null)
                    {
                        throw new MessageException("促销活动不存在");
                    }
                    await consumptionService.ClearPromoByActivityId(cancelParam.ActivityId);
                    // After a coupon promo is cleared, ProcessCardAsync runs for the order's card.
                    // The card id is 0 when no CardInfo is present.
                    if (selectedPromoData.PromoType == OrderPromoType.优惠券)
                    {
                        await ProcessCardAsync(consumptionService, consumptionService.OrderLogic.CardInfo?.CardId ?? 0);
                    }
                    break;

                case OrderOperationEventType.撤销促销活动:
                    RevokePromoParam revokeParam = ConvertRequestBody<RevokePromoParam>(request);
                    if (revokeParam == null || revokeParam.PromoId <= 0)
                    {
                        throw new MessageException("促销活动ID不能为空");
                    }
                    // Revoking looks up by PromoId, unlike the case above, which matches
                    // ActivityId.
                    var revokedPromoData = consumptionService.OrderLogic.ConsumptionPromos?.FirstOrDefault(x => x.PromoId == revokeParam.PromoId);
                    if (revokedPromoData == null)
                    {
                        throw new MessageException("促销活动不存在");
                    }

                    // There are three paths. Coupons are refunded and the card reprocessed. The
                    // 自动抹零 promo code is cleared with ClearAutoRoundOffPromo. Anything else is
                    // cleared by the found promo's ActivityId.
                    if (revokedPromoData.PromoType == OrderPromoType.优惠券)
                    {
                        await consumptionService.RefundCoupons();
                        await ProcessCardAsync(consumptionService, consumptionService.OrderLogic.CardInfo?.CardId ?? 0);
                    }
                    else if (revokedPromoData.PromoCode == RightsPromoPackageBizCode.自动抹零)
                    {
                        await consumptionService.ClearAutoRoundOffPromo();
                    }
                    else
                    {
                        await consumptionService.ClearPromoByActivityId(revokedPromoData.ActivityId);
                    }
                    break;

                // When no whole-order manual discount exists, this case does nothing and does not
                // throw.
                case OrderOperationEventType.清除整单打折:
                    if (consumptionService.OrderLogic.ExistsWholeOderManualDiscount())
                    {
                        await consumptionService.CancelWholeOrderManualDiscount();
                    }
                    break;

                case OrderOperationEventType.整单打折:
                    var wholeDiscountParam = ConvertRequestBody<WholeOrderDiscountParam>(request);
                    // A DiscountOrAmount of 0 or below throws. Example: 0 fails here, while 8.5
                    // with DiscountType 1 is built as a Rate discount.
                    if (wholeDiscountParam == null
                        || wholeDiscountParam.DiscountOrAmount <= 0)
                    {
                        throw new MessageException("数据已发生变化");
                    }
                    var wholeOrderDiscount = new ManualOrderDiscountParamVModel
                    {
                        IsForce = wholeDiscountParam.IsForce,
                        ReasonId = wholeDiscountParam.ReasonId,
                        ReasonName = wholeDiscountParam.ReasonName ?? "MPOS整单折免",
                        DiscountOrAmount = wholeDiscountParam.DiscountOrAmount,
                        Type = wholeDiscountParam.DiscountType == 1
                            ? ManualOrderDiscountParamVModel.DiscountType.Rate
                            : ManualOrderDiscountParamVModel.DiscountType.Amount
                    };
                    // The same ManualOrderDiscountParamVModel instance goes to
                    // ApplyManualOrderDiscountAsync first and then to SetOrderManualDiscount. No
                    // CheckRole call precedes either.
                    await ApplyManualOrderDiscountAsync(consumptionService, wholeOrderDiscount);
                    await consumptionService.SetOrderManualDiscount(wholeOrderDiscount);
                    break;

                // The role check runs before the body is read. The approver from
                // GetAuthorizedLoginInfo must then pass EnsureFreeOrderPermission for this
                // consumption's TotalOriginAmount before the free order is issued.
                case OrderOperationEventType.整单免单:
                    CheckRole(PosOperateType.整单免单);
                    // freeParam may be null. The reason then defaults to 0 and the fixed name, so
                    // a missing body does not stop the free order.
                    var freeParam = ConvertRequestBody<FreeOrderParam>(request);
                    var freeApprover = GetAuthorizedLoginInfo();
                    EnsureFreeOrderPermission(consumptionService.OrderLogic.Consumption.Id, consumptionService.OrderLogic.Consumption.TotalOriginAmount, freeApprover);
                    await consumptionService.StandartFreeOrder(new FreeOrderParamVModel
                    {
                        ReasonId = freeParam?.ReasonId ?? 0,
                        ReasonName = freeParam?.ReasonName ?? "MPOS免单",
                        AuthId = freeApprover.StaffId,
                        AuthName = freeApprover.DisplayName,
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty,
                        PrintSettleBill = true
                    });
                    break;

                case OrderOperationEventType.打印预览单:
                    await consumptionService.PrintPreviewBill(new PrintPreviewBillParamVModel
                    {
                        OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                        OperatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty
                    });
                    break;

                // Checks the role, requires a positive Amount, then fetches the approver. All
                // checks complete before any write.
                case OrderOperationEventType.抹零:
                    CheckRole(PosOperateType.抹零);
                    var roundOffParam = ConvertRequestBody<ManualRoundoffParamVModel>(request);
                    if (roundOffParam == null
                        || roundOffParam.Amount <= 0)
                    {
                        throw new MessageException("抹零金额不能为空");
                    }
                    var roundOffApprover = GetAuthorizedLoginInfo();
                    // Auth and operator fields are written onto the deserialized body object
                    // itself, which is then passed to ManualRoundoff as is.
                    roundOffParam.AuthId = roundOffApprover.StaffId;
                    roundOffParam.AuthName = roundOffApprover.DisplayName;
                    roundOffParam.OperatorId = ServiceContext.Current?.User?.StaffId ?? 0;
                    roundOffParam.OperatorName = ServiceContext.Current?.User?.DisplayName ?? string.Empty;
                    // SetRoundOffAmountAsync receives the consumption id, amount and approver
                    // before the round-off is applied to the order.
                    await SetRoundOffAmountAsync(consumptionService.OrderLogic.Consumption.Id, roundOffParam.Amount, roundOffApprover);
                    await consumptionService.ManualRoundoff(roundOffParam);
                    break;

                case OrderOperationEventType.清除会员价:
                    // This case is a toggle. If a member-price activity is in use it is cleared;
                    // otherwise one is applied using the body's ActivityId, or 0 when the body is
                    // missing.
                    bool clearMemberPriceFlag = consumptionService.OrderLogic.HasUseMemberPriceActivity();
                    if (clearMemberPriceFlag)
                    {
                        await consumptionService.ClearMemberPriceActivity();
                    }
                    else
                    {
                        var memberPriceParam = ConvertRequestBody<UsePromoActivityParam>(request);
                        await consumptionService.ManualUseMemberPriceActivity(memberPriceParam?.ActivityId ?? 0);
                    }
                    break;

                case OrderOperationEventType.清空会员日:
                    // 清空会员日 follows the same toggle pattern for member-day activities, with 0 as
                    // the fallback ActivityId.
                    bool clearMemberDayPriceFlag = consumptionService.OrderLogic.HasUseMemberDayActivity();
                    if (clearMemberDayPriceFlag)
                    {
                        await consumptionService.ClearMemberDayActivity();
                    }
                    else
                    {
                        var memberDayParam = ConvertRequestBody<UsePromoActivityParam>(request);
                        await consumptionService.ManualUseMemberDayActivity(memberDayParam?.ActivityId ?? 0);
                    }
                    break;
                    
                // Reached by any OperationType value without a case of its own, including
                // undefined enum values produced by the cast.
                default:
                    throw new MessageException("Unsupported order operation");
            }

            // FlushPending runs only outside the Shopping context, after the chosen case has
            // finished without throwing.
            if (request.OrderContextType != MPosOrderContextType.Shopping)
            {
                await FlushPending();
            }
            // Msg is always empty on success. Failures surface as MessageException instead of
            // through this field.
            return new OrderOperationResult
            {
                LogicResult = BuildOrderLogicResult(consumptionService),
                Msg = string.Empty
            };
        }
    }
}
