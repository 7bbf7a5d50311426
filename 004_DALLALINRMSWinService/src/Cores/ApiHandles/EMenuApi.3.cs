using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Common;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Integral;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Printers;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Interfaces.Pos.NumberGenerator;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Utils;
using DALLALIN.RMS.Common.Utils.Http;
using DALLALIN.RMS.Common.Utils.LocalCache;
using DALLALIN.RMS.Models.Consts;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ViewModels.Api.EMenu;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Memeber;
using DALLALIN.RMS.Models.ViewModels.MiniProgram;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Pos;
using DALLALIN.RMS.Models.ViewModels.Printer;
using DALLALIN.RMS.Models.ViewModels.Restaurant;
using DALLALIN.RMS.Models.ViewModels.Semlog;
using DALLALIN.RMS.WinService.Configs;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.ApiBiz.KDS;
using DALLALIN.RMS.WinService.Cores.ApiHandles.Pos;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.WinService.Cores.ExternalProvider.WxApi;
using DALLALIN.RMS.WinService.Cores.WebSocket;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles;

public partial class EMenuApi : BaseApi
{
	[Api("DALLALIN.EMenu.AddToShopCart")]
	public async Task<IActionResult> AddToShopCart(AddToShopCartRequest requestData)
	{
		// EMenuService is obtained per call from the current request rather than held by the
		// controller.
		AddToShopCartResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).AddToShopCart(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.GetDepositOrderList")]
	public async Task<IActionResult> GetDepositOrderList(DepositOrderListParamModel requestData)
	{
		DepositOrderListResult ret = await new DepositOrderListApp(base.Request).Load(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.GetDepositOrderDetail")]
	public async Task<IActionResult> GetDepositOrderDetail(long id)
	{
		// A zero id is rejected along with negative ones, so valid ids start at 1.
		if (id <= 0)
		{
			return Error("入参错误");
		}
		DepositOrderDetailResult ret = await new DepositOrderDetailApp(base.Request).Load(id);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.RefundDepositOrder")]
	public async Task<IActionResult> RefundDepositOrder(DepositOrderRefundParamModel requestData)
	{
		if (requestData == null)
		{
			return Error("请求库参数为空");
		}
		if (requestData.Id <= 0)
		{
			return Error("充值记录ID错误");
		}
		if (requestData.RefundType <= 0)
		{
			return Error("退款方式错误");
		}
		// Operator identity and client type always come from the authenticated session. Any values
		// the caller puts in these fields are overwritten.
		requestData.OperatorId = base.UserAuth.UserId;
		requestData.OperatorName = base.UserAuth.Nickname;
		requestData.ClientType = base.ClientType;
		DepositOrderOperateResult ret = await new DepositOrderRefundApp(base.Request).Refund(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.TransferDeposit")]
	public async Task<IActionResult> TransferDeposit(DepositOrderTransferParamModel requestData)
	{
		if (requestData == null)
		{
			return Error("请求库参数为空");
		}
		if (requestData.Id <= 0)
		{
			return Error("充值记录ID错误");
		}
		if (requestData.CardId <= 0)
		{
			return Error("会员卡ID错误");
		}
		// As with refunds, the operator fields are filled from the session, after validation and
		// before the transfer runs.
		requestData.OperatorId = base.UserAuth.UserId;
		requestData.OperatorName = base.UserAuth.Nickname;
		requestData.ClientType = base.ClientType;
		DepositOrderOperateResult ret = await new DepositOrderTransferApp(base.Request).Transfer(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.CreateDeposit")]
	public async Task<IActionResult> CreateDeposit(DepositOrderCreateModel requestData)
	{
		if (requestData == null)
		{
			return Error("请求库参数为空");
		}
		// Both amounts are longs and must be strictly positive. Zero is rejected, and no relation
		// between Amount and PayAmount is checked here.
		if (requestData.Amount <= 0L)
		{
			return Error("充值金额必须大于0");
		}
		if (requestData.PayAmount <= 0L)
		{
			return Error("支付金额必须大于0");
		}
		// The operator fields are set only after both amount checks pass, so a rejected request is
		// never stamped with an operator.
		requestData.OperatorId = base.UserAuth.UserId;
		requestData.OperatorName = base.UserAuth.Nickname;
		requestData.ClientType = base.ClientType;
		DepositOrderOperateResult ret = await new DepositOrderCreateApp(base.Request).Create(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.ReprintDepositReceipt")]
	public async Task<IActionResult> ReprintDepositReceipt(long id)
	{
		if (id <= 0)
		{
			return Error("入参错误");
		}
		ReprintDepositReceiptApp app = new ReprintDepositReceiptApp(base.Request);
		// The reprint request is built on the server from the id alone, so the client cannot
		// supply the operator or client type.
		ReprintDepositReceiptRequestModel requestData = new ReprintDepositReceiptRequestModel();
		requestData.Id = id;
		requestData.OperatorId = base.UserAuth.UserId;
		requestData.OperatorName = base.UserAuth.Nickname;
		requestData.ClientType = base.ClientType;
		ReprintDepositReceiptResult ret = await app.Execute(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.GetPrintOrderRecordList")]
	public async Task<IActionResult> GetPrintOrderRecordList(PrintOrderRecordRequest requestData)
	{
		if (requestData == null)
		{
			return Error("请求参数为空");
		}
		// Each order type has its own required keys. DiningOut needs OrderId, Kitchen needs both
		// OrderId and OrderCode, and Cashier needs OrderCode. Any other type reaches the business
		// call unchecked.
		if (requestData.OrderType == PrintOrderRecordTypeEnum.DiningOut && requestData.OrderId <= 0)
		{
			return Error("外卖订单ID错误");
		}
		if (requestData.OrderType == PrintOrderRecordTypeEnum.Kitchen && requestData.OrderId <= 0)
		{
			return Error("外卖订单ID错误");
		}
		// Kitchen is checked twice, first for the id and then for the code. A request with a valid
		// id but a blank code still fails here.
		if (requestData.OrderType == PrintOrderRecordTypeEnum.Kitchen && string.IsNullOrWhiteSpace(requestData.OrderCode))
		{
			return Error("厨房订单编码错误");
		}
		if (requestData.OrderType == PrintOrderRecordTypeEnum.Cashier && string.IsNullOrWhiteSpace(requestData.OrderCode))
		{
			return Error("订单编码错误");
		}
		BaseResponseModel ret = await new KitchenBusiness(CacheData.Restaurant).GetPrintOrderList(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.RepairPrintOrderRecord")]
	public async Task<IActionResult> RepairPrintOrderRecord(RepairPrintRecordRequest requestData)
	{
		if (requestData == null)
		{
			return Error("请求参数为空");
		}
		// Reprints identify DiningOut and Kitchen records by RecordId, not OrderId, while Cashier
		// reprints go by OrderCode.
		if (requestData.OrderType == PrintOrderRecordTypeEnum.DiningOut && requestData.RecordId <= 0)
		{
			return Error("外卖订单ID错误");
		}
		if (requestData.OrderType == PrintOrderRecordTypeEnum.Kitchen && requestData.RecordId <= 0)
		{
			return Error("厨房打印ID错误");
		}
		if (requestData.OrderType == PrintOrderRecordTypeEnum.Cashier && string.IsNullOrWhiteSpace(requestData.OrderCode))
		{
			return Error("订单编码错误");
		}
		BaseResponseModel ret = await new KitchenBusiness(CacheData.Restaurant).RepairPrintOrder(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.GetPrintRecordImageBase64")]
	public async Task<IActionResult> GetPrintRecordImageBase64(PrintRecordImageRequest requestData)
	{
		// No validation happens at this layer, and the request goes to the business call as
		// received.
		BaseResponseModel ret = await new KitchenBusiness(CacheData.Restaurant).GetPrintRecordImageBase64(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.RepairPrintByTicketType")]
	public async Task<IActionResult> RepairPrintByTicketType(RepairPrintByTicketTypeRequest requestData)
	{
		BaseResponseModel ret = await new KitchenBusiness(CacheData.Restaurant).RepairPrintByTicketType(requestData.OrderId, requestData.PrintType, requestData.DispatchWay);
		return Success("ok", ret);
	}

	[Api("DALLALIN.EMenu.GetPreOrderMenuById")]
	public async Task<IActionResult> GetPreOrderMenuById(long id)
	{
		// Zero and negative ids are refused before the pre-order menu is looked up.
		if (id <= 0)
		{
			return Error("参数错误");
		}
		GetPreOrderMenuByIdResult ret = await new GetPreOrderMenuByIdApp(base.Request).GetPreOrderMenuById(id);
		return Success("成功", ret);
	}

	[Api("DALLALIN.EMenu.SavePreOrderMenu")]
	public async Task<IActionResult> SavePreOrderMenu(DALLALIN.RMS.Models.Entitys.PosPreorderMenuInfo model)
	{
		if (model == null)
		{
			return Error("参数不能为空");
		}
		DALLALIN.RMS.Models.Entitys.PosPreorderMenuInfo ret = await new SavePreOrderMenuApp(base.Request).SavePreOrderMenu(model);
		return Success("成功", ret);
	}

	[Api("DALLALIN.EMenu.DeletePreOrderMenu")]
	public async Task<IActionResult> DeletePreOrderMenu(long id)
	{
		// The same positive-id rule applies before a delete, so an id of 0 never reaches the
		// delete call.
		if (id <= 0)
		{
			return Error("参数错误");
		}
		string ret = await new DeletePreOrderMenuApp(base.Request).DeletePreOrderMenu(id);
		return Success("成功", ret);
	}

	[Api("DALLALIN.EMenu.GetMqttConfigInfo")]
	[SkipAuthorizeAttribute]
	[SkipHandover]
	public async Task<IActionResult> GetMqttConfigInfo()
	{
		string memberInfo = string.Empty;
		string memberToken = GetAuthToken();
		if (!string.IsNullOrWhiteSpace(memberToken))
		{
			CurrentUserInfo user = (await CustomApiAuthParse.ParseAuthTokenAsync(base.Request.Path, memberToken))?.UserAuth;
			if (user != null && user.Role == UserRoleFlag.Member)
			{
				// A member's client id part is "<userId>_<restaurantId>". For example, user 42 at
				// restaurant 7 gives "42_7", so one member gets the same id on each call at the
				// same restaurant.
				memberInfo = user.UserId + "_" + DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).GetRestaurantId();
			}
		}
		// This covers both the no-token case and the non-member case, so memberInfo is never empty
		// when the client id is built.
		if (string.IsNullOrWhiteSpace(memberInfo))
		{
			memberInfo = GenerateRequestId.GenerateMqttClientId();
		}
		string secretKey = MyConfig.MqttSecretKey;
		// The client id is the work group followed by the member part with no separator. The same
		// string is used as both clientId and username.
		string clientId = ConfigValues.MqttWorkGroup + memberInfo;
		// The timestamp is in seconds. It is signed exactly as its decimal text, so the client
		// must send the timestamp back unchanged for the password to match.
		int timestamp = TimeUtil.GetSecondTimestamp();
		MqttAccessTokenRequest accessTokenRequest = new MqttAccessTokenRequest();
		accessTokenRequest.workGroup = ConfigValues.MqttWorkGroup;
		accessTokenRequest.clientId = clientId;
		accessTokenRequest.username = clientId;
		accessTokenRequest.timestamp = timestamp;
		accessTokenRequest.signMethod = "hmacSha1";
		// The password is the HMAC-SHA1 of the timestamp text keyed with the configured secret. It
		// is not tied to the client id, so any client id with the same timestamp gets the same
		// password.
		accessTokenRequest.password = WxDecryptUtils.HMACSHA1(timestamp.ToString(), secretKey);
		return Success("ok", accessTokenRequest);
	}

	[Api("DALLALIN.EMenu.VerifyPower")]
	public async Task<IActionResult> VerifyPower(PosOperateType operateType)
	{
		VerifyPowerResult ret = await new VerifyPowerApp(base.Request).Verify(operateType);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.MPosApplyInvoice")]
	public async Task<IActionResult> MPosApplyInvoice(MPosApplyInvoiceRequest requestData)
	{
		MPosApplyInvoiceResult result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ApplyInvoice(requestData);
		return Success("ok", result);
	}

	[Api("DALLALIN.Pos.AutoChangeOriginalItemPrice")]
	public async Task<IActionResult> AutoChangeOriginalItemPrice(AutoChangeOriginalItemPriceRequest requestData)
	{
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).AutoChangeOriginalItemPrice(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.BatchDeleteCartItems")]
	public async Task<IActionResult> BatchDeleteCartItems(BatchDeleteCartItemsRequest requestData)
	{
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).BatchDeleteCartItems(requestData);
		return Success("ok", ret);
	}

	[Api("MPos.BuyCouponPackage")]
	public async Task<IActionResult> BuyCouponPackage(MPosBuyCouponPackageRequest request)
	{
		MemberBuyCouponPackageResponse ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).BuyCouponPackage(request);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.CancelSaleout")]
	public async Task<IActionResult> CancelSaleout(CancelSaleoutRequest requestData)
	{
		// The cancel returns no payload, so success is reported with the message only.
		await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).CancelSaleout(requestData);
		return Success("ok");
	}

	[Api("DALLALIN.Pos.ChangeCommissionStaff")]
	public async Task<IActionResult> ChangeCommissionStaff(ChangeCommissionStaffRequest requestData)
	{
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ChangeCommissionStaff(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.ChangeOrderInfo")]
	public async Task<IActionResult> ChangeOrderInfo(ChangeOrderInfoRequest requestData)
	{
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ChangeOrderInfo(requestData);
		return Success("ok", ret);
	}

	[Api("DALLALIN.Pos.ChangeShopCartItemNum")]
	public async Task<IActionResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest requestData)
	{
		OrderLogicResult ret = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(base.Request).ChangeShopCartItemNum(requestData);
		return Success("ok", ret);
	}
}
