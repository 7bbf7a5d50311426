/*
 * Exposes MPos table, scan-pay, deposit and dish operations as named API actions on the partial
 * MPosApi class. Each action hands its request object unchanged to the same-named service method,
 * except where noted. It gets that service from MPosService.Instance using the current Request,
 * awaits it, and wraps the outcome in a Success response whose message is "ok". No action catches
 * exceptions, so a failing service call propagates out before Success is reached.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi : BaseApi
    {
        [Api("DALLALIN.MPOS.ClearTable")]
        public async Task<IActionResult> ClearTable(ClearTableRequest requestData)
        {
            await MPosService.Instance(Request).ClearTable(requestData);
            // ClearTable passes nothing from its service call into the response, so callers
            // receive only the "ok" message, unlike every other action here, which also returns
            // the service result.
            return Success("ok");
        }

        [Api("DALLALIN.MPOS.ConsumptionScanPay")]
        public async Task<IActionResult> ConsumptionScanPay(ConsumptionScanPayRequest requestData)
        {
            var result = await MPosService.Instance(Request).ConsumptionScanPay(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.ConsumptionScanPayQuery")]
        public async Task<IActionResult> ConsumptionScanPayQuery(ConsumptionScanPayQueryRequest requestData)
        {
            // The operation ConsumptionScanPayQuery is served by QueryConsumptionPayStatus, the
            // only action in this file whose service method name differs from its own.
            var result = await MPosService.Instance(Request).QueryConsumptionPayStatus(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.CreateConsumptionDeposit")]
        public async Task<IActionResult> CreateConsumptionDeposit(MPosCreateConsumptionDepositRequest requestData)
        {
            var result = await MPosService.Instance(Request).CreateConsumptionDeposit(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.CreateDeposit")]
        public async Task<IActionResult> CreateDeposit(DepositOrderCreateModel requestData)
        {
            // CreateDeposit takes a DepositOrderCreateModel as its request data and forwards it as
            // is.
            var result = await MPosService.Instance(Request).CreateDeposit(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.DeleteSnackHangOrder")]
        public async Task<IActionResult> DeleteSnackHangOrder(DeleteSnackHangOrderRequest requestData)
        {
            var result = await MPosService.Instance(Request).DeleteSnackHangOrder(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.DepositChangeConsumption")]
        public async Task<IActionResult> DepositChangeConsumption(MPosDepositChangeConsumptionRequest requestData)
        {
            var result = await MPosService.Instance(Request).DepositChangeConsumption(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.DepositFullRefund")]
        public async Task<IActionResult> DepositFullRefund(MPosDepositFullRefundRequest requestData)
        {
            // A full refund and a plain refund are separate operations, each routed to its own
            // service method with its own request type.
            var result = await MPosService.Instance(Request).DepositFullRefund(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.DepositPayWithCreate")]
        public async Task<IActionResult> DepositPayWithCreate(MPosDepositPayWithCreateRequest requestData)
        {
            var result = await MPosService.Instance(Request).DepositPayWithCreate(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.DepositRefund")]
        public async Task<IActionResult> DepositRefund(MPosDepositRefundRequest requestData)
        {
            var result = await MPosService.Instance(Request).DepositRefund(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.DishOperation")]
        public async Task<IActionResult> DishOperation(DishOperationRequest requestData)
        {
            var result = await MPosService.Instance(Request).DishOperation(requestData);
            return Success("ok", result);
        }

        [Api("DALLALIN.MPOS.FindTableOrderList")]
        [SkipAuthorize]
        public async Task<IActionResult> FindTableOrderList(FindTableOrderListRequest requestData)
        {
            // As with the other actions, the service's result is returned unchanged as the payload
            // of Success.
            var result = await MPosService.Instance(Request).FindTableOrderList(requestData);
            return Success("ok", result);
        }
    }
}
