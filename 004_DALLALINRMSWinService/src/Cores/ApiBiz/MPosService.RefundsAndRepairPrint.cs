/*
 * Refund, reject and reprint actions for the mobile POS. RefundDepositAsync refunds a deposit
 * order idempotently. The caller's trade number is mapped to an effective trade number through the
 * shared idempotency cache, and the remote refund record is searched both before and after
 * refunding. The cache entry is dropped only when a refund throws and no successful record is
 * found. StandartRefundPrepareAmount refunds a prepayment through the consumption context.
 * RejectWctOrder reports a merchant rejection upstream and then marks the local order.
 * RepairPrintByTicketType puts the matching print records of a consumption back into the wait
 * state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Wct;
using DALLALIN.RMS.Models.ParamModel.Wct;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// MPos 独立调用退款。
    /// 1. 边界校验：只允许 MPos 场景复用已有退款能力
    /// 2. 幂等处理：同一退款请求重试时不重复创建退款单 / 流水
    /// 3. 退款执行与结果反馈统一收口
    /// </summary>
    public async Task<DepositRefundResponseModel> RefundDepositAsync(DepositOrderRefundParamModel request)
    {
        // A deposit id and a positive refund amount are required. The trade number is checked
        // separately because it is the idempotency key.
        if (request == null || request.BusinessId <= 0 || request.RefundAmount <= 0)
        {
            throw new MessageException("参数错误");
        }

        if (request.TradeNo.IsNullOrWhiteSpace())
        {
            throw new MessageException("缺少幂等键");
        }

        // Permission is checked only after the input is valid.
        CheckRole(Role.PosOperateType.MPos_Refund, "");

        var orderDetail = await new DepositApi().GetDepositOrderDetailAsync(request.BusinessId);

        if (orderDetail == null || orderDetail.Id == 0)
        {
            throw new MessageException("订金单不存在");
        }

        // A deposit tied to a consumption can be refunded only when that consumption exists and is
        // settled; a deposit with no consumption skips these checks.
        if (orderDetail.ConsumptionId > 0)
        {
            var orderBusiness = new OrderBusiness();
            var consumption = orderBusiness.GetConsumptionById(orderDetail.ConsumptionId);
            if (consumption == null || consumption.Id == 0)
            {
                throw new MessageException("关联的消费单不存在，无法执行退款");
            }

            if (consumption.ConsumptionStatus != (int)DiningOrderStatus.Settled)
            {
                throw new MessageException("消费单未结账，无法执行退款");
            }
        }

        var rawTradeNo = request.TradeNo;
        // The effective trade number comes from the shared idempotency cache, keyed by the raw
        // trade number, with CreateOrderCode passed as the generator. The remote refund is
        // searched and made with this number, not the raw one.
        var effectiveTradeNo = GetOrCreateIdempotentTradeNo(rawTradeNo, CreateOrderCode);

        // 幂等检查：同一请求重试时查询已有退款结果
        DepositRefundResponseModel existingResponse = null;
        try
        {
            // Only a MessageException from the search is swallowed; any other exception propagates
            // before a refund is attempted.
            existingResponse = await new DepositApi().DepositRefundSearchAsync(effectiveTradeNo);
        }
        catch (MessageException)
        {
            // 查询异常则继续正常退款流程
        }

        // A found record with an empty error message counts as a completed refund and is returned
        // as it is, so a retry does not refund twice.
        if (existingResponse != null && existingResponse.ErrMsg.IsNullOrWhiteSpace())
        {
            return existingResponse;
        }

        // The request is changed in place: it now carries the effective trade number and is marked
        // refund-only.
        request.TradeNo = effectiveTradeNo;
        request.IsOnlyRefund = true;

        try
        {
            var response = await new DepositService().DepositOrderRefundAsync(request);

            if (response.ErrMsg.IsNullOrWhiteSpace())
            {
                return response;
            }

            // When the refund answer carries an error, the record is searched once more. A found
            // record is returned even if it also carries an error; otherwise the original response
            // is returned.
            var retryResponse = await new DepositApi().DepositRefundSearchAsync(effectiveTradeNo);
            return retryResponse ?? response;
        }
        catch (Exception ex)
        {
            // 兜底检查退款结果
            var checkResponse = await new DepositApi().DepositRefundSearchAsync(effectiveTradeNo);
            // After an exception the refund may still have gone through, so a successful record
            // from the search wins over the exception.
            if (checkResponse != null && checkResponse.ErrMsg.IsNullOrWhiteSpace())
            {
                return checkResponse;
            }

            // Only at this point is the raw trade number dropped from the cache, so the next
            // request with it does not reuse this effective trade number. The error is then
            // rethrown as a MessageException with the original message.
            IdempotencyTradeNoMap.TryRemove(rawTradeNo, out _);
            throw new MessageException($"退款失败: {ex.Message}");
        }
    }

    /// <summary>
    /// POS 消费上下文和 MPos 订金上下文退预支都复用这一入口。
    /// 1. 先按上下文类型解析 ConsumptionService
    /// 2. 非订金上下文再刷新一次待处理队列
    /// 3. 再把结果组装成 OrderLogicResult 给 MPos 继续使用
    /// </summary>
    public async Task<OrderLogicResult> StandartRefundPrepareAmount(MPosRefundPrepareAmountRequest request)
    {
        if (request == null)
        {
            throw new MessageException("参数错误");
        }

        // Zero or negative amounts are rejected here; an id of zero or less is rejected later
        // inside GetConsumptionServiceAsync.
        if (request.RefundAmount <= 0)
        {
            throw new MessageException("退款金额必须大于0");
        }

        CheckRole(Role.PosOperateType.Bill_RefundSubmit, "");

        var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        await consumptionService.StandartRefundPrepareAmount(request.RefundAmount);

        // Pending work is flushed for every context except DepositOrder.
        if (request.OrderContextType != MPosOrderContextType.DepositOrder)
        {
            await FlushPending();
        }

        return BuildOrderLogicResult(consumptionService);
    }

    /// <summary>
    /// 拒单：上报拒单导入状态，并更新本地订单状态
    /// </summary>
    /// <param name="request">拒单请求</param>
    /// <returns></returns>
    public async Task<WctOrderOperationResult> RejectWctOrder(RejectWctOrderRequest request)
    {
        // Failures come back in ErrMsg instead of being thrown, so callers read Success and
        // ErrMsg.
        var result = new WctOrderOperationResult();

        if (request == null || request.Id <= 0)
        {
            result.ErrMsg = "参数错误";
            return result;
        }

        var user = ServiceContext.Current.User;
        var operatorId = user == null ? 0L : user.StaffId;
        var operatorName = ServiceContext.Current.User?.DisplayName ?? "";

        try
        {
            var orderBusiness = new OrderBusiness();
            var order = await orderBusiness.GetWctOrderDetail(request.Id);

            if (order == null || order.Id == 0)
            {
                result.ErrMsg = "订单不存在";
                return result;
            }

            // Only orders in status 1 can be rejected; any other status is reported as changed.
            if (order.Status != 1)
            {
                result.ErrMsg = "订单状态已变更，请刷新";
                return result;
            }

            // The rejection is reported upstream before the local status is set. If the upload
            // throws, the local order keeps its status and the exception message is returned in
            // ErrMsg.
            await new WctApi().UploadOrderImportStatus(new UploadOrderImportStatusRequestModel
            {
                Id = request.OnlineDataId,
                Status = WctOrderImportStatus.PermanentError,
                ErrorMsg = "商户拒单",
                ImportLogId = request.Id,
                ConsumptionId = request.ConsumptionId
            });

            // Local status 3 is written with the operator, who is id 0 with an empty name when no
            // user is logged in.
            ConsumptionService.SetWctOrderStatus(request.Id, 3, operatorId, operatorName);

            result.Success = true;
            return result;
        }
        catch (Exception ex)
        {
            LogUtil.Error($"拒单失败, Id:{request.Id}", ex);
            result.ErrMsg = ex.Message;
            return result;
        }
    }

    /// <summary>
    /// 根据出品类型解析并补印菜票
    /// </summary>
    public async Task<RepairPrintByTicketTypeResult> RepairPrintByTicketType(RepairPrintByTicketTypeRequest request)
    {
        // Each listed ticket type needs its own print permission; types not listed pass without a
        // permission check.
        var ticketType = (PrintTicketType)request.TicketType;
        switch (ticketType)
        {
            case PrintTicketType.KindTicket:
                CheckRole(Role.PosOperateType.MPosPrintTicket_MaiDan, "");
                break;
            case PrintTicketType.MaDanPrintTicket:
                CheckRole(Role.PosOperateType.MPosPrintTicket_UpReceiptTicket, "");
                break;
            case PrintTicketType.TempKindTicket:
                CheckRole(Role.PosOperateType.MPosPrintTicket_TempOrderTicket, "");
                break;
            case PrintTicketType.TempMaDanPrintTicket:
                CheckRole(Role.PosOperateType.MPosPrintTicket_TempUpReceiptTicket, "");
                break;
            case PrintTicketType.PackingFeedPrintTicket:
                CheckRole(Role.PosOperateType.MPosPrintTicket_OnlineOrderReceiptTicket, "");
                break;
            case PrintTicketType.WCTPrintTime:
                CheckRole(Role.PosOperateType.MPosPrintTicket_WctTicket, "");
                break;
        }

        var consumption = await new CommonBusiness().GetByIdAsync<PosConsumptionInfo>(request.ConsumptionId, "");
        if (consumption == null)
        {
            throw new MessageException("消费单不存在");
        }

        // OrderIds is a comma-separated list: "12, 15,,20" gives 12, 15 and 20, because empty
        // entries are dropped and each part is trimmed. A non-numeric part makes Convert.ToInt64
        // throw a FormatException.
        var orderIds = (consumption.OrderIds ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Convert.ToInt64(s.Trim()))
            .ToList();

        if (orderIds.Count == 0)
        {
            throw new MessageException("未找到关联订单");
        }

        var tickets = await PrintRecordService.GetPrintOrderRecordListByOrderId(orderIds);
        // Records are matched by comparing their ticket type, as an integer, with the requested
        // value.
        var updatedTickets = tickets.Where(t => (int)t.PrintTicketType == request.TicketType).ToList();

        foreach (var ticket in updatedTickets)
        {
            // Each matching record is set back to the wait state, one call per record.
            await PrintRecordService.SetPrintOrderRecordToWait(ticket.PrintOrderRecordId);
        }

        // Success is reported even when no record matched the ticket type.
        return new RepairPrintByTicketTypeResult { Success = true };
    }
}
