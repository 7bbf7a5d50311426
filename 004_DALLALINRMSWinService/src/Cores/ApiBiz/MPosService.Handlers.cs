/*
 * Serves mobile POS requests. Each handler checks its input, often checks the operator's
 * permission with CheckRole, and then hands the work to the order, consumption, deposit, member,
 * credit, coupon or takeaway services. Many handlers load a consumption service by ConsumptionId
 * and OrderContextType, change the order, then load it again so the returned order logic shows the
 * state after the change. All snack hang-order calls use the shared SnackHangOrderType 10.
 * Base-data sync reads DataCache properties by reflection and hashes each one into the static
 * SyncStateMap under SyncStateLocker, which gives every key a change time accurate to the second;
 * it also reports terminal info at most once every 30 seconds per device.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Wct;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ParamModel.Wct;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Sys;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 移动Pos / 点菜宝接口：处理方法（挂单、押金、会员、外卖接单、基础数据同步等）
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 闪吃（移动端快餐）挂单类型
        /// </summary>
        private const int SnackHangOrderType = 10;

        /// <summary>
        /// 终端信息上报间隔（秒）
        /// </summary>
        private const int SyncTerminalInfoIntervalSeconds = 30;

        /// <summary>
        /// 终端上次上报终端信息时间（按设备号）
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, DateTime> SyncTerminalInfoUploadTimeMap =
            new System.Collections.Concurrent.ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        #region 权限

        /// <summary>
        /// 校验操作权限。
        /// </summary>
        /// <param name="operateType">操作类型。</param>
        public bool VerifyPower(PosOperateType operateType)
        {
            // CheckRole is the only check here, so this method never returns false itself; a
            // denial can only reach the caller as whatever CheckRole raises.
            CheckRole(operateType, "");
            // Reaching this line means CheckRole returned without throwing.
            return true;
        }

        #endregion

        #region 预订单

        /// <summary>
        /// 预约订单 -- 已到店
        /// </summary>
        /// <param name="bookingOrderId"></param>
        /// <returns></returns>
        public async Task BookOrderArrived(long bookingOrderId)
        {
            // Zero and negative ids are rejected before the booking service is called.
            if (bookingOrderId <= 0)
            {
                throw new MessageException("预订单ID不能为空");
            }

            // Work for a valid id is left entirely to the booking service; nothing is returned to
            // the caller.
            await BookingOrderService.Instance.UpdateIsArrived(bookingOrderId);
        }

        #endregion

        #region 排菜单

        /// <summary>
        /// 根据Id删除挂单信息（排菜单）
        /// </summary>
        /// <param name="id">挂单Id</param>
        public async Task DeletePreOrderMenu(long id)
        {
            // Ids of zero or less fail with a generic parameter error before any service call.
            if (id <= 0)
            {
                throw new MessageException("参数错误");
            }

            // 逻辑删除；不存在或已删除时抛出提示
            await new PreOrderMenuService().DeleteAsync(id);
        }

        #endregion

        #region 闪餐外卖

        /// <summary>
        /// 接单：把本地待处理的外卖订单导入为本地账单，并上报导入结果
        /// </summary>
        /// <param name="request">接受订单请求</param>
        /// <returns>操作结果</returns>
        public async Task<WctOrderOperationResult> AcceptWctOrder(AcceptWctOrderRequest request)
        {
            // Failures are reported through ErrMsg on this result instead of exceptions, so the
            // caller must check Success.
            var result = new WctOrderOperationResult();

            // A null request or an Id of zero or less returns at once, before the current user is
            // read or anything is loaded.
            if (request == null || request.Id <= 0)
            {
                result.ErrMsg = "参数错误";
                return result;
            }

            var user = ServiceContext.Current.User;
            // With no logged-in user, the import records operator id 0 and an empty operator name.
            var operatorId = user == null ? 0L : user.StaffId;
            var operatorName = user?.DisplayName ?? "";

            try
            {
                var orderBusiness = new OrderBusiness();
                // The detail is loaded by the local import-record Id, not by OnlineDataId.
                var order = await orderBusiness.GetWctOrderDetail(request.Id);

                // A missing record or one with Id 0 is treated as not found.
                if (order == null || order.Id == 0)
                {
                    result.ErrMsg = "订单不存在";
                    return result;
                }

                // Blank OrderData becomes a null model, and that null is passed on to the import.
                var orderData = order.OrderData.IsNullOrWhiteSpace()
                    ? null
                    : JsonConvert.DeserializeObject<WctOrderDataModel>(order.OrderData);

                // 导入失败时返回失败原因，成功返回空字符串
                var errMsg = await ConsumptionService.BeginImportWctOrder(orderData, operatorId, operatorName);
                // Any non-blank message counts as a failed import; the import status is then not
                // uploaded and Success stays false.
                if (!errMsg.IsNullOrWhiteSpace())
                {
                    result.ErrMsg = errMsg;
                    return result;
                }

                // 导入后订单已记下本地消费单
                order = await orderBusiness.GetWctOrderDetail(request.Id);

                // OnlineDataId identifies the online record, and request.Id goes out as
                // ImportLogId.
                await new WctApi().UploadOrderImportStatus(new UploadOrderImportStatusRequestModel
                {
                    Id = request.OnlineDataId,
                    Status = WctOrderImportStatus.Success,
                    ErrorMsg = string.Empty,
                    ImportLogId = request.Id,
                    ConsumptionId = order?.ConsumptionId ?? 0
                });

                // Success is set only after the import and the status upload have both finished
                // without error.
                result.Success = true;
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, whether from loading, deserializing, importing or uploading, is
                // logged with the record Id and returned as ErrMsg.
                LogUtil.Error($"接单失败, Id:{request.Id}", ex);
                result.ErrMsg = ex.Message;
                return result;
            }
        }

        #endregion

        #region 快餐挂单

        /// <summary>
        /// 闪吃订单挂单：当前快餐单购物车（可附带本次提交的菜品）挂起，返回新的当前快餐单
        /// </summary>
        public async Task<SnackHangOrderResponse> SnackHangOrder(SnackHangOrderRequest request)
        {
            // Client and device ids pick out the snack order of the calling terminal.
            var (clientId, deviceId) = GetClientAndDeviceIds();
            // The current snack settle is loaded first, with false as the last argument; without
            // order logic there is nothing to hang, so the call fails.
            var consumption = await OrderService.CreatePOSSnackSettle(clientId, deviceId, null, false);
            if (consumption?.OrderLogic == null)
                throw new MessageException("当前没有可挂起的快餐单");

            // The cart content is optional; when it is present, its items are added to the cart
            // before the order is hung.
            if (request != null && !request.CartContent.IsNullOrWhiteSpace())
            {
                var cartData = JsonConvert.DeserializeObject<List<OrderItemData>>(request.CartContent);
                // An empty array in the JSON adds nothing but still lets the hang go ahead.
                if (!cartData.IsNullOrEmpty())
                {
                    await consumption.AddToShopCart(cartData, false);
                }
            }

            // 挂单内容为金额逻辑 json（取单时从中取回购物车菜品），挂起后清空购物车
            var user = ServiceContext.Current.User;
            // Every snack hang uses the shared SnackHangOrderType, so the count, list and delete
            // handlers see the same set of orders; with no user, staff id 0 and a null name are
            // recorded.
            await consumption.SnackHangOrder(SnackHangOrderType, user?.StaffId ?? 0, user?.DisplayName);
            // After hanging, the snack settle is loaded again, this time with true, and that
            // object builds CurrentOrder.
            consumption = await OrderService.CreatePOSSnackSettle(clientId, deviceId, null, true);

            return new SnackHangOrderResponse
            {
                CurrentOrder = BuildOrderLogicResult(consumption),
            };
        }

        /// <summary>
        /// 删除挂单（闪吃），返回剩余挂单
        /// </summary>
        public async Task<SnackHangOrderOperationResponse> DeleteSnackHangOrder(DeleteSnackHangOrderRequest request)
        {
            // The permission check runs before the request is validated, so a caller without the
            // right is refused even when the request is bad.
            CheckRole(PosOperateType.删除挂单, "");
            if (request == null || request.HangOrderId <= 0)
            {
                throw new MessageException("请选择要删除的挂单");
            }

            // Only the hang order id is passed to the delete; the order type is not checked here.
            await new ConsumptionService().DeleteHangOrder(request.HangOrderId);

            var orderBusiness = new OrderBusiness();
            // The remaining list is read again after the delete, so the count and items show its
            // effect.
            var items = await orderBusiness.GetSnackHangOrderList(SnackHangOrderType);
            return new SnackHangOrderOperationResponse
            {
                HangOrderCount = items.Count,
                Items = items
            };
        }

        /// <summary>
        /// 查询闪吃挂单数量
        /// </summary>
        public Task<int> GetSnackHangOrderCount(SnackHangOrderCountRequest request)
        {
            var orderBusiness = new OrderBusiness();
            // The count is filtered by the same SnackHangOrderType as the list, so the two stay
            // consistent; the request object is not used.
            return orderBusiness.GetSnackHangOrderCount(SnackHangOrderType);
        }

        /// <summary>
        /// 查询闪吃挂单列表
        /// </summary>
        public async Task<SnackHangOrderListResponse> GetSnackHangOrderList(SnackHangOrderListRequest request)
        {
            var orderBusiness = new OrderBusiness();
            // Every snack hang order is returned at once; nothing from the request filters the
            // list.
            var list = await orderBusiness.GetSnackHangOrderList(SnackHangOrderType);

            // HangOrderCount is the size of the returned list, with no paging applied.
            return new SnackHangOrderListResponse
            {
                HangOrderCount = list.Count,
                Items = list
            };
        }

        /// <summary>
        /// 获取执行退款流程所需参数（快餐退款预结）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task SnackRefundPrepareAmount(MPosSnackRefundPrepareAmountRequest request)
        {
            // A null request or a ConsumptionId of zero or less fails before the amount is
            // checked.
            if (request == null || request.ConsumptionId <= 0)
                throw new MessageException("参数错误");

            // Zero and negative amounts are rejected before the permission check, so bad input
            // fails first.
            if (request.RefundAmount <= 0)
                throw new MessageException("退款金额必须大于0");

            CheckRole(PosOperateType.退款);

            // RefundPayMaps is passed through unchanged; the operator is the current user, or 0
            // and an empty name when there is none.
            var param = new SnackRefundPrepareAmountParam
            {
                ConsumptionId = request.ConsumptionId,
                RefundAmount = request.RefundAmount,
                RefundPayMaps = request.RefundPayMaps,
                OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                OperatorName = ServiceContext.Current.User?.DisplayName ?? "",
            };
            // Nothing is returned here; any result or failure comes from the consumption service.
            await ConsumptionService.SnackRefundPrepareAmount(param);
        }

        #endregion

        #region 点菜

        /// <summary>
        /// 堂食下单加菜（加入购物车）
        /// </summary>
        public async Task<AddToShopCartResult> AddToShopCart(AddToShopCartRequest request)
        {
            // Null, empty or whitespace-only cart content is rejected before any consumption is
            // loaded.
            if (request == null || request.CartContent.IsNullOrWhiteSpace())
            {
                throw new MessageException("参数错误");
            }

            // The cart content must be a JSON array of OrderItemData; malformed JSON throws from
            // the deserializer.
            var items = JsonConvert.DeserializeObject<List<OrderItemData>>(request.CartContent);
            // The consumption is resolved before the item list is checked, so a request whose
            // array is empty still returns the current order logic.
            var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            // Msg stays empty when no items were added.
            var msg = string.Empty;
            if (!items.IsNullOrEmpty())
            {
                // Items with ItemType 55 are added ahead of all others; OrderBy is stable, so the
                // relative order inside each group stays as the request sent it.
                var addedItems = await consumptionService.AddToShopCart(items.OrderByDescending(m => (int)m.ItemType == 55 ? 1 : 0).ToList(), false);
                // Only the items the consumption reports as added are checked, and any warning
                // goes back as Msg next to the order logic instead of failing the call.
                msg = await CheckAddedItemsAsync(consumptionService, addedItems);

                // Pending changes are flushed only for non-snack orders.
                if (request.OrderContextType != MPosOrderContextType.Snack)
                {
                    await FlushPending();
                }
            }

            // The order logic is rebuilt from the same consumption service that took the items.
            return new AddToShopCartResult
            {
                OrderLogic = BuildOrderLogicResult(consumptionService),
                Msg = msg
            };
        }

        /// <summary>
        /// 更新必点菜检查状态（主订单业务扩展信息）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task UpdateHasCheckMustDishStatus(UpdateHasCheckMustDishStatusRequest request)
        {
            // ConsumptionId and OrderContextType are not checked here and are passed straight to
            // the consumption lookup.
            if (request == null)
                throw new MessageException("参数错误");

            var consumptionSvr = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            // The main order may be missing, for example before anything has been ordered; that
            // case fails as order not found.
            var order = consumptionSvr.OrderLogic.MainOrder?.Order;
            if (order == null)
                throw new MessageException("订单不存在");

            var db = new CommonBusiness().GetDb();
            long orderId = order.Id;
            // The database row is reread instead of trusting the in-memory order, so the extra
            // info is read from the stored BusinessExtra.
            var orderInfo = await db.Queryable<PosOrderInfo>().InSingleAsync(orderId);
            if (orderInfo == null)
                throw new MessageException("订单不存在");

            // A missing extra model starts from a new one, so the first check creates the extra
            // info.
            var extra = orderInfo.BusinessExtraVm ?? new BusinessLogicCommon.OrderAmountLogic.ExtraVModels.OrderBusinessExtraVModel();
            // The call can be repeated safely: once the flag is set, no update is written.
            if (extra.HasCheckMustDish)
                return;

            extra.HasCheckMustDish = true;
            var extraJson = JsonConvert.SerializeObject(extra);
            // Only the BusinessExtra column is written, with the whole extra model serialized
            // again, so other flags in the model are kept.
            await db.Updateable<PosOrderInfo>().SetColumns(t => t.BusinessExtra == extraJson).Where(t => t.Id == orderId).ExecuteCommandAsync();
        }

        #endregion

        #region 退单

        /// <summary>
        /// 门店端退单（已结账的订单）
        /// </summary>
        /// <param name="request">请求对象。</param>
        public async Task<MPosReturnOrderResult> ReturnOrder(MPosReturnOrderRequest request)
        {
            // The request is validated before the permission check.
            if (request == null || request.ConsumptionId <= 0)
                throw new MessageException("参数错误");

            // The permission check runs before the order is loaded, so a caller without the return
            // right fails without touching the order.
            var auth = CheckRole(PosOperateType.退单);

            // The consumption is loaded only to check its status; the return itself is done by
            // ConsumptionService.ReturnOrder.
            var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            var consumption = service.OrderLogic.Consumption;
            // Only orders in the checked-out state can be returned.
            if (consumption.ConsumptionStatus != DiningOrderStatus.已结账)
                throw new MessageException("订单状态非结账状态，无法操作");

            // The operator is the logged-in user, while AuthId and AuthName come from the staff
            // member CheckRole returned, so the two are stored separately.
            var param = new ReturnOrderParamVModel
            {
                ConsumptionId = request.ConsumptionId,
                ReasonId = request.ReasonId,
                ReasonName = request.ReasonName,
                PrintKitBill = request.PrintKitBill,
                OperatorId = ServiceContext.Current.User?.StaffId ?? 0,
                OperatorName = ServiceContext.Current.User?.DisplayName ?? string.Empty,
                AuthId = auth.StaffId,
                AuthName = BuildStaffLabel(auth)
            };

            // PrintKitBill is passed through, so any kitchen-bill printing depends on the
            // consumption service.
            await ConsumptionService.ReturnOrder(param);

            // Success is only reached when ReturnOrder finishes without throwing.
            return new MPosReturnOrderResult { Success = true };
        }

        #endregion

        #region 押金

        /// <summary>
        /// 退押金：逐条退还订单押金，剩余部分转结；单条失败记入 Errors 不影响其他条目
        /// </summary>
        public async Task<MPosDepositRefundResponse> DepositRefund(MPosDepositRefundRequest request)
        {
            // At least one item is required; an empty list is a parameter error, not a quiet
            // success.
            if (request == null || request.ConsumptionId <= 0 || request.Items.IsNullOrEmpty())
                throw new MessageException("参数错误");

            // One permission check covers every item in the batch.
            CheckRole(PosOperateType.Deposit_Refund);

            var response = new MPosDepositRefundResponse();
            // Items are refunded one after another; each refund is its own remote call and local
            // update, so items processed before a failure stay refunded.
            foreach (var item in request.Items)
            {
                try
                {
                    // When ConsumptionDepositId is zero or less, BusinessId is used as the deposit
                    // record id instead.
                    var depositId = item.ConsumptionDepositId > 0 ? item.ConsumptionDepositId : item.BusinessId;
                    var deposit = await GetConsumptionDepositAsync(request.ConsumptionId, depositId);
                    // RefundAmount is paid back to the customer and BalanceAmount is transferred;
                    // see RefundConsumptionDepositAsync for the limits.
                    await RefundConsumptionDepositAsync(deposit, item.RefundAmount, item.BalanceAmount);
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"退押金失败, 消费单:{request.ConsumptionId}, 押金:{item.ConsumptionDepositId}", ex);
                    // Each error is prefixed with the item's DepositSerial so the client can tell
                    // which deposit failed.
                    response.Errors.Add($"{item.DepositSerial}:{ex.Message}");
                }
            }

            // The order logic is built after the loop whether or not any item failed.
            var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            response.OrderLogic = BuildOrderLogicResult(service);
            return response;
        }

        /// <summary>
        /// 押金全额退款
        /// </summary>
        public async Task<OrderLogicResult> DepositFullRefund(MPosDepositFullRefundRequest request)
        {
            if (request == null || request.ConsumptionId <= 0 || request.ConsumptionDepositId <= 0)
                throw new MessageException("参数错误");

            // Full refunds need the same Deposit_Refund permission as partial ones.
            CheckRole(PosOperateType.Deposit_Refund);

            // 全额：退还押金的全部余额
            var deposit = await GetConsumptionDepositAsync(request.ConsumptionId, request.ConsumptionDepositId);
            // The whole balance is refunded with nothing transferred, so IsOnlyRefund is true; for
            // example, a balance of 80 sends refund 80 and transfer 0. A balance of 0 fails the
            // amount check with 退款金额必须大于0.
            await RefundConsumptionDepositAsync(deposit, deposit.BalanceAmount, 0m, request.Remark);

            var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            return BuildOrderLogicResult(service);
        }

        /// <summary>
        /// 押金转移订单：订单押金转到目标订单所在的消费单
        /// </summary>
        public async Task<OrderLogicResult> DepositChangeConsumption(MPosDepositChangeConsumptionRequest request)
        {
            if (request == null || request.ConsumptionId <= 0 || request.ConsumptionDepositId <= 0 || request.AimOrderId <= 0)
                throw new MessageException("参数错误");

            // Moving a deposit needs its own permission, separate from refunding one.
            CheckRole(PosOperateType.RestaurantOrderDish_ChangeDeposit);

            // The move is done on the source consumption, with the deposit id and the target order
            // id.
            await (await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType))
                .ChangeDepositConsumption(request.ConsumptionDepositId, request.AimOrderId);

            // The source consumption is loaded again after the move, so the result no longer lists
            // the moved deposit if the move removed it.
            var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            return BuildOrderLogicResult(service);
        }

        /// <summary>
        /// 读取消费单上的一条押金记录
        /// </summary>
        private static async Task<PosConsumptionDepositInfo> GetConsumptionDepositAsync(long consumptionId, long consumptionDepositId)
        {
            // The record is looked up by its own primary key, and the checks below tie it to the
            // given consumption.
            var deposit = await new CommonBusiness().GetDb().Queryable<PosConsumptionDepositInfo>().InSingleAsync(consumptionDepositId);
            // A missing record, a StatusCode other than 1, or a record from another consumption
            // all give the same message, so no detail about the record leaks out.
            if (deposit == null || deposit.StatusCode != 1 || deposit.ConsumptionId != consumptionId)
                throw new MessageException("押金数据不存在");
            return deposit;
        }

        /// <summary>
        /// 退还一条订单押金：refundAmount 退还给客户，transferAmount 转结（不退钱），本地押金余额同步扣减
        /// </summary>
        private static async Task RefundConsumptionDepositAsync(PosConsumptionDepositInfo deposit, decimal refundAmount, decimal transferAmount, string remark = null)
        {
            // Both parts must be zero or more and their sum above zero; for example, refund 0 with
            // transfer 0 is rejected, while refund 0 with transfer 10 is allowed.
            if (refundAmount < 0 || transferAmount < 0 || refundAmount + transferAmount <= 0)
                throw new MessageException("退款金额必须大于0");
            // The sum may equal the balance exactly, but may not go over it.
            if (refundAmount + transferAmount > deposit.BalanceAmount)
                throw new MessageException("退款金额不能大于押金余额");

            // The remote refund runs first, and the local row is only updated after it reports no
            // error; IsOnlyRefund is true exactly when nothing is transferred.
            var refundResult = await new DepositService().DepositOrderRefundAsync(new DepositOrderRefundParamModel
            {
                BusinessId = deposit.DepositId,
                DepositSerial = deposit.DepositSerial,
                RefundAmount = refundAmount,
                TransferAmount = transferAmount,
                IsOnlyRefund = transferAmount <= 0,
                Remark = remark
            });
            // A non-blank ErrMsg from the deposit service becomes a MessageException, and the
            // local balances stay unchanged.
            if (!refundResult.ErrMsg.IsNullOrWhiteSpace())
                throw new MessageException(refundResult.ErrMsg);

            long id = deposit.Id;
            // Example: balance 100, refund 30, transfer 20 gives a new balance of 50,
            // RefundTotalAmount up by 50 and RefundActualAmount up by 30, because only the
            // refunded part counts as money actually paid back.
            var balance = deposit.BalanceAmount - refundAmount - transferAmount;
            var refundTotal = deposit.RefundTotalAmount + refundAmount + transferAmount;
            var refundActual = deposit.RefundActualAmount + refundAmount;
            // The new totals are computed from the values read earlier and written as absolute
            // values, not as increments in SQL.
            await new CommonBusiness().GetDb().Updateable<PosConsumptionDepositInfo>()
                .SetColumns(t => new PosConsumptionDepositInfo { BalanceAmount = balance, RefundTotalAmount = refundTotal, RefundActualAmount = refundActual })
                .Where(t => t.Id == id)
                .ExecuteCommandAsync();
        }

        #endregion

        #region 团购券

        /// <summary>
        /// 团购券预校验：核销前检查团购券是否可用
        /// </summary>
        /// <param name="request">预校验请求参数</param>
        /// <returns>预校验结果</returns>
        public async Task<ThirdCouponPrepareResponseModel> ThirdGroupCouponPrepare(ThirdGroupCouponPrepareRequest request)
        {
            // A missing or blank code is rejected with a prompt to enter the code.
            if (request == null || request.CouponCode.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入券码");
            }
            // Spaces are stripped so that codes typed or scanned in groups match the platform's
            // code.
            string couponCode = request.CouponCode.Replace(" ", "");
            // RMSThird in the request means no platform was chosen, so the platform is detected
            // from the coupon code itself.
            ThirdPlatformType platformType = request.ThirdPlatformType != ThirdPlatformType.RMSThird ? request.ThirdPlatformType : DetectThirdPlatformType(couponCode);
            // No local check is made here; the platform's answer is returned to the caller as it
            // is.
            return await new ThirdCouponApi().CouponPrepare(new ThirdCouponPrepareRequestModel
            {
                CouponCode = couponCode,
                ThirdPlatformType = platformType,
            });
        }

        #endregion

        #region 会员

        /// <summary>
        /// 会员前台已校验（选用会员服务）：在消费单业务扩展信息中记下 HasMemberChecked
        /// </summary>
        public async Task SetHasMemberChecked(MPosSetHasMemberCheckedRequest request)
        {
            if (request == null)
                throw new MessageException("参数错误");

            // The consumption id comes from the resolved consumption service rather than from
            // request.ConsumptionId.
            var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            long consumptionId = consumptionService.OrderLogic.Consumption.Id;

            var db = new CommonBusiness().GetDb();
            // The row is reread so the update starts from the stored BusinessExtra.
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null)
                throw new MessageException("订单不存在");

            // BusinessExtra is edited as a generic JObject, so keys this handler does not know
            // about are kept; stored text that is not a JSON object makes JObject.Parse throw.
            var extra = consumption.BusinessExtra.IsNullOrWhiteSpace() ? new JObject() : JObject.Parse(consumption.BusinessExtra);
            // A missing key or a false value both fall through to the write; a true value ends the
            // call without writing.
            if (extra.Value<bool?>("HasMemberChecked") == true)
                return;

            extra["HasMemberChecked"] = true;
            // The JSON is written back in compact form, replacing only the BusinessExtra column.
            var extraJson = extra.ToString(Formatting.None);
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.BusinessExtra == extraJson).Where(t => t.Id == consumptionId).ExecuteCommandAsync();
        }

        /// <summary>
        /// 获取会员卡详情（会员基本信息）
        /// </summary>
        public async Task<CardDetailVModel> GetMemberCardById(long cardId)
        {
            // Card ids of zero or less are rejected before the member API is called.
            if (cardId <= 0)
                throw new MessageException("参数错误");
            // The card detail is returned exactly as the member API gives it.
            return await new MemberApi().GetMemberCardById(cardId);
        }

        /// <summary>
        /// 获取会员标签列表
        /// </summary>
        public async Task<List<DropDownResponseVModel>> GetMemberTags()
        {
            // No local filtering or caching happens here.
            return await new MemberApi().GetMemberTags();
        }

        /// <summary>
        /// 设置会员标签
        /// </summary>
        public async Task SaveMemberTags(long memberId, List<long> tagIds)
        {
            // Only the member id is validated; the tag list may be empty.
            if (memberId <= 0)
                throw new MessageException("参数错误");
            // A null tag list is sent as an empty list, and a false reply from the API becomes an
            // error.
            if (!await new MemberApi().SaveMemberTags(memberId, tagIds ?? new List<long>()))
                throw new MessageException("设置会员标签失败");
        }

        /// <summary>
        /// 获取可选券：会员在本门店可用的优惠券
        /// </summary>
        public async Task<List<MemberCouponListResponse>> GetMemberCoupons(long memberId)
        {
            if (memberId <= 0)
                throw new MessageException("参数错误");
            // The same coupon lookup serves QueryMemberCouponList, but this handler keeps only
            // ValidCoupons.
            var couponList = await GetMemberCouponList(memberId);
            return couponList.ValidCoupons;
        }

        /// <summary>
        /// 查询会员卡包券列表
        /// </summary>
        public async Task<MPosMemberCouponListResult> QueryMemberCouponList(MPosMemberPageRequest request)
        {
            if (request == null || request.MemberId <= 0)
                throw new MessageException("参数错误");
            // Unlike GetMemberCoupons, the full coupon result is returned, not just the valid
            // coupons.
            return await GetMemberCouponList(request.MemberId);
        }

        /// <summary>
        /// 挂账客户列表（按姓名/手机关键字）
        /// </summary>
        public async Task<GetCreditCustomerListResult> GetCreditCustomerList(GetCreditCustomerListRequest request)
        {
            // A null request searches with an empty keyword, and both the customer type and the
            // source type are set to 全部.
            var response = await new CreditApi().GetCreditCustomerListAsync(new CreditCustomerListParamModel
            {
                SearchKeyWord = request?.Keyword ?? string.Empty,
                Type = CreditCustomerType.全部,
                SourceType = CreditCustomerSourceType.全部
            });
            // A null response or a null page gives an empty list, so the caller never receives
            // null.
            return new GetCreditCustomerListResult
            {
                Customers = response?.PagedList?.Items ?? new List<CreditCustomerListViewModel>()
            };
        }

        #endregion

        #region 门店信息与基础数据

        /// <summary>
        /// 获取云端门店信息，用于门店切换（需已登录）。
        /// </summary>
        public async Task<GetShopInfoFromCloudResult> GetShopInfoForSwitch()
        {
            // The login session is read from the current request; without one, an authentication
            // error is thrown instead of a MessageException.
            if (WebApiHelper.GetLoginSession(_request) == null)
            {
                throw new System.Security.Authentication.AuthenticationException("登录过期，请重新登录");
            }

            // Null is passed to GetShopInfoFromCloud.
            return await GetShopInfoFromCloud(null);
        }

        /// <summary>
        /// 聚合App基础数据：返回请求的缓存数据中自上次同步后有变化的部分（zstd 压缩的 json）
        /// </summary>
        /// <returns></returns>
        public Task<BaseDataCacheSyncResult> SyncBaseData(BaseDataCacheSyncRequest requestData)
        {
            #region 上传终端信息

            // The terminal upload is best-effort: its errors are logged and never stop the data
            // sync.
            try
            {
                UploadSyncTerminalInfo();
            }
            catch (Exception ex)
            {
                LogUtil.Error("上传终端信息触发异常", ex);
            }
            #endregion

            // A null request, or a null LastSyncTimeMap, is treated as a first sync with nothing
            // held by the client.
            requestData ??= new BaseDataCacheSyncRequest();
            requestData.LastSyncTimeMap ??= new Dictionary<string, DateTime>();
            // Both result maps ignore key case, so keys that differ only in case share one entry.
            var changedKeyDataMap = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            var lastSyncTimeMap = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
            // The client's times are copied into a case-insensitive map so their key case does not
            // matter; two keys that differ only in case make this constructor throw.
            var lastSyncTimes = new Dictionary<string, DateTime>(requestData.LastSyncTimeMap, StringComparer.OrdinalIgnoreCase);

            // Each key is handled inside its own try, so one failing property does not stop the
            // others.
            foreach (var dataKey in GetSyncDataKeys(requestData))
            {
                try
                {
                    // Names are matched against DataCache ignoring case; a name that is not a
                    // public instance property is skipped and appears in neither result map.
                    var propertyInfo = typeof(DataCache).GetProperty(dataKey.Trim(),
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (propertyInfo == null) continue;

                    var value = propertyInfo.GetValue(DataCache.Instance);
                    var valueString = JsonConvert.SerializeObject(value);
                    // The property's own name, not the requested spelling, is used as the key in
                    // the sync state and in both result maps.
                    var syncedAt = GetSyncDataSyncedAt(propertyInfo.Name, valueString);
                    // Every resolved key gets a time here, whether or not its data is sent, so the
                    // client can store it for the next call.
                    lastSyncTimeMap[propertyInfo.Name] = syncedAt;

                    // The client time is cut to whole seconds before comparing; for example, a
                    // stored 10:00:05.700 against a syncedAt of 10:00:05 is not older, so nothing
                    // is sent, but a syncedAt of 10:00:06 sends the data. A key the client has
                    // never sent is always included.
                    if (!lastSyncTimes.TryGetValue(propertyInfo.Name, out var lastSyncTime) ||
                        TruncateSyncTime(lastSyncTime) < syncedAt)
                    {
                        // A null property value is sent as JSON null, so the client still sees the
                        // key.
                        changedKeyDataMap[propertyInfo.Name] = value is null ? JValue.CreateNull() : JToken.FromObject(value);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"获取MPOS基础数据[{dataKey}]失败", ex);
                }
            }

            // All the work runs synchronously and is wrapped in a finished task; Data is an empty
            // string when nothing changed, otherwise zstd-compressed JSON of the changed keys.
            return Task.FromResult(new BaseDataCacheSyncResult
            {
                DataKeyLastSyncTimeMap = lastSyncTimeMap,
                Data = changedKeyDataMap.Count <= 0 ? string.Empty : CompressUtil.CompressByZstdEncoding(JsonConvert.SerializeObject(changedKeyDataMap))
            });
        }

        /// <summary>
        /// 请求的数据键；未指定时为 DataCache 中全部以 Data 结尾的公开属性
        /// </summary>
        private static List<string> GetSyncDataKeys(BaseDataCacheSyncRequest requestData)
        {
            // Requested keys are trimmed, blanks are dropped, and duplicates that differ only in
            // case are removed, keeping the first spelling.
            if (!requestData.DataKeys.IsNullOrEmpty())
            {
                return requestData.DataKeys
                    .Where(s => !s.IsNullOrWhiteSpace())
                    .Select(s => s.Trim())
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            // With no keys requested, every public instance property whose name ends in Data,
            // ignoring case, is synced.
            return typeof(DataCache).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name.EndsWith("Data", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Name)
                .ToList();
        }

        /// <summary>
        /// Drops everything below whole seconds, so times kept here and times sent by clients are
        /// compared at the same precision.
        /// </summary>
        private static DateTime TruncateSyncTime(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        /// <summary>
        /// 数据的同步时间：内容（哈希）变化时更新为当前时间（精确到秒）
        /// </summary>
        private static DateTime GetSyncDataSyncedAt(string dataKey, string dataString)
        {
            // The content is fingerprinted with SHA-256 over its UTF-8 bytes; a null string is
            // hashed as an empty one.
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(dataString ?? string.Empty)));
            // The lock keeps concurrent sync requests from racing on one key's state, so all of
            // them see the same SyncedAt for the same content.
            lock (SyncStateLocker)
            {
                // The first time a key is seen after the process starts, its time is set to now,
                // so clients fetch that key again after a restart.
                if (!SyncStateMap.TryGetValue(dataKey, out var syncState))
                {
                    syncState = new SyncState { State = hash, SyncedAt = TruncateSyncTime(DateTime.Now) };
                    SyncStateMap[dataKey] = syncState;
                }
                else if (!syncState.State.Equals(hash, StringComparison.Ordinal))
                {
                    // Only a changed hash moves SyncedAt forward; unchanged content keeps its old
                    // time however often it is requested.
                    syncState.State = hash;
                    syncState.SyncedAt = TruncateSyncTime(DateTime.Now);
                }

                // The returned time is always truncated to the second, which matches how client
                // times are compared.
                return syncState.SyncedAt;
            }
        }

        /// <summary>
        /// 上传请求终端的终端信息（同一终端间隔 30 秒以上才上传，后台执行）
        /// </summary>
        private void UploadSyncTerminalInfo()
        {
            var terminalType = WebApiHelper.GetTerminalType(_request);
            // Requests from the cloud service terminal type are never reported.
            if (terminalType == TerminalType.云端服务) return;

            var clientDeviceId = WebApiHelper.GetClientDeviceId(_request);
            // Without a device id there is no key for throttling, so nothing is uploaded.
            if (clientDeviceId.IsNullOrWhiteSpace()) return;

            var now = DateTime.Now;
            if (SyncTerminalInfoUploadTimeMap.TryGetValue(clientDeviceId, out var lastUploadTime))
            {
                // Example: a request 20 seconds after the last recorded upload returns here, while
                // one 31 seconds after goes on.
                if ((now - lastUploadTime).TotalSeconds < SyncTerminalInfoIntervalSeconds) return;
                // TryUpdate succeeds only if the stored time is still the one just read, so of two
                // requests racing past the interval only one uploads.
                if (!SyncTerminalInfoUploadTimeMap.TryUpdate(clientDeviceId, now, lastUploadTime)) return;
            }
            else if (!SyncTerminalInfoUploadTimeMap.TryAdd(clientDeviceId, now))
            {
                // Losing the TryAdd race means another request for the same device has just
                // claimed the upload.
                return;
            }

            // The MAC address and install path are always sent as empty strings from here.
            var info = new BindTerminalRequestModel
            {
                DeviceId = clientDeviceId,
                TerminalType = terminalType,
                TerminalVersion = WebApiHelper.GetClientTerminalVersion(_request),
                TerminalName = WebApiHelper.GetClientMachineName(_request),
                TerminalIp = WebApiHelper.GetClientIP(_request),
                TerminalMac = string.Empty,
                InstallPath = string.Empty
            };

            // The upload runs in the background and is not awaited, so the sync response never
            // waits for it; the time recorded above still holds back further attempts for 30
            // seconds even if this upload fails.
            _ = Task.Run(async () =>
            {
                try
                {
                    await new SystemService().UploadTerminalInformation(info);
                }
                catch (Exception ex)
                {
                    // Errors thrown in the background task are only logged; no caller ever sees
                    // them.
                    LogUtil.Error("上传终端信息失败", ex);
                }
            });
        }

        #endregion
    }
}
