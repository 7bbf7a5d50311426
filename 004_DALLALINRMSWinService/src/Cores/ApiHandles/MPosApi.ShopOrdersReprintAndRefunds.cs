/*
 * Exposes the mobile POS protocols for member score flows, snack orders, reprints, deposit refunds
 * and receipts, order refunds, payment revocation, restoring a settled snack order to the cart,
 * and member tags. Each handler is tagged with an Api protocol name and gets an MPosService
 * through Instance(Request). It passes its bound request to the matching service method, awaits it
 * and wraps the outcome in Success with the message "ok". No handler checks its input or catches
 * errors, so any exception from the service leaves the handler. The handlers share no state.
 */
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi : BaseApi
    {
        // ==================== 会员相关协议 ====================

        /// <summary>
        /// 会员卡积分流水列表（分页）
        /// </summary>
        [Api("DALLALIN.MPOS.QueryScoreFlowList")]
        public async Task<IActionResult> MemberCardScoreFlowPage([FromBody] MPosMemberFlowPageRequest request)
        {
            // The service is taken from the current Request on each call. The paged score flow it
            // returns becomes the Success payload unchanged.
            var result = await MPosService.Instance(Request).QueryScoreFlowList(request);
            return Success("ok", result);
        }

        // ==================== 零食单协议 ====================

        /// <summary>
        /// 查询零食单列表
        /// </summary>
        [Api("DALLALIN.MPOS.QueryShopOrders")]
        public async Task<IActionResult> ShopOrderList([FromBody] ShopOrderListRequest requestData)
        {
            // The filter object is forwarded without any checks, and the order list the service
            // builds is the payload.
            var result = await MPosService.Instance(Request).GetShopOrders(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 零食单复结
        /// </summary>
        [Api("DALLALIN.MPOS.ReSettle")]
        public async Task<IActionResult> ReSettle([FromBody] MPosReSettleRequest requestData)
        {
            // The ReSettle protocol maps to ReSettleMemberOrder, so re-settlement behaviour is
            // changed in that service method, not here.
            var result = await MPosService.Instance(Request).ReSettleMemberOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 补打订单打印记录
        /// </summary>
        [Api("DALLALIN.MPOS.RepairPrintOrderRecord")]
        public async Task<IActionResult> RepairPrintOrderRecord([FromBody] RepairPrintRecordRequest requestData)
        {
            // This protocol reprints by order record. RepairPrintByTicketType below is the
            // separate protocol for reprinting by ticket type.
            var result = await MPosService.Instance(Request).RepairPrintRecord(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 补打印：按单据类型补打记录
        /// </summary>
        [Api("DALLALIN.MPOS.RepairPrintByTicketType")]
        public async Task<IActionResult> RepairPrintByTicketType([FromBody] RepairPrintByTicketTypeRequest requestData)
        {
            var result = await MPosService.Instance(Request).RepairPrintByTicketType(requestData);
            return Success("ok", result);
        }

        // ==================== 押金单协议 ====================

        /// <summary>
        /// 押金退还接口
        /// </summary>
        [Api("DALLALIN.MPOS.RefundDepositOrder")]
        public async Task<IActionResult> RefundDepositOrder([FromBody] DepositOrderRefundParamModel requestData)
        {
            // Whatever the service reports for the refund is returned as is. This handler adds no
            // status of its own.
            var result = await MPosService.Instance(Request).RefundDepositOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 重印押金单小票
        /// </summary>
        [Api("DALLALIN.MPOS.ReprintDepositReceipt")]
        public async Task<IActionResult> ReprintDepositReceipt(long id)
        {
            // The id has no [FromBody], so ASP.NET Core binds it from route or query values. The
            // service call returns nothing, so Success carries only the message, and a failed
            // reprint shows up only as an exception.
            await MPosService.Instance(Request).ReprintDepositReceipt(id);
            return Success("ok");
        }

        // ==================== WCT 订单与退款协议 ====================

        /// <summary>
        /// 订单退款预计算
        /// </summary>
        [Api("DALLALIN.MPOS.RefundPrepareAmount")]
        public async Task<IActionResult> RefundPrepareAmount([FromBody] MPosRefundPrepareAmountRequest requestData)
        {
            // The handler calls StandartRefundPrepareAmount, whose name differs from the protocol
            // name. It only returns the computed amounts and performs no refund itself.
            var result = await MPosService.Instance(Request).StandartRefundPrepareAmount(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 订单退款
        /// </summary>
        [Api("DALLALIN.MPOS.ReturnOrder")]
        public async Task<IActionResult> ReturnOrder([FromBody] MPosReturnOrderRequest requestData)
        {
            // The actual refund runs in the service's ReturnOrder.
            var result = await MPosService.Instance(Request).ReturnOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 撤销支付
        /// </summary>
        [Api("DALLALIN.MPOS.RevokePay")]
        public async Task<IActionResult> RevokePay([FromBody] MPosRevokePayRequest requestData)
        {
            // The RevokePay protocol is served by MPosRevokePay.
            var result = await MPosService.Instance(Request).MPosRevokePay(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 结账单转回购物车
        /// </summary>
        [Api("DALLALIN.MPOS.RestoreSnackOrderToCart")]
        public async Task<IActionResult> RestoreSnackOrderToCart([FromBody] RestoreSnackOrderToCartRequest requestData)
        {
            // The service's result for the restored order is returned as the payload.
            var result = await MPosService.Instance(Request).RestoreSnackOrderToCart(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 保存会员标签
        /// </summary>
        [Api("DALLALIN.MPOS.SaveMemberTags")]
        public async Task<IActionResult> SaveMemberTags(long memberId, [FromBody] List<long> tagIds)
        {
            // The memberId comes from route or query values and the tag ids come from the body.
            // The payload is the constant true once the service call finishes without throwing.
            await MPosService.Instance(Request).SaveMemberTags(memberId, tagIds);
            return Success("ok", true);
        }
    }
}
