/*
 * Exposes MPos operations as named API endpoints: booking arrival and table opening, coupon
 * package purchase, sale-out cancellation, order, cart and commission staff changes, member card
 * pay checks, last-login checks and checkout. Each handler takes its request model, gets a service
 * bound to the current Request from MPosService.Instance, and awaits one service call. It then
 * returns Success with the message "ok", adding the service result when the call yields one. No
 * handler validates or reshapes data itself, so rules and errors come from MPosService.
 */
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles;

public partial class MPosApi: BaseApi
{
    /// <summary>
    /// The endpoint name and the service call differ: this forwards to OpenTablePrepare, and its
    /// result goes back to the caller unchanged.
    /// </summary>
    [Api("DALLALIN.MPOS.BookOpenTablePrepare")]
    public async Task<IActionResult> BookOpenTablePrepare(BookOpenTablePrepareRequest requestData)
    {
        var result = await MPosService.Instance(Request).OpenTablePrepare(requestData);
        return Success("ok",result);
    }
    /// <summary>
    /// 预订开台
    /// </summary>
    [Api("DALLALIN.MPOS.BookOpenTable")]
    public async Task<IActionResult> BookOpenTable(BookOpenTableRequest requestData)
    {
        // Arrival and table opening happen in one service call, BookArriveOpenTableAsync.
        var result = await MPosService.Instance(Request).BookArriveOpenTableAsync(requestData);
        return Success("ok",result);
    }
    [Api("DALLALIN.MPOS.BookOrderArrived")]
    public async Task<IActionResult> BookOrderArrived(long bookingOrderId)
    {
        // Only the booking order id is passed, and the call yields nothing, so the client receives
        // just "ok".
        await MPosService.Instance(Request).BookOrderArrived(bookingOrderId);
        return Success("ok"); ;
    }

    [Api("DALLALIN.MPOS.BuyCouponPackage")]
    public async Task<IActionResult> BuyCouponPackage(MPosBuyCouponPackageRequest request)
    {
        var result = await MPosService.Instance(Request).BuyCouponPackage(request);
        return Success("ok",result);
    }
    [Api("DALLALIN.MPOS.CancelSaleout")]
    public async Task<IActionResult> CancelSaleout(CancelSaleoutRequest requestData)
    {
        // Like BookOrderArrived, this call returns no data to the client.
        await MPosService.Instance(Request).CancelSaleout(requestData);
        return Success("ok");
    }
    [Api("DALLALIN.MPOS.ChangeCommissionStaff")]
    public async Task<IActionResult> ChangeCommissionStaff(ChangeCommissionStaffRequest requestData)
    {
        var result = await MPosService.Instance(Request).ChangeCommissionStaff(requestData);
        return Success("ok",result);
    }
    [Api("DALLALIN.MPOS.ChangeOrderInfo")]
    public async Task<IActionResult> ChangeOrderInfo(ChangeOrderInfoRequest requestData)
    {
        var result = await MPosService.Instance(Request).ChangeOrderInfo(requestData);
        return Success("ok",result);
    }
    [Api("DALLALIN.MPOS.ChangeShopCartItemNum")]
    public async Task<IActionResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest requestData)
    {
        var result = await MPosService.Instance(Request).ChangeShopCartItemNum(requestData);
        return Success("ok",result);
    }
    
    [Api("DALLALIN.MPOS.ChangeSnackTable")]
    public async Task<IActionResult> ChangeSnackTable(ChangeSnackTableRequest requestData)
    {
        var result = await MPosService.Instance(Request).ChangeSnackTable(requestData);
        return Success("ok",result);
    }


    [Api("DALLALIN.MPOS.ChangeSnackTakeNo")]
    public async Task<IActionResult> ChangeSnackTakeNo(ChangeSnackTakeNoRequest requestData)
    {
        var result = await MPosService.Instance(Request).ChangeSnackTakeNo(requestData);
        return Success("ok",result);
    }
    [Api("DALLALIN.MPOS.CheckMemberCardPay")]
    public async Task<IActionResult> CheckMemberCardPay(MPosCheckMemberCardPayRequest requestData)
    {
        var result = await MPosService.Instance(Request).CheckMemberCardPayAsync(requestData);
        return Success("ok",result);
    }
    /// <summary>
    /// Only this handler carries SkipAuthorize and SkipHandover, so whatever checks those
    /// attributes skip still apply to every other endpoint here.
    /// </summary>
    [Api("DALLALIN.MPOS.CheckUserLastLogin")]
    [SkipAuthorize]
    [SkipHandover]
    public async Task<IActionResult> CheckUserLastLogin(CheckUserLastLoginRequest requestData)
    {
        var result = await MPosService.Instance(Request).CheckUserLastLoginAsync(requestData);
        return Success("ok",result);
    }
    
    [Api("DALLALIN.MPOS.Checkout")]
    public async Task<IActionResult> Checkout(MPosCheckoutRequest requestData)
    {
        // Delegates to MposCheckOut and passes its result back unchanged in the Success payload.
        var result = await MPosService.Instance(Request).MposCheckOut(requestData);
        return Success("ok",result);
    }
}
