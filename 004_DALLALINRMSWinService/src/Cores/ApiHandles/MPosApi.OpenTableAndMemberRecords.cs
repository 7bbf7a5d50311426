/*
 * Exposes the point-of-sale endpoints for opening tables, preparing amounts, member records,
 * recharges, coupons, order operations and handover. Every method follows one path: it obtains an
 * MPosService bound to the current HTTP request through Instance(this.Request), awaits the
 * matching service call, and returns that result as the payload of Success with the message "ok".
 * The methods share no fields; the only shared input is the current Request handed to the service.
 * Each call is independent, so the endpoints need no set order of calls.
 */
#region

using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;
#endregion

namespace DALLALIN.RMS.WinService.Cores.ApiHandles;

/// <summary>
/// 智能POS接口
/// </summary>
public partial class MPosApi:BaseApi
{
    /// <summary>
    /// 开台
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.OpenTable")]
    public async Task<IActionResult> OpenTable(AddOrderVModel requestData)
    {
        // The AddOrderVModel is passed to the service as received, and whatever the service
        // returns becomes the success payload.
        var qps = await MPosService.Instance(this.Request).OpenTable(requestData);
        return Success("ok", qps);
    }
    
    /// <summary>
    /// 准备金额
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.PrepareAmount")]
    public async Task<IActionResult> PrepareAmount(PrepareAmountRequest requestData)
    {
        // The "ok" message is fixed, so a caller learns about the prepared amount only from the
        // returned payload.
        var qps = await MPosService.Instance(this.Request).PrepareAmount(requestData);
        return Success("ok", qps);
    }

    /// <summary>
    /// 获取消费记录列表
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.QueryConsumeList")]
    public async Task<IActionResult> QueryConsumeList(MPosMemberPageRequest request)
    {
        // The consumption, coupon-package and recharge queries all take the same
        // MPosMemberPageRequest type and differ only in which service method they call.
        var qps = await MPosService.Instance(this.Request).QueryConsumeList(request);
        return Success("ok", qps);
    }

    /// <summary>
    /// 获取券包购买记录
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.QueryCouponPackageOrders")]
    public async Task<IActionResult> QueryCouponPackageOrders(MPosMemberPageRequest request)
    {
        var qps = await MPosService.Instance(this.Request).QueryCouponPackageOrders(request);
        return Success("ok", qps);
    }
    
    /// <summary>
    /// 获取储值列表
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.QueryRechargeOrders")]
    public async Task<IActionResult> QueryRechargeOrders(MPosMemberPageRequest request)
    {
        var qps = await MPosService.Instance(this.Request).QueryRechargeOrders(request);
        return Success("ok", qps);
    }

    /// <summary>
    /// 获取积分流水
    /// </summary>
    /// <returns></returns>
    public async Task<IActionResult> QueryCardScoreFlow(MPosMemberFlowPageRequest request)
    {
        // The service method here is QueryScoreFlowList, not a name matching this endpoint, so
        // search for that name when tracing this call. The request type is
        // MPosMemberFlowPageRequest rather than the page request the other member queries use.
        var qps = await MPosService.Instance(this.Request).QueryScoreFlowList(request);
        return Success("ok", qps);
    }

    /// <summary>
    /// 会员充值
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.MemberRecharge")]
    public async Task<IActionResult> MemberRecharge(MPosMemberRechargeRequest request)
    {
        var qps = await MPosService.Instance(this.Request).MemberRecharge(request);
        return Success("ok", qps);
    }
    
    /// <summary>
    /// 会员推送优惠券
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.PushCoupon")]
    public async Task<IActionResult> PushCoupon(MPosPushCouponRequest request)
    {
        var qps = await MPosService.Instance(this.Request).PushCoupon(request);
        return Success("ok", qps);
    }


    /// <summary>
    /// 查询操作日志
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.QueryOrderOperationLogs")]
    public async Task<IActionResult> QueryOrderOperationLogs(OrderOperationLogRequest requestData)
    {
        // The service method is GetOrderOperationLogs, so the endpoint name and the service name
        // differ.
        var qps = await MPosService.Instance(this.Request).GetOrderOperationLogs(requestData);
        return Success("ok", qps);
    }

    /// <summary>
    /// 执行订单操作
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.OrderOperation")]
    public async Task<IActionResult> OrderOperation(OrderOperationRequest requestData)
    {
        var qps = await MPosService.Instance(this.Request).OrderOperation(requestData);
        return Success("ok", qps);
    }

    /// <summary>
    /// 查询券和上传券
    /// </summary>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.QueryAndSaveCoupons")]
    public async Task<IActionResult> QueryAndSaveCoupons(MPosQueryAndSaveCouponsRequest requestData)
    {
        // The Async-suffixed QueryAndSaveCouponsAsync carries out both the coupon query and the
        // save in a single awaited call.
        var qps = await MPosService.Instance(this.Request).QueryAndSaveCouponsAsync(requestData);
        return Success("ok", qps);
    }

    /// <summary>
    /// 开启交班任务
    /// </summary>
    /// <param name="requestData"></param>
    /// <returns></returns>
    [Api("DALLALIN.MPOS.OpenHandover")]
    [SkipHandover]
    public async Task<IActionResult> OpenHandover(MPosOpenHandoverRequest requestData)
    {
        // This is the only endpoint in this file marked SkipHandover; its request is otherwise
        // handled exactly like the others.
        var qps = await MPosService.Instance(this.Request).OpenHandover(requestData);
        return Success("ok", qps);
    }
}
