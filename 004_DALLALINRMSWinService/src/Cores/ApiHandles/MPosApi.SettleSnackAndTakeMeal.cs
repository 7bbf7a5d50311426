/*
 * Exposes the handheld POS endpoints of the partial MPosApi class, covering settling payment, the
 * snack cart, hanging and retrieving orders, refund amounts, take-out, order submission, base-data
 * sync, meal pickup and group coupons. Each handler gets a service from
 * ApiBiz.MPosService.Instance(Request) bound to the current request and awaits one call on it. It
 * then wraps the outcome with Success("ok"), adding the service result as payload when there is
 * one. The class holds no state of its own. Request data is passed through unchecked, and any
 * exception from the service leaves the handler before Success is reached.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// 手持POS-接口
    /// </summary>
    public partial class MPosApi : BaseApi
    {
        /// <summary>
        /// 结算支付-服务于POS端(手持POS)
        /// </summary>
       
        [Api("DALLALIN.MPOS.SettlePay")]
        public async Task<IActionResult> MPosSettlePayAsync(MPosSettlePayRequest requestData)
        {

            // The service is created per call from Request, so it works with this request's
            // context rather than a shared instance.
            var result =await ApiBiz.MPosService.Instance(Request).SettlePay(requestData);
            // The message is always "ok", and the settlement result goes back as the payload.
            return Success("ok", result);

        }
        /// <summary>
        /// 加入购物车-服务于POS端(手持POS)
        /// </summary>

        [Api("DALLALIN.MPOS.SnackAddToShopCart")]
        public async Task<IActionResult> MPosSnackAddToShopCartAsync(SnackAddToShopCartRequest requestData)
        {

            // The add-to-cart request goes to the service unchanged; the updated result is what
            // the handler returns.
            var result = await ApiBiz.MPosService.Instance(Request).SnackAddToShopCart(requestData);
            return Success("ok", result);

        }
        /// <summary>
        ///批量修改购物车内的商品数量--服务于POS端(手持POS)
        /// </summary>

        [Api("DALLALIN.MPOS.SnackChangeShopCartItemNum")]
        public async Task<IActionResult> MPosSnackChangeShopCartItemNumAsync(SnackChangeShopCartItemNumRequest requestData)
        {

            // Per the summary, this applies a batch of quantity changes in one service call rather
            // than one call per item.
            var result = await ApiBiz.MPosService.Instance(Request).SnackChangeShopCartItemNum(requestData);
            return Success("ok", result);

        }
        /// <summary>
        /// 挂单接口--服务于POS端(手持POS)
        /// </summary>

        [Api("DALLALIN.MPOS.SnackHangOrder")]
        public async Task<IActionResult> MPosSnackHangOrderAsync(SnackHangOrderRequest requestData)
        {

            // The hang-order request is forwarded unchanged; the service result becomes the
            // response payload.
            var result = await ApiBiz.MPosService.Instance(Request).SnackHangOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 提交退货退款金额-服务于POS端(手持POS)
        /// </summary>

        [Api("DALLALIN.MPOS.SnackRefundPrepareAmount")]
        public async Task<IActionResult> MPosSnackRefundPrepareAmountAsync(MPosSnackRefundPrepareAmountRequest requestData)
        {

            // Nothing is captured from this call, so the response carries only the "ok" message.
            await ApiBiz.MPosService.Instance(Request).SnackRefundPrepareAmount(requestData);
            return Success("ok");
        }
        /// <summary>
        /// 设置、取消外卖--服务于POS端(手持POS)
        /// </summary>
       

        [Api("DALLALIN.MPOS.SnackSetOrderTakeOut")]
        public async Task<IActionResult> MPosSnackSetOrderTakeOutAsync(SnackSetOrderTakeOutRequest requestData)
        {

            // The service method is SetSnackTakeOut, which is named differently from the route;
            // one request covers both setting and cancelling take-out.
            var result = await ApiBiz.MPosService.Instance(Request).SetSnackTakeOut(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// 提交订单接口--服务于POS端(手持POS)
        /// </summary>

        [Api("DALLALIN.MPOS.SubmitOrder")]
        public async Task<IActionResult> MPosSnackSubmitOrderAsync(SubmitOrderRequest requestData)
        {
            // The submit call is awaited before the response is built.
            var result = await ApiBiz.MPosService.Instance(Request).SubmitOrder(requestData);
            return Success("ok", result);
        }
        /// <summary>
        ///  下载基础资料--服务于POS端(手持POS)
        /// </summary>
    
        [Api("DALLALIN.MPOS.SyncBaseData")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> SyncBaseDataAsync(BaseDataCacheSyncRequest requestData)
        {
            // Unlike the order endpoints, this handler carries SkipAuthorize and SkipHandover in
            // addition to its Api name.
            var result = await ApiBiz.MPosService.Instance(Request).SyncBaseData(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// 取餐接口--服务于POS端(手持POS)
        /// </summary>

        public async Task<IActionResult> MposTakeMeelAsync(MposTakeMeelRequest requestData)
        {
            // The pickup call returns nothing to the caller, only "ok".
            await ApiBiz.MPosService.Instance(Request).MposTakeMeel(requestData);
            return Success("ok");
        }
        /// <summary>
        /// 取消已取餐的单据--服务于POS端(手持POS)
        /// </summary>

        public async Task<IActionResult> MposTakeMeelCancelAsync(MposTakeMeelCancelRequest requestData)
        {
            // Only "ok" is returned once the cancel call completes.
            await ApiBiz.MPosService.Instance(Request).MposTakeMeelCancel(requestData);
            return Success("ok");
        }
        /// <summary>
        /// 取挂单--服务于POS端(手持POS)
        /// </summary>
        [Api("DALLALIN.MPOS.TakeSnackHangOrder")]
        public async Task<IActionResult> MPosTakeSnackHangOrderAsync(TakeSnackHangOrderRequest requestData)
        {
            // The service method is named TakeSnackHangOrderRequest; its result is returned as the
            // payload.
            var result = await ApiBiz.MPosService.Instance(Request).TakeSnackHangOrderRequest(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// 返回成功结果
        /// </summary>
        [Api("DALLALIN.MPOS.Test")]
        [SkipAuthorize]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> CheckVersionAsync()
        {
            // No service is called here. Task.FromResult lets the synchronous Success("ok") fit
            // the async signature, and this is the only handler that also has SkipSign.
            return await Task.FromResult<IActionResult>(Success("ok"));
        }

        /// <summary>
        /// 4.8 团购预下购-服务于POS端(手持POS)
        /// </summary>
        /// <param name="requestData">4.8 团购预下购-接口参数</param>
        /// <returns>4.8 团购预下购-返回结果</returns>
        [Api("DALLALIN.MPOS.ThirdGroupCouponPrepare")]
        public async Task<IActionResult> MPosThirdGroupCouponPrepareAsync(ThirdGroupCouponPrepareRequest requestData)
        {
            // Per the summary, this is the group-purchase pre-order step, and its result is
            // returned as the payload.
            var result = await ApiBiz.MPosService.Instance(Request).ThirdGroupCouponPrepare(requestData);
            return Success("ok", result);
        }
    }
}
