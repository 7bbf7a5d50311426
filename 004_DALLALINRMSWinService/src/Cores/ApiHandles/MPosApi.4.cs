using Microsoft.AspNetCore.Mvc;
using MQTTnet;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Booking;
using DALLALIN.RMS.BusinessLogicCommon.CaptchaHelper;
using DALLALIN.RMS.BusinessLogicCommon.Channel;
using DALLALIN.RMS.BusinessLogicCommon.ChannelFoodDetail;
using DALLALIN.RMS.BusinessLogicCommon.Dictionary;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Order;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Payment;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.ExternalInterfaceMenu;
using DALLALIN.RMS.BusinessLogicCommon.Food;
using DALLALIN.RMS.BusinessLogicCommon.Food.Adjust;
using DALLALIN.RMS.BusinessLogicCommon.Food.Category;
using DALLALIN.RMS.BusinessLogicCommon.Food.Detail;
using DALLALIN.RMS.BusinessLogicCommon.Food.FixedPackage;
using DALLALIN.RMS.BusinessLogicCommon.Kitchen.KitchenArea;
using DALLALIN.RMS.BusinessLogicCommon.Kitchen.Model;
using DALLALIN.RMS.BusinessLogicCommon.Miscellaneous;
using DALLALIN.RMS.BusinessLogicCommon.Order;
using DALLALIN.RMS.BusinessLogicCommon.Order.Model;
using DALLALIN.RMS.BusinessLogicCommon.Order.Recommended;
using DALLALIN.RMS.BusinessLogicCommon.Other;
using DALLALIN.RMS.BusinessLogicCommon.Payment;
using DALLALIN.RMS.BusinessLogicCommon.Payment.Model;
using DALLALIN.RMS.BusinessLogicCommon.Payment.Request.Common;
using DALLALIN.RMS.BusinessLogicCommon.Print.NetPrint;
using DALLALIN.RMS.BusinessLogicCommon.Print.PrintRule;
using DALLALIN.RMS.BusinessLogicCommon.Promotion;
using DALLALIN.RMS.BusinessLogicCommon.Promotion.Model;
using DALLALIN.RMS.BusinessLogicCommon.Promotion.Request;
using DALLALIN.RMS.BusinessLogicCommon.Promotion.Response;
using DALLALIN.RMS.BusinessLogicCommon.Role.Model;
using DALLALIN.RMS.BusinessLogicCommon.Table;
using DALLALIN.RMS.BusinessLogicCommon.Table.Map;
using DALLALIN.RMS.BusinessLogicCommon.Table.Map.Model;
using DALLALIN.RMS.BusinessLogicCommon.Table.Model;
using DALLALIN.RMS.Common.BackHelper;
using DALLALIN.RMS.Common.Json;
using DALLALIN.RMS.Common.Redis.MessageQueue;
using DALLALIN.RMS.Common.Redis.Utils;
using DALLALIN.RMS.Common.SnowflakeHelper;
using DALLALIN.RMS.Models.Codes;
using DALLALIN.RMS.Models.Entity;
using DALLALIN.RMS.Models.Entity.Food;
using DALLALIN.RMS.Models.Entity.FoodPackage;
using DALLALIN.RMS.Models.Entity.Kitchen;
using DALLALIN.RMS.Models.Entity.KitchenArea;
using DALLALIN.RMS.Models.Entity.Order;
using DALLALIN.RMS.Models.Entity.Payment;
using DALLALIN.RMS.Models.IModels;
using DALLALIN.RMS.Models.Models;
using DALLALIN.RMS.Models.Models.Book;
using DALLALIN.RMS.Models.Models.ExtraMenu;
using DALLALIN.RMS.Models.Models.Kitchen;
using DALLALIN.RMS.Models.Models.Open;
using DALLALIN.RMS.Models.Models.Others;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Call;
using DALLALIN.RMS.Models.ViewModels.CaptchaHelper;
using DALLALIN.RMS.Models.ViewModels.Channel;
using DALLALIN.RMS.Models.ViewModels.Enum;
using DALLALIN.RMS.Models.ViewModels.ExtraMenu;
using DALLALIN.RMS.Models.ViewModels.ExtraMenu.Base;
using DALLALIN.RMS.Models.ViewModels.Food;
using DALLALIN.RMS.Models.ViewModels.Food.Detail;
using DALLALIN.RMS.Models.ViewModels.Food.Kitchen;
using DALLALIN.RMS.Models.ViewModels.Food.Model;
using DALLALIN.RMS.Models.ViewModels.Kitchen;
using DALLALIN.RMS.Models.ViewModels.Kitchen.Model;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.Models.ViewModels.Order.Request;
using DALLALIN.RMS.Models.ViewModels.Order.Response;
using DALLALIN.RMS.Models.ViewModels.Payment;
using DALLALIN.RMS.Models.ViewModels.Payment.Request;
using DALLALIN.RMS.Models.ViewModels.Payment.Response;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.Models.ViewModels.Printer.Request.Order;
using DALLALIN.RMS.Models.ViewModels.Printer.Request.PrintRule;
using DALLALIN.RMS.Models.ViewModels.Printer.Request.ReleaseOrder;
using DALLALIN.RMS.Models.ViewModels.Printer.Response.Order;
using DALLALIN.RMS.Models.ViewModels.Promotion;
using DALLALIN.RMS.Models.ViewModels.Promotion.Common;
using DALLALIN.RMS.Models.ViewModels.Promotion.Request;
using DALLALIN.RMS.Models.ViewModels.Promotion.Response;
using DALLALIN.RMS.Models.ViewModels.Table;
using DALLALIN.RMS.Models.ViewModels.Table.Map;
using DALLALIN.RMS.Models.ViewModels.Table.Model;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.ApiHandles;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.WinService.Cores.Attributes.Filter;
using DALLALIN.RMS.WinService.Cores.Attributes.UrlPatch;
using DALLALIN.RMS.WinService.Cores.MqttClientHelper;
using DALLALIN.RMS.WinService.Cores.SocketHelper;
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
            // Each handler gets an MPosService bound to the current Request and forwards to it.
            // The service call decides what happens for an unknown or already removed id; this
            // layer adds no check before it.
            var result = await MPosService.Instance(Request).DeletePreOrderMenu(id);
            return Success("ok", result);
        }

        /// <summary>
        /// 打印挂单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.PrintPreOrderMenu")]
        public async Task<IActionResult> PrintPreOrderMenu(long id)
        {
            // The held order is looked up again by id at print time, so the printout shows
            // whatever the order holds now. Printing does not delete the held order; that is done
            // through DeletePreOrderMenu.
            var result = await MPosService.Instance(Request).PrintPreOrderMenu(id);
            return Success("ok", result);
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
            // Filtering and paging for delivery orders come from GetWctOrdersRequest and are
            // applied by the service. The wrapper passes the request on unchanged.
            var result = await MPosService.Instance(Request).GetWctOrdersAsync(requestData);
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
            // The id here is the delivery order's own id, the same kind of value GetWctOrders
            // returns in its list.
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
            // Accepting and rejecting are separate endpoints that act on the same delivery orders.
            // Whether an order already handled by one can still be sent to the other is decided in
            // the service.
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
            // The reject request is forwarded as is, so any reason or extra fields in
            // RejectWctOrderRequest must be filled in by the client.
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
            // This full list uses MposTakeNumberListRequest, while SearchTakeNumberCallList below
            // takes its own search request type. The two are kept as separate endpoints.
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
            // The search result is returned as the service builds it, with no extra shaping in
            // this layer.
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
            // Calling a single number hands back the service result. The batch version further
            // down returns nothing.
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
            // The route name and the method name both use the spelling "TakeMeel". Clients call
            // the route string in the Api attribute, so renaming it would break existing callers.
            var result = await MPosService.Instance(Request).TakeMeel(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 取号订单-取消出餐
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.TakeMeelCancel")]
        public async Task<IActionResult> TakeMeelCancel(MposTakeMeelCancelRequest requestData)
        {
            // Cancelling reverses a meal hand-out for one take-number order. The route keeps the
            // same "TakeMeel" spelling as the hand-out endpoint.
            var result = await MPosService.Instance(Request).TakeMeelCancel(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 取号订单-批量叫号
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BatchCallNumber")]
        public async Task<IActionResult> BatchCallNumber(MposBatchCallNumberRequest requestData)
        {
            // Batch calling returns only "ok" with no payload. A caller can't learn from the reply
            // which numbers were called, so it has to reload the list to see the new state.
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
            // As with batch calling, batch meal hand-out returns no per-order result, only "ok". A
            // client that needs the outcome of each order must query again afterwards.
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
            // This lists take-number orders that are still in production, kept apart from the call
            // and meal lists above.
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
            // VerifyPower is called without await and its return value is passed straight through.
            // This method has no await, so it runs synchronously even though it is declared async.
            var result = MPosService.Instance(Request).VerifyPower(operateType);
            return Success("ok", result);
        }
        #endregion
    }
}
