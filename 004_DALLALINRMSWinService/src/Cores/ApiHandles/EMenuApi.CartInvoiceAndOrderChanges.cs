/*
 * Exposes cart, invoice and order-change operations as HTTP endpoints. Stacked Api attributes
 * register one handler under several names with Pos, MPOS and EMenu prefixes, so different clients
 * reach the same code. Each handler asks EMenuService.Instance for a service tied to the current
 * request, awaits a single call, and wraps the result in Success with the message "ok". Handlers
 * that change the order return an OrderLogicResult carrying the updated order logic.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Models.Consts;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles;

public partial class EMenuApi : BaseApi
{
	/// <summary>
	/// This endpoint is registered under EMenu and MPOS names only, without a Pos alias.
	/// </summary>
	[Api("DALLALIN.EMenu.AddToShopCart")]
	[Api("DALLALIN.MPOS.AddToShopCart")]
	public async Task<IActionResult> AddToShopCart(AddToShopCartRequest requestData)
	{
		// EMenuService is obtained per call from the current request rather than held by the
		// controller.
		AddToShopCartResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).AddToShopCart(requestData);
		return Success("ok", ret);
	}

	/// <summary>
	/// Three API names lead to the same invoice request on EMenuService.ApplyInvoice.
	/// </summary>
	[Api("DALLALIN.Pos.MPosApplyInvoice")]
	[Api("DALLALIN.MPOS.ApplyInvoice")]
	[Api("DALLALIN.EMenu.ApplyInvoice")]
	public async Task<IActionResult> MPosApplyInvoice(MPosApplyInvoiceRequest requestData)
	{
		MPosApplyInvoiceResult result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ApplyInvoice(requestData);
		return Success("ok", result);
	}

	[Api("DALLALIN.Pos.AutoChangeOriginalItemPrice")]
	[Api("DALLALIN.MPOS.AutoChangeOriginalItemPrice")]
	[Api("DALLALIN.EMenu.AutoChangeOriginalItemPrice")]
	public async Task<IActionResult> AutoChangeOriginalItemPrice(AutoChangeOriginalItemPriceRequest requestData)
	{
		// The service returns the order logic after the original item prices have been adjusted.
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).AutoChangeOriginalItemPrice(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.BatchDeleteCartItems")]
	[Api("DALLALIN.MPOS.BatchDeleteCartItems")]
	[Api("DALLALIN.EMenu.BatchDeleteCartItems")]
	public async Task<IActionResult> BatchDeleteCartItems(BatchDeleteCartItemsRequest requestData)
	{
		// The batch delete is served by EMenuService.DeleteItemCart, whose name differs from the
		// endpoint's.
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).DeleteItemCart(requestData);
		return Success("ok", ret);
	}

	/// <summary>
	/// One of the two names carries only the MPos prefix, without the DALLALIN prefix the other
	/// endpoints use.
	/// </summary>
	[Api("MPos.BuyCouponPackage")]
	[Api("DALLALIN.EMenu.BuyCouponPackage")]
	public async Task<IActionResult> BuyCouponPackage(MPosBuyCouponPackageRequest request)
	{
		MemberBuyCouponPackageResponse ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).BuyCouponPackage(request);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.CancelSaleout")]
	[Api("DALLALIN.EMenu.CancelSaleout")]
	public async Task<IActionResult> CancelSaleout(CancelSaleoutRequest requestData)
	{
		// The cancel returns no payload, so success is reported with the message only.
		await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).CancelSaleout(requestData);
		return Success("ok");
	}

	[Api("DALLALIN.Pos.ChangeCommissionStaff")]
	[Api("DALLALIN.EMenu.ChangeCommissionStaff")]
	public async Task<IActionResult> ChangeCommissionStaff(ChangeCommissionStaffRequest requestData)
	{
		// The updated order logic is returned so the client can redraw the order after the
		// commission staff change.
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ChangeCommissionStaff(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.ChangeOrderInfo")]
	[Api("DALLALIN.EMenu.ChangeOrderInfo")]
	public async Task<IActionResult> ChangeOrderInfo(ChangeOrderInfoRequest requestData)
	{
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ChangeOrderInfo(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.ChangeShopCartItemNum")]
	[Api("DALLALIN.EMenu.ChangeShopCartItemNum")]
	public async Task<IActionResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest requestData)
	{
		// Like the other order changes, the item count change responds with the recalculated order
		// logic.
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ChangeShopCartItemNum(requestData);
		return Success("ok", ret);
	}
}
