/*
 * Handles three mobile POS operations on a consumption order: turning newly added items into
 * gifts, applying for an invoice on a settled order, and changing items' original prices.
 * CheckAddedItemsAsync is private and reports problems as a returned message rather than throwing.
 * ApplyInvoice checks the order's state and the requested amount, calls InvoiceService, records
 * the result through OrderService.OpenInvoice, and then reloads the order logic.
 * AutoChangeOriginalItemPrice applies new prices through the consumption service and returns the
 * rebuilt order logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Invoice;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {

        /// <summary>
        /// Returns an empty string when there are no gift items or all of them were presented, and
        /// otherwise a user-facing message. On a permission failure the gift reasons are cleared,
        /// so the items stay at their original price. If an exception is thrown, its message is
        /// returned, and items already presented earlier in the loop are not undone here.
        /// </summary>
        private async Task<string> CheckAddedItemsAsync(ConsumptionService service, List<OrderItemData> addedItems)
        {
            if (addedItems.IsNullOrEmpty())
            {
                return string.Empty;
            }
            // Only items whose GiftReasonId is positive count as gifts. A null BizExtraVm makes
            // the comparison false, so that item is skipped.
            List<OrderItemData> giftItems = addedItems.Where((OrderItemData m) => m.BizExtraVm?.GiftReasonId > 0).ToList();
            if (giftItems.IsNullOrEmpty())
            {
                return string.Empty;
            }
            try
            {
                BiStaffInfo authUser = GetAuthUser();
                // A missing auth user, or one without right 203, gets no gifts at all. The whole
                // gift set is then treated as failed.
                if (authUser == null || !AccountService.CheckUserRight(authUser, 203))
                {
                    ClearGiftReasons(giftItems);
                    return "当前用户没有赠菜权限，菜品已按原价加入购物车";
                }
                long operatorId = ServiceContext.Current?.User?.StaffId ?? 0;
                string operatorName = ServiceContext.Current?.User?.DisplayName ?? string.Empty;
                LoginInfo authInfo = GetAuthorizedLoginInfo();
                // Maps each item Id to its quantity for the special-permission check. If the same
                // Id appears twice, the later quantity overwrites the earlier one.
                Dictionary<long, decimal> giftItemNums = new Dictionary<long, decimal>();
                foreach (OrderItemData current in giftItems)
                {
                    giftItemNums[current.Id] = current.ItemNum;
                }
                // The permission check receives the result of DeepCloneByEmit rather than the
                // OrderItems list itself. A non-empty returned message means the check failed.
                List<OrderItemData> existingOrderItems = ObjectCopyUtil.DeepCloneByEmit(service.OrderLogic.OrderItems);
                string permissionCheckMsg = await ConsumptionService.CheckPresentItemsSpecialPermission(service.OrderLogic.Consumption, service.OrderLogic.ConsumptionPromos, existingOrderItems, giftItemNums, authInfo);
                if (!permissionCheckMsg.IsNullOrWhiteSpace())
                {
                    ClearGiftReasons(giftItems);
                    return "赠送权限不足，菜品已按原价加入购物车（" + permissionCheckMsg + "）";
                }
                // The reason of the first gift item is used for every gift. Reasons set on the
                // other items are ignored.
                OrderItemBizExtraVModel bizExtra = giftItems.First().BizExtraVm;
                long reasonId = bizExtra?.GiftReasonId ?? 0;
                string reasonName = bizExtra?.GiftReasonName ?? string.Empty;
                foreach (OrderItemData item in giftItems)
                {
                    // Each item is presented in its own call. The call carries a single-entry map
                    // and that item's GroupUniFlag.
                    Dictionary<long, decimal> itemIdNumMaps = new Dictionary<long, decimal>
                    {
                        [item.Id] = item.ItemNum
                    };
                    await service.OrderItemPresent(new ManualPresentParamVModel
                    {
                        UniFlag = item.GroupUniFlag,
                        ItemIdNumMaps = itemIdNumMaps,
                        ReasonId = reasonId,
                        ReasonName = reasonName,
                        OperatorId = operatorId,
                        OperatorName = operatorName,
                        AuthId = authInfo.StaffId,
                        AuthName = authInfo.DisplayName
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("赠送失败!", ex);
                return "赠送失败:" + ex.Message;
            }
            return string.Empty;
        }

        public async Task<MPosApplyInvoiceResult> ApplyInvoice(MPosApplyInvoiceRequest request)
        {
            // Rejects a null request or a ConsumptionId of zero or below before any database
            // access.
            if (request == null || request.ConsumptionId <= 0)
            {
                throw new MessageException("开票参数错误");
            }
            OrderBusiness orderBusiness = new OrderBusiness();
            PosConsumptionInfo consumption = orderBusiness.GetConsumptionById(request.ConsumptionId);
            // Only a settled order can be invoiced, and its InvoiceStatus must be 0 or 3. Any
            // other order is rejected.
            if (consumption == null || consumption.ConsumptionStatus != (int)DiningOrderStatus.Settled)
            {
                throw new MessageException("订单状态错误");
            }
            if (consumption.InvoiceStatus != 0 && consumption.InvoiceStatus != 3)
            {
                throw new MessageException("订单发票状态不允许开票");
            }
            // The logic supplies the invoice ceiling. InvoiceAmount uses PaymentPatternType.None,
            // and WithOutCradInvoiceAmount uses HdPay with the second flag true.
            ConsumptionLogic logic = await ConsumptionService.CreateConsumptionLogicByConsumption(consumption);
            ApplyInvoiceRequestVModel invoiceRequest = new ApplyInvoiceRequestVModel
            {
                OrderType = InvoiceOrderType.Consumption,
                OrderId = consumption.Id,
                OrderAmount = consumption.TotalActualAmount,
                InvoiceAmount = logic.GetInvoiceAmount(PaymentPatternType.None, false),
                WithOutCradInvoiceAmount = logic.GetInvoiceAmount(PaymentPatternType.HdPay, true),
                OrderSerial = consumption.SerialNumber,
                CardId = consumption.CardId
            };
            invoiceRequest.StaffId = ServiceContext.Current.User?.StaffId ?? 0;
            invoiceRequest.InvoiceType = request.InvoiceType;
            // For example, if the ceiling is 100 and the request asks for 120, the call throws. A
            // request for 80 replaces the ceiling and becomes the invoiced amount.
            if (request.InvoiceAmount > invoiceRequest.InvoiceAmount)
            {
                throw new MessageException($"开票金额不能大于{invoiceRequest.InvoiceAmount}");
            }
            invoiceRequest.InvoiceAmount = request.InvoiceAmount;
            InvoiceService invoiceService = new InvoiceService();
            ApplyInvoiceResultVModel invoiceResult = await invoiceService.ApplyInvoice(invoiceRequest);
            // Fails when no invoice records come back or when ErrMsg is set. ErrMsg is used as the
            // message if present, and a generic text otherwise.
            if (invoiceResult.InvoiceRecrods.Count == 0 || !invoiceResult.ErrMsg.IsNullOrEmpty())
            {
                string msg = (invoiceResult.ErrMsg.IsNullOrEmpty() ? "开票异常" : invoiceResult.ErrMsg);
                throw new MessageException(msg);
            }
            await OrderService.OpenInvoice(invoiceRequest, invoiceResult);
            // The logic is rebuilt from the id after OpenInvoice, so the serialized data is read
            // after the invoice is recorded. A null serialization becomes an empty string.
            ConsumptionLogic newLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(request.ConsumptionId);
            return new MPosApplyInvoiceResult
            {
                InvoiceResult = invoiceResult,
                LogicResult = new OrderLogicResult
                {
                    OrderLogicData = (ConsumptionLogic.SerializeAmountLogic(newLogic) ?? string.Empty)
                }
            };
        }

        public async Task<OrderLogicResult> AutoChangeOriginalItemPrice(AutoChangeOriginalItemPriceRequest request)
        {
            // A null request or an empty ItemKeyPriceMaps is rejected before the service is
            // loaded.
            if (request == null || request.ItemKeyPriceMaps.IsNullOrEmpty())
            {
                throw new MessageException("参数错误");
            }
            ConsumptionService service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            await service.AutoChangeOriginalItemPrice(request.ItemKeyPriceMaps);
            // FlushPending runs for every context except Snack. The result is then built from the
            // same service instance that applied the prices.
            if (request.OrderContextType != MPosOrderContextType.Snack)
            {
                await FlushPending();
            }
            return BuildOrderLogicResult(service);
        }
    }
}
