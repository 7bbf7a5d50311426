/*
 * Opens a table order and makes sure a handover is active for the mobile POS. OpenTable checks
 * roles, stamps the order as MPOS-sourced, normal, device-placed and created by the current staff,
 * then saves it, reads back its consumption id and flushes pending work before replying.
 * OpenHandover returns the current handover if one exists; otherwise it opens one and re-reads it
 * to confirm.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// MPOS 开台
        /// </summary>
        public async Task<OpenTableResult> OpenTable(AddOrderVModel request)
        {
            // A null request or TableId 0 is rejected before any role check.
            if (request == null || request.TableId == 0)
                throw new MessageException("开台参数错误！");
            CheckRole(PosOperateType.开台, "");
            // Bringing in a pre-order menu needs the 开台带入预点菜 permission on top of 开台.
            if (request.PreOrderMenuId > 0)
                CheckRole(PosOperateType.开台带入预点菜, "");

            // These fields overwrite whatever the caller sent.
            request.OrderSource = OrderSourceType.MPOS开台;
            request.PropertyType = OrderPropertyType.正常单;
            request.OrderType = OrderType.设备下单;
            request.CreateBy = ServiceContext.Current.User?.StaffId ?? 0;

            var orderId = await OrderService.AddOrderBySingle(request);
            // If the order cannot be read back, ConsumptionId falls back to 0.
            var order = await new OrderBusiness().GetByIdAsync<PosOrderInfo>(orderId);

            // Pending work is flushed after the read-back, followed by a 50 ms pause before the
            // result is returned.
            await FlushPending();
            await Task.Delay(50);

            return new OpenTableResult
            {
                OrderId = orderId,
                ConsumptionId = order?.ConsumptionId ?? 0
            };
        }
    }
}

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 确保存在有效班次；已有班次直接返回，否则创建并开班
        /// </summary>
        public async Task<MPosOpenHandoverResult> OpenHandover(MPosOpenHandoverRequest requestData)
        {
            // A null request is replaced with a default one, so the reserve fee and shift come
            // from its defaults.
            requestData ??= new MPosOpenHandoverRequest();
            var current = await HandoverService.GetCurrentHandoverAsync();
            // An existing handover with Id > 0 is returned without opening a new one.
            if (current?.Id > 0)
                return new MPosOpenHandoverResult { HandoverId = current.Id };

            await new HandoverService().OpenHandoverAsync(
                requestData.ReserveFee,
                requestData.HandoverShiftId);

            // The current handover is re-read to confirm the open worked; a missing one or Id <= 0
            // throws.
            var opened = await HandoverService.GetCurrentHandoverAsync();
            if (opened == null || opened.Id <= 0)
                throw new MessageException("开班失败，请重试");

            return new MPosOpenHandoverResult { HandoverId = opened.Id };
        }
    }
}
