/*
 * Exposes mobile-POS operations as named API endpoints, each registered through an Api attribute
 * string rather than a route. Every handler follows the same path: it gets an MPosService instance
 * bound to the current Request, forwards its argument unchanged to one service method, and wraps
 * the outcome in Success("ok"), adding the service result as data where there is one. The
 * operations cover held orders, takeaway orders, take-number orders and their batch forms, the
 * in-production list, and a power check. No state is shared between handlers apart from the
 * Request each one passes on.
 */
using Microsoft.AspNetCore.Mvc;
using MQTTnet;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Json;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.ApiHandles;
using DALLALIN.RMS.WinService.Cores.Attributes;
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Threading.Tasks;


namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// MPOS专用API
    /// </summary>
    public partial class MPosApi : BaseApi
    {
        /// <summary>
        /// MPOS 删除挂单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.DeletePreOrderMenu")]
        public async Task<IActionResult> DeletePreOrderMenu(long id)
        {
            // A fresh service instance is obtained from Request on every call; if the awaited
            // deletion throws, the exception leaves the handler and the Success reply is never
            // built.
            await MPosService.Instance(Request).DeletePreOrderMenu(id);
            // Only the fixed "ok" message is returned, with no data, so a caller learns of success
            // only from the absence of an error.
            return Success("ok");
        }

        /// <summary>
        /// 打印挂单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.PrintPreOrderMenu")]
        public async Task<IActionResult> PrintPreOrderMenu(long id)
        {
            // The held order is printed through the service's reprint path,
            // PrintOrderMenuAgainAsync, using the same id that DeletePreOrderMenu takes.
            await MPosService.Instance(Request).PrintOrderMenuAgainAsync(id);
            return Success("ok");
        }

        #region 酒店外卖订单查询
        /// <summary>
        /// 酒店外卖订单查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetWctOrders")]
        public async Task<IActionResult> GetWctOrders(GetWctOrdersRequest requestData)
        {
            // The request object is passed through as received, so any filtering or paging it
            // carries is applied inside GetWctOrdersAsync.
            var result = await MPosService.Instance(Request).GetWctOrdersAsync(requestData);
            // The two-argument Success overload returns the service result as the payload
            // alongside "ok".
            return Success("ok", result);
        }

        /// <summary>
        /// 酒店外卖订单详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetWctOrderDetail")]
        public async Task<IActionResult> GetWctOrderDetail(long id)
        {
            var result = await MPosService.Instance(Request).GetWctOrderDetailAsync(id);
            return Success("ok", result);
        }

        /// <summary>
        /// 接听外卖订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.AcceptWctOrder")]
        public async Task<IActionResult> AcceptWctOrder(AcceptWctOrderRequest requestData)
        {
            // Accepting and rejecting both pass their request straight through and return whatever
            // result object the service produces.
            var result = await MPosService.Instance(Request).AcceptWctOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 拒绝订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RejectWctOrder")]
        public async Task<IActionResult> RejectWctOrder(RejectWctOrderRequest requestData)
        {
            var result = await MPosService.Instance(Request).RejectWctOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 取号订单查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetTakeNumberOrderList")]
        public async Task<IActionResult> GetTakeNumberOrderList(MposTakeNumberListRequest requestData)
        {
            // The exposed name GetTakeNumberOrderList maps to GetMposTakeNumberList, and
            // SearchTakeNumberCallList below maps to GetTakeNumberCallList, so the API names and
            // service method names differ.
            var result = await MPosService.Instance(Request).GetMposTakeNumberList(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 搜索取号订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SearchTakeNumberCallList")]
        public async Task<IActionResult> SearchTakeNumberCallList(MposTakeNumberSearchRequest requestData)
        {
            var result = await MPosService.Instance(Request).GetTakeNumberCallList(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 取号订单-叫号
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.CallNumber")]
        public async Task<IActionResult> CallNumber(MposCallNumberRequest requestData)
        {
            // Calling a single number returns the service result, whereas BatchCallNumber further
            // down returns only "ok".
            var result = await MPosService.Instance(Request).CallNumber(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 取号订单-出餐
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.TakeMeel")]
        public async Task<IActionResult> TakeMeel(MposTakeMeelRequest requestData)
        {
            // Serving a meal and cancelling it return no payload, so a client that needs the
            // updated state must query the list endpoints again.
            await MPosService.Instance(Request).MposTakeMeel(requestData);
            return Success("ok");
        }

        /// <summary>
        /// 取号订单-取消出餐
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.TakeMeelCancel")]
        public async Task<IActionResult> TakeMeelCancel(MposTakeMeelCancelRequest requestData)
        {
            await MPosService.Instance(Request).MposTakeMeelCancel(requestData);
            return Success("ok");
        }

        /// <summary>
        /// 取号订单-批量叫号
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BatchCallNumber")]
        public async Task<IActionResult> BatchCallNumber(MposBatchCallNumberRequest requestData)
        {
            await MPosService.Instance(Request).BatchCallNumberAsync(requestData);
            return Success("ok");
        }

        /// <summary>
        /// 取号订单-批量出餐
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BatchTakeMeel")]
        public async Task<IActionResult> BatchTakeMeel(MposBatchTakeMeelRequest requestData)
        {
            // The exposed name BatchTakeMeel is routed to BatchTakeMealAsync, whose spelling
            // differs.
            await MPosService.Instance(Request).BatchTakeMealAsync(requestData);
            return Success("ok");
        }

        /// <summary>
        /// 生产中
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetInProductionTakeNumberList")]
        public async Task<IActionResult> GetInProductionTakeNumberList(MposInProductionListRequest requestData)
        {
            // This handler takes its own request type, MposInProductionListRequest, rather than
            // the take-number list request.
            var result = await MPosService.Instance(Request).MPosGetInProductionListAsync(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 校验操作密码
        /// </summary>
        /// <param name="operateType"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.VerifyPower")]
        public async Task<IActionResult> VerifyPower(PosOperateType operateType)
        {
            // VerifyPower is called without await, so this handler runs synchronously and its
            // async signature only wraps the already computed result in a task.
            var result = MPosService.Instance(Request).VerifyPower(operateType);
            return Success("ok", result);
        }
        #endregion
    }
}
