/*
 * Exposes MPOS query endpoints for coupon packages, coupon templates, book orders, member balance
 * and cards, credit customers, snack orders, deposit orders and store LAN connection info. Each
 * action creates a service instance from the current Request, awaits one query on it, and wraps
 * the result in Success with the message "ok". No action keeps state between calls, so they can be
 * called in any order. GetMemberCoupons differs from the rest: it returns DataIsNotExisted when
 * the service gives back nothing.
 */
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi : BaseApi
    {
        /// <summary>
        /// 获取全部礼包
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetAllCouponPackages")]
        public async Task<IActionResult> GetAllCouponPackages()
        {
            // The action takes no input. The service result is returned as-is, with no empty
            // check.
            return Success("ok", await MPosService.Instance(Request).GetAllCouponPackages());
        }

        /// <summary>
        ///
        /// 取号机活动记录查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetBookOrders")]
        public async Task<IActionResult> GetBookOrders([FromBody] GetBookOrdersRequest requestData)
        {
            // The whole body-bound request object goes to the service unchanged. Any filtering or
            // paging it carries is applied there, not here.
            return Success("ok", await MPosService.Instance(Request).GetBookOrdersAsync(requestData));
        }

        /// <summary>
        /// 获取会员余额
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCanUseBalanceForConsume")]
        public async Task<IActionResult> GetCanUseBalanceForConsume([FromBody] MPosCanUseBalanceRequest requestData)
        {
            return Success("ok", await MPosService.Instance(Request).MPosCanUseBalanceAsync(requestData));
        }

        /// <summary>
        /// 获取消费可用的卡券模板
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCouponTemplates")]
        public async Task<IActionResult> GetCouponTemplateList([FromBody] MPosGetCouponTemplatesRequest request)
        {
            // Only Name and CouponType are read from the request. Any other field on
            // MPosGetCouponTemplatesRequest has no effect on this query.
            var data=await MPosService.Instance(Request).GetCouponTemplates(request.Name, request.CouponType);
            return Success("ok", data);
        }

        /// <summary>
        /// 按礼包ID查询查询卡券，供MPOS跟进礼包ID查询使用
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCouponTemplatesByPackageId")]
        public async Task<IActionResult> GetCouponTemplatesByPackageId(long packageId)
        {
            // packageId has no [FromBody], so it is bound like a simple parameter rather than read
            // from the JSON body.
            var data = await MPosService.Instance(Request).GetCouponTemplatesByPackageId(packageId);
            return Success("ok", data);
        }

        /// <summary>
        /// 获取记账客户
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCreditCustomerList")]
        public async Task<IActionResult> GetCreditCustomerList([FromBody] GetCreditCustomerListRequest requestData)
        {
            return Success("ok", await MPosService.Instance(Request).GetCreditCustomerList(requestData));
        }

        /// <summary>
        /// MPOS  当前零食类订单查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCurrentSnackOrder")]
        public async Task<IActionResult> GetCurrentSnackOrder([FromBody] GetCurrentSnackOrderRequest requestData)
        {
            return Success("ok", await MPosService.Instance(Request).GetCurrentSnackOrderAsync(requestData));
        }

        /// <summary>
        /// MPOS 获取寄存订单
        /// </summary>
        [Api("DALLALIN.MPOS.GetDepositOrderDetail")]
        public async Task<IActionResult> GetDepositOrderDetail(long id)
        {
            // id is a plain long without [FromBody], bound the same way as packageId above.
            return Success("ok", await MPosService.Instance(Request).GetDepositOrderDetailAsync(id));
        }

        /// <summary>
        /// MPOS 获取寄存订单
        /// </summary>
        [Api("DALLALIN.MPOS.GetDepositOrderList")]
        public async Task<IActionResult> GetDepositOrderList(DepositOrderListParamModel requestData)
        {
            // Unlike the other request objects in this file, DepositOrderListParamModel has no
            // [FromBody] attribute on it.
            return Success("ok", await MPosService.Instance(Request).GetDepositOrderListAsync(requestData));
        }

        /// <summary>
        /// 获取门店局域网连接信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetLanConnectionInfo")]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> GetLanConnectionInfo()
        {
            // This is the only action here marked SkipHandover and SkipSign, and it needs no
            // parameters.
            return Success("ok", await MPosService.Instance(Request).GetLanConnectionInfoAsync());
        }

        /// <summary>
        /// 功能描述:MPOS 根据卡号查询会员卡信息
        /// </summary>
        /// <param name="cardId">卡片Id</param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberCardById")]
        public async Task<IActionResult> GetMemberCardById(long cardId)
        {
            // Whatever the service returns for cardId is wrapped in Success. No not-found branch
            // is taken here, unlike GetMemberCoupons.
            return Success("ok", await MPosService.Instance(Request).GetMemberCardById(cardId));
        }

        /// <summary>
        /// 获取可选券查询
        /// </summary>
        /// <param name="memberId"></param>
        public async Task<IActionResult> GetMemberCoupons(long memberId)
        {
            var data = await MPosService.Instance(Request).GetMemberCoupons(memberId);
            // A null result and an empty list are treated the same way. For example, a member with
            // zero coupons gets DataIsNotExisted rather than Success with an empty list.
            if (data == null || data.Count == 0)
                return DataIsNotExisted();
            // This is reached only when at least one coupon came back.
            return Success("ok", data);
        }
    }
}
