/*
 * Exposes the e-menu endpoints for deposits, dishes, table orders, coupons, credit customers and
 * member cards as one part of the EMenuApi controller. Each action tags itself with an Api name
 * and an HTTP verb. It then gets an EMenuService through Instance with the current Request and
 * awaits exactly one service call. The result goes to Success with the message "ok". The actions
 * share no fields and need no call order, so each can be changed or moved on its own.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class EMenuApi : BaseApi
    {
        /// <summary>
        /// The string in Api is the endpoint's public name, kept separate from the C# method name,
        /// so renaming the method alone leaves that name as it is.
        /// </summary>
        [Api("DALLALIN.EMenu.DepositRefund")]
        [HttpPost]
        public async Task<IActionResult> DepositRefund(MPosDepositRefundRequest requestData)
        {
            // The fully qualified path names the same ApiBiz EMenuService that the other actions
            // reach through the using directive.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).DepositRefund(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// This is the only action here whose parameter is marked FromBody, so its request is read
        /// from the POST body explicitly.
        /// </summary>
        [Api("DALLALIN.EMenu.DishOperation")]
        [HttpPost]
        public async Task<IActionResult> DishOperation([FromBody] DishOperationRequest requestData)
        {
            var model = await EMenuService.Instance(Request).DishOperation(requestData);
            return Success("ok", model);
        }

        /// <summary>
        /// This action carries SkipAuthorize, unlike every other action in this part of the class;
        /// take that into account before adding sensitive data to its response.
        /// </summary>
        [Api("DALLALIN.EMenu.FindTableOrderList")]
        [SkipAuthorize]
        [HttpPost]
        public async Task<IActionResult> FindTableOrderList(FindTableOrderListRequest requestData)
        {
            var model = await EMenuService.Instance(Request).FindTableOrderList(requestData);
            return Success("ok", model);
        }
        [Api("DALLALIN.EMenu.GetAllCouponPackages")]
        [HttpGet]
        /// <summary>
        /// 获取所有卡包列表
        /// </summary>
        /// <returns>卡包列表</returns>
        public async Task<IActionResult> GetAllCouponPackages()
        {
            var model = await EMenuService.Instance(Request).GetAllCouponPackages();
            return Success("ok", model);
        }

        /// <summary>
        /// The public name GetCanUseBalanceForConsume maps to the service method
        /// MPosCanUseBalanceAsync, so a search by one name will not find the other.
        /// </summary>
        [Api("DALLALIN.EMenu.GetCanUseBalanceForConsume")]
        [HttpPost]
        public async Task<IActionResult> GetCanUseBalanceForConsume(MPosCanUseBalanceRequest requestData)
        {
            var mode = await EMenuService.Instance(Request).MPosCanUseBalanceAsync(requestData);
            return Success("ok", mode);
        }

        [Api("DALLALIN.EMenu.GetCouponTemplates")]
        [HttpGet]
        /// <summary>
        /// 获取卡券模板列表
        /// </summary>
        /// <returns>卡券模板列表</returns>
        public async Task<IActionResult> GetCouponTemplates(MPosGetCouponTemplatesRequest request)
        {
            // Only Name and CouponType are taken from the request and passed on, so adding a
            // filter field to the request model has no effect until it is also forwarded here.
            var model = await EMenuService.Instance(Request).GetCouponTemplates(request.Name,request.CouponType);
            return Success("ok", model);
        }

        /// <summary>
        /// 根据卡包ID获取卡券模板列表
        /// </summary>
        /// <param name="packageId">卡包ID</param>
        /// <returns>卡券模板列表</returns>
        [Api("DALLALIN.EMenu.GetCouponTemplatesByPackageId")]
        [HttpGet]
        public async Task<IActionResult> GetCouponTemplatesByPackageId(long packageId)
        {
            // The package id comes in as a plain long parameter rather than a request model.
            var model = await EMenuService.Instance(Request).GetCouponTemplatesByPackageId(packageId);
            return Success("ok", model);
        }

        [Api("DALLALIN.EMenu.GetCreditCustomerList")]
        [HttpPost]
        public async Task<IActionResult> GetCreditCustomerList(GetCreditCustomerListRequest requestData)
        {
            var model = await EMenuService.Instance(Request).GetCreditCustomerList(requestData);
            return Success("ok", model);
        }

        /// <summary>
        /// The deposit order id is a single long taken from the GET request.
        /// </summary>
        [Api("DALLALIN.EMenu.GetDepositOrderDetail")]
        [HttpGet]
        public async Task<IActionResult> GetDepositOrderDetail(long id)
        {
            var order = await EMenuService.Instance(Request).GetDepositOrderDetailAsync(id);
            return Success("ok", order);
        }

        /// <summary>
        /// The parameter type is written with a partial namespace path to the Deposit view models
        /// because that namespace is not imported at the top.
        /// </summary>
        [Api("DALLALIN.EMenu.GetDepositOrderList")]
        [HttpPost]
        /// <summary>
        /// 获取订金单列表
        /// </summary>
        /// <param name="requestData">查询条件</param>
        /// <returns>订金单列表</returns>
        public async Task<IActionResult> GetDepositOrderList(Models.ViewModels.Deposit.DepositOrderListParamModel requestData)
        {
            var list = await EMenuService.Instance(Request).GetDepositOrderListAsync(requestData);
            return Success("ok", list);
        }

        /// <summary>
        /// 根据卡片ID获取卡片详情
        /// </summary>
        /// <param name="cardId">卡片ID</param>
        /// <returns>卡片详情视图模型</returns>
        [Api("DALLALIN.EMenu.GetMemberCardById")]
        [HttpGet]
        public async Task<IActionResult> GetMemberCardById(long cardId)
        {
            // The card id is passed through unchanged; any lookup or not-found handling happens in
            // the service.
            var model = await EMenuService.Instance(Request).GetMemberCardById(cardId);
            return Success("ok", model);
        }

        [Api("DALLALIN.EMenu.GetMemberCouponList")]
        [HttpGet]
        public async Task<IActionResult> GetMemberCouponList(long memberId)
        {
            var model = await EMenuService.Instance(Request).GetMemberCouponList(memberId);
            return Success("ok", model);
        }

        /// <summary>
        /// This action accepts both GET and POST and takes no input, so both verbs reach the same
        /// service call.
        /// </summary>
        [Api("DALLALIN.EMenu.GetMemberCreateInitData")]
        [HttpGet]
        [HttpPost]
        /// <summary>
        /// 获取会员创建初始化数据
        /// </summary>
        /// <returns>会员创建初始化数据</returns>
        public async Task<IActionResult> GetMemberCreateInitData()
        {
            var model = await EMenuService.Instance(Request).GetMemberCreateInitData();
            return Success("ok", model);
        }
    }
}
