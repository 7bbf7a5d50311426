/*
 * Exposes the Android and MPos endpoints for order logs, order lists, resettlement, refunds and
 * returns, ticket reprints, payment revocation, member history and deposit refunds. Each action
 * hands the current Request to EMenuService.Instance and awaits one service method. Non-void
 * results are wrapped with Success("ok", ...), while the deposit reprint answers with a bare
 * Success("ok"). No state is kept between calls. Nothing here catches exceptions, so any failure
 * in a service call leaves the action unhandled.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// 与Android端的接口
    /// </summary>
    public partial class EMenuApi : BaseApi
    {
        /// <summary>
        /// 查询订单操作日志
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryOrderOperationLogs")]
        [HttpPost("order/operation/log/query")]
        public async Task<IActionResult> QueryOrderOperationLogs(OrderOperationLogRequest requestData)
        {
            // The request body is passed to GetOrderOperationLogs unchanged, and the awaited log
            // data becomes the response payload under the "ok" message.
            return Success("ok", await EMenuService.Instance(Request).GetOrderOperationLogs(requestData));
        }

        /// <summary>
        /// 查询点单中台的订单列表
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryShopOrders")]
        [HttpPost("shoporder/list/fortable")]
        public async Task<IActionResult> QueryShopOrders(ShopOrderListRequest requestData)
        {
            // The route ends in "fortable", but the action forwards the request to GetShopOrders
            // without filtering it or choosing a table itself.
            return Success("ok", await EMenuService.Instance(Request).GetShopOrders(requestData));
        }

        /// <summary>
        /// 订单重新结算
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ReSettle")]
        [HttpPost("re/settle")]
        public async Task<IActionResult> ReSettle(MPosReSettleRequest requestData)
        {
            // The action name and the service method differ, so ReSettle lands on
            // ReSettleMemberOrder; whatever it returns is sent back as the payload.
            return Success("ok", await EMenuService.Instance(Request).ReSettleMemberOrder(requestData));
        }

        /// <summary>
        /// 退货获取退款金额
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.RefundPrepareAmount")]
        [HttpPost("refundprepareamount")]
        public async Task<IActionResult> RefundPrepareAmount(MPosRefundPrepareAmountRequest requestData)
        {
            // The service method name is spelled StandartRefundPrepareAmount, so the spelling must
            // match when calls are traced or renamed. Its awaited result is the refund amount sent
            // to the client.
            return Success("ok", await EMenuService.Instance(Request).StandartRefundPrepareAmount(requestData));
        }

        /// <summary>
        /// MPos端退货
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ReturnOrder")]
        [HttpPost("return/order")]
        public async Task<IActionResult> ReturnOrder(MPosReturnOrderRequest requestData)
        {
            // The return request is forwarded to the service method of the same name, and its
            // result is the response payload.
            return Success("ok", await EMenuService.Instance(Request).ReturnOrder(requestData));
        }

        /// <summary>
        /// MPos端按小票类型补印
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.RepairPrintByTicketType")]
        [HttpPost("reprint/ticket")]
        public async Task<IActionResult> RepairPrintByTicketType(RepairPrintByTicketTypeRequest requestData)
        {
            // Reprints by ticket type go to RepairPrintByTicketType, which differs from the
            // record-based reprint at "reprint/update" below.
            return Success("ok", await EMenuService.Instance(Request).RepairPrintByTicketType(requestData));
        }

        /// <summary>
        /// 补打接口
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.RepairPrintOrderRecord")]
        [HttpPost("reprint/update")]
        public async Task<IActionResult> RepairPrintOrderRecord(RepairPrintRecordRequest requestData)
        {
            // The action is RepairPrintOrderRecord, but it calls the service's RepairPrintRecord.
            return Success("ok", await EMenuService.Instance(Request).RepairPrintRecord(requestData));
        }

        /// <summary>
        /// 撤销支付
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.RevokePay")]
        [HttpPost("revoke/pay")]
        public async Task<IActionResult> RevokePay(MPosRevokePayRequest requestData)
        {
            // Revocation is handled by MPosRevokePay, and its result is returned as the payload.
            return Success("ok", await EMenuService.Instance(Request).MPosRevokePay(requestData));
        }

        /// <summary>
        /// 获取会员流水
        /// </summary>
        [Api("DALLALIN.EMenu.QueryScoreFlowList")]
        [HttpPost("member/score/flow")]
        public async Task<IActionResult> QueryScoreFlowList(MPosMemberFlowPageRequest request)
        {
            // Only this member query takes MPosMemberFlowPageRequest; the recharge and package
            // queries below share MPosMemberPageRequest.
            return Success("ok", await EMenuService.Instance(Request).QueryScoreFlowList(request));
        }

        /// <summary>
        /// 余额充值/充值赠送/退款/实体卡充值赠送 列表
        /// </summary>
        [Api("DALLALIN.EMenu.QueryRechargeOrders")]
        [HttpPost("member/recharge")]
        public async Task<IActionResult> QueryRechargeOrders(MPosMemberPageRequest request)
        {
            // One paged request type serves both this recharge list and the package order list
            // below, so changing its fields affects both endpoints.
            return Success("ok", await EMenuService.Instance(Request).QueryRechargeOrders(request));
        }

        /// <summary>
        /// 套餐购买订单
        /// </summary>
        [Api("DALLALIN.EMenu.QueryCouponPackageOrders")]
        [HttpPost("member/package/orders")]
        public async Task<IActionResult> QueryCouponPackageOrders(MPosMemberPageRequest request)
        {
            return Success("ok", await EMenuService.Instance(Request).QueryCouponPackageOrders(request));
        }

        /// <summary>
        /// 退还订单押金
        /// </summary>
        [Api("DALLALIN.EMenu.RefundDepositOrder")]
        [HttpPost("deposit/refund")]
        public async Task<IActionResult> RefundDepositOrder(DepositOrderRefundParamModel requestData)
        {
            // The deposit refund takes a DepositOrderRefundParamModel from the Deposit view models
            // rather than an MPos request type.
            return Success("ok", await EMenuService.Instance(Request).RefundDepositOrder(requestData));
        }

        /// <summary>
        /// 补打押金缴存小票
        /// </summary>
        [Api("DALLALIN.EMenu.ReprintDepositReceipt")]
        [HttpGet("reprint/deposit/{id}")]
        public async Task<IActionResult> ReprintDepositReceipt(long id)
        {
            // The id comes from the {id} route segment of a GET, unlike the other actions, which
            // read a POST body. The awaited call yields no value to return.
            await EMenuService.Instance(Request).ReprintDepositReceipt(id);
            // Only the "ok" message is returned, with no data payload.
            return Success("ok");
        }
    }
}
