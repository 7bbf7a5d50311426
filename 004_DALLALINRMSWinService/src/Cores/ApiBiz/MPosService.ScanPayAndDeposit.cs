/*
 * Handles MPOS requests against an open consumption: paying it by scanning a customer's payment
 * code, checking the resulting payment record, clearing the table, attaching a deposit and
 * creating a deposit order. ConsumptionScanPay validates the request and classifies the barcode.
 * It may then log in a member found through a WeChat pay code, and starts the payment, capped at
 * the outstanding amount. The PayInfoId it returns is what QueryConsumptionPayStatus later reads,
 * and both map the stored status into the same result shape. Staff and terminal details come from
 * ServiceContext.Current rather than from the request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Common.Tasks;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.BusinessLogicCommon;
using Newtonsoft.Json;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Booking;
namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// Bad input and group orders throw MessageException, while an unrecognized code or a failed
    /// payment comes back as a result with PayStatus and ErrorCode set, so callers must handle both
    /// paths.
    /// </summary>
    public async Task<ConsumptionScanPayResult> ConsumptionScanPay(ConsumptionScanPayRequest request)
    {
        if (request is null)
            throw new MessageException("参数错误");

        if (request.Amount <= 0)
            throw new MessageException("支付金额必须大于0");

        if (string.IsNullOrWhiteSpace(request.BarCode))
            throw new MessageException("请先扫描用户付款码");

        // Spaces are stripped before the code type is detected, before the member lookup and
        // before the pay call.
        var barcodeType = BusinessLogicBiz.GetBarcodeType(request.BarCode.Replace(" ", ""));
        // Rejected before the consumption is loaded, so an unreadable code costs no order lookup
        // and returns PayStatus -1 with BarCodeNotSupport.
        if (barcodeType == OnlinePaymentAccountType.None)
        {
            return new ConsumptionScanPayResult
            {
                PayStatus = -1,
                ErrorCode = (int)ValueResultCode.BarCodeNotSupport,
                ErrorMessage = "无法识别的付款码",
            };
        }

        var consumption = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
        // Group orders never reach the member lookup or the payment call.
        if (consumption.OrderLogic.IsGroupOrder)
            throw new MessageException("团体台不支持扫码支付");

        // All four conditions must hold: the caller asked for it, the code is WXPay, the config
        // flag equals exactly 1, and no member card is already on the order, so an attached member
        // is never replaced.
        if (request.QueryMemberByPayCode
            && barcodeType == OnlinePaymentAccountType.WXPay
            && DataCache.Instance.OnlineConfig.ScanPaymentCodeQueryAndLoginMember == 1
            && consumption.OrderLogic.CardInfo is null)
        {
            // Any exception in the lookup, login or coupon steps is logged and swallowed, so the
            // payment below still runs, just without a member.
            try
            {
                // The merchant is chosen by barcode type, requesting terminal and the order's
                // floor; a null result skips the member lookup entirely.
                var foodCourt = BarcodePayService.GetForRestaurant(
                    barcodeType,
                    ServiceContext.Current.RequestTerminal.DeviceId,
                    consumption.OrderLogic.MainOrder.Order.FloorId);
                if (foodCourt != null)
                {
                    var memberApi = new MemberApi();
                    var memberResult = await memberApi.GetMemberCardByPayAuthCode((int)barcodeType, foodCourt.JHFMerchantCode, request.BarCode.Replace(" ", ""));
                    // Login happens only on a Success status with a non-null card; other statuses
                    // fall through silently with no log entry.
                    if (memberResult.Status == (int)AlipayMemberResultCode.Success && memberResult.Card != null)
                    {
                        await consumption.MemberLogin(memberResult.Card, MemberLoginType.WxpayCard, true);

                        // Coupons are queried only when the card reports a positive count, passing
                        // an empty id list.
                        if (memberResult.Card.CouponCount > 0)
                        {
                            var couponApi = new CouponApi();
                            var coupons = await couponApi.QueryCouponList(memberResult.Card.MemberId, new List<long>(), true);
                            if (coupons != null)
                            {
                                await consumption.SaveCoupons(coupons);
                            }
                        }

                        LogUtil.Info($"MPOS扫码自动识别会员成功: CardId={memberResult.Card.CardId}, MemberName={memberResult.Card.MemberName}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("MPOS扫码自动识别会员失败", ex);
            }
        }

        var staffId = ServiceContext.Current.User?.StaffId ?? 0;
        var staffName = ServiceContext.Current.User?.DisplayName ?? "";
        // The pay call is given a 120-second cancellation window.
        var cancel = new CancellationSourceWithReason(TimeSpan.FromSeconds(120));

        // The charge never exceeds what is still owed: a request for 100 against an obligation of
        // 80 pays 80, while a request for 50 pays 50. The obligation check inside the pay call is
        // then switched off.
        var payAmount = Math.Min(request.Amount, consumption.OrderLogic.TotalObligationAmount);
        var payInfo = await consumption.ScanBarcdePay(new ScanPayParamVModel
        {
            Amount = payAmount,
            BarCode = request.BarCode.Replace(" ", ""),
            BarcodeType = barcodeType,
            OperatorId = staffId,
            OperatorName = staffName,
            IsForPreparePay = false,
            IgnoreObligationCheck = true,
        }, cancel);

        LogUtil.Info($"MPOS消费单扫码支付发起: PayNo={payInfo?.PayNo}, PayStatus={payInfo?.PayStatus}");

        // Status mapping: a null payInfo gives PayStatus -1 and Id 0; Invalid is reported as 0;
        // Fail keeps its numeric status but adds BarCodeInvalid and PayFailMsg, falling back to a
        // default text; any other status passes through with Ok.
        return new ConsumptionScanPayResult
        {
            PayInfoId = payInfo?.Id ?? 0,
            PayStatus = payInfo != null && (int)payInfo.PayStatus == (int)ConsumptionPayStatus.Invalid ? 0 : (int?)payInfo?.PayStatus ?? -1,
            PayNo = payInfo?.PayNo,
            ErrorCode = payInfo != null && (int)payInfo.PayStatus == (int)ConsumptionPayStatus.Fail ? (int)ValueResultCode.BarCodeInvalid : (int)ValueResultCode.Ok,
            ErrorMessage = payInfo != null && (int)payInfo.PayStatus == (int)ConsumptionPayStatus.Fail ? payInfo.PayFailMsg ?? "支付失败，请重试" : null,
        };
    }

    /// <summary>
    /// Builds the consumption from its shop cart rather than through GetConsumptionServiceAsync,
    /// and awaits FlushPending only after the clear has finished.
    /// </summary>
    public async Task ClearTable(ClearTableRequest request)
    {
        var consumption = await ConsumptionService.CreateConsumptionServiceFromShopCart(request.ConsumptionId);
        await consumption.ClearTable();

        await FlushPending();
    }

    /// <summary>
    /// Polls a payment started by ConsumptionScanPay. A missing record returns NoBillExist with
    /// PayStatus -1 instead of throwing. Otherwise the status is mapped the same way, except that
    /// the fallback failure text is shorter.
    /// </summary>
    public async Task<ConsumptionScanPayResult> QueryConsumptionPayStatus(ConsumptionScanPayQueryRequest request)
    {
        if (request is null || request.PayInfoId <= 0)
            throw new MessageException("参数错误");

        var dal = new OrderPayBusiness();
        var payInfo = await dal.GetById(request.PayInfoId);
        if (payInfo is null)
        {
            return new ConsumptionScanPayResult
            {
                PayStatus = -1,
                ErrorCode = (int)ValueResultCode.NoBillExist,
                ErrorMessage = "支付记录不存在",
            };
        }

        return new ConsumptionScanPayResult
        {
            PayInfoId = payInfo.Id,
            PayStatus = (int)payInfo.PayStatus == (int)ConsumptionPayStatus.Invalid ? 0 : (int)payInfo.PayStatus,
            PayNo = payInfo.PayNo,
            ErrorCode = (int)payInfo.PayStatus == (int)ConsumptionPayStatus.Fail ? (int)ValueResultCode.BarCodeInvalid : (int)ValueResultCode.Ok,
            ErrorMessage = (int)payInfo.PayStatus == (int)ConsumptionPayStatus.Fail ? payInfo.PayFailMsg ?? "支付失败" : null,
        };
    }

    /// <summary>
    /// A blank device id from the request falls back to SecurityUtil.ClientId, and a missing
    /// terminal gives terminal id 0.
    /// </summary>
    async private Task<ConsumptionService> CreateConsumptionServiceFromPOSSnack()
    {
        var deviceId = WebApiHelper.GetClientDeviceId(_request);
        if (deviceId.IsNullOrWhiteSpace())
            deviceId = SecurityUtil.ClientId;

        var terminalDeviceId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0;
        var consumption = await OrderService.CreatePOSSnackSettle(deviceId, terminalDeviceId, null, true);

        return consumption;
    }

    /// <summary>
    /// Both ids must be positive and the AddDeposit role is checked before the consumption is
    /// loaded. The returned OrderLogicResult reflects the order after the deposit is attached.
    /// </summary>
    public async Task<OrderLogicResult> CreateConsumptionDeposit(MPosCreateConsumptionDepositRequest request)
    {
        if (request is null || request.ConsumptionId <= 0 || request.DepositOrderId <= 0)
            throw new MessageException("参数错误");

        CheckRole(Role.PosOperateType.AddDeposit);

        var consumption = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

        var staffId = ServiceContext.Current.User?.StaffId ?? 0;
        var staffName = ServiceContext.Current.User?.DisplayName ?? "";
        await consumption.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel
        {
            DepositOrderId = request.DepositOrderId,
            SerialNumber = request.SerialNumber,
            PaymentName = request.PaymentName,
            TotalAmount = request.TotalAmount,
            RemainAmount = request.RemainAmount,
            CustomerName = request.CustomerName,
            CustomerPhone = request.CustomerPhone,
            DepositType = (DALLALIN.RMS.BusinessLogicCommon.Enums.Booking.DepositType)request.DepositType,
            DepositCreateTime = request.DepositCreateTime,
            OperatorId = staffId,
            OperatorName = staffName
        });

        return BuildOrderLogicResult(consumption);
    }

    public async Task<DepositOrderResponseModel> CreateDepositOrder(DepositOrderCreateModel request)
    {
        string clientId = SecurityUtil.ClientId;
        LogUtil.Info($"clientId: {clientId}，开始创建预定接口！");
        // The signed-in client id is passed along with 0 as the third argument.
        return await BookingService.SaveDepositOrder(request, clientId, 0);
    }
}
