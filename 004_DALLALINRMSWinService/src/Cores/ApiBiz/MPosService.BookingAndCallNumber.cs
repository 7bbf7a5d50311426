/*
 * Covers the mobile POS steps for booking table opening, cancelling a booking's arrival, buying a
 * coupon package with a member card, calling a take-number, and cancelling sold-out items. Each
 * public method checks its input and, where it calls CheckRole, the operator's role, then hands
 * the work to a business API or service. The booking preparation works out which tables still need
 * picking. The coupon purchase builds a payment parameter from cached payment types and, for
 * scanned payments, the barcode. Calling a number also notifies over MQTT and plays a voice
 * broadcast.
 */
using App.Sync;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Report;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Tasks;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// 预订单开台准备
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<BookOpenTablePrepareResult> OpenTablePrepare(BookOpenTablePrepareRequest request)
    {
        // A null request or a non-positive id is rejected before the booking API is called, so a
        // zero id never reaches it.
        if (request == null || request.BookingOrderId <= 0)
        {
            throw new MessageException("参数错误");
        }

        var bookingOrderDetail = await new BookingApi().GetBookingOrderDetailAsync(request.BookingOrderId);
        // Only orders in EFFECT status can be prepared; a detail that comes back null gets the
        // same status error as a wrong status.
        if (bookingOrderDetail == null || bookingOrderDetail.Status != BookingOrderStatus.EFFECT)
        {
            throw new MessageException("预订单状态异常");
        }

        var result = new BookOpenTablePrepareResult
        {
            BookingOrderId = bookingOrderDetail.Id,
            BookingTableCount = bookingOrderDetail.BookingTableCount,
            TableIds = bookingOrderDetail.BookingTableConfigObject?.Select(item => item.TableId).ToList() ?? new List<long>(),
            IsSelectTable = !bookingOrderDetail.BookingTableConfigObject.IsNullOrEmpty(),
            OccupiedTableNames = new List<string>()
        };

        // The current table list supplies the TableId, IsEmpty and DisplayTableName values that
        // both branches below read.
        var tables = await new OrderBusiness().FindTableOrderList(false);

        if (result.IsSelectTable)
        {
            var needSelectCount = 0;
            // Example: the booking reserves tables 1, 2 and 3, table 2 is occupied and table 3 is
            // not in the list. NeedSelectCount becomes 2, but only table 2's name is added,
            // because a missing table has no display name.
            foreach (var tableId in result.TableIds)
            {
                var table = tables.FirstOrDefault(item => item.TableId == tableId);
                if (table == null || !table.IsEmpty)
                {
                    needSelectCount++;
                    if (table != null)
                    {
                        result.OccupiedTableNames.Add(table.DisplayTableName);
                    }
                }
            }
            result.NeedSelectCount = needSelectCount;
        }
        else
        {
            // A non-positive count is treated as one table. For example, a count of 0 with three
            // empty tables gives NeedSelectCount 1.
            if (result.BookingTableCount <= 0)
            {
                result.BookingTableCount = 1;
            }

            // The check is against the number of empty tables returned, so it fails when too few
            // tables are free.
            if (result.BookingTableCount > tables.Count(item => item.IsEmpty))
            {
                throw new MessageException("桌台数不够，无法开台");
            }

            result.NeedSelectCount = result.BookingTableCount;
        }

        return result;
    }

    //取消预订单到店
    public async Task CancelBookingOrderArrived(long bookingOrderId)
    {
        if (bookingOrderId <= 0)
        {
            throw new MessageException("预订单ID不能为空");
        }

        // The role is checked only after the id check, so a bad id reports the parameter error
        // even to an operator without the role.
        CheckRole(PosOperateType.CancelArrived);
        var service = new DALLALIN.RMS.Business.Services.Booking.BookingService();
        await service.BookingOrderArrivedAsync(new DALLALIN.RMS.Models.ViewModels.Booking.BookingOrderArrivedParamModel
        {
            BookingOrderId = bookingOrderId
        });
    }

    #region 挂单相关方法

    #endregion
    #region 会员相关方法

    /// <summary>
    /// 移动端办理会员卡购买优惠券券包
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<MemberBuyCouponPackageResponse> BuyCouponPackageByMember(MPosBuyCouponPackageRequest request)
    {
        // Here the role check runs first, so an operator without the role is refused before the
        // request is even checked for null.
        CheckRole(PosOperateType.BuyCouponPackageByCard);
        
        if (request == null || request.CouponPackageId <= 0)
        {
            throw new MessageException("请选择优惠券券包");
        }

        if (request.PaymentPatternId <= 0)
        {
            throw new MessageException("请选择支付方式");
        }

        var memberApi = new MemberApi();
        var card = await memberApi.GetMemberCardById(request.CardId);
        if (card == null)
        {
            throw new MessageException("会员卡不存在");
        }

        if (!card.IsStored)
        {
            throw new MessageException("该卡不支持储值，无法购买！");
        }

        // The payment type is found by id in the cached list; an id missing from the cache is
        // rejected.
        var paymentType = DataCache.Instance.PaymentTypes.FirstOrDefault(c => c.PaymentPatternId == request.PaymentPatternId);
        if (paymentType == null)
        {
            throw new MessageException("支付方式不存在");
        }

        var payType = (PaymentPatternType)paymentType.PaymentPatternType;
        var accountType = OnlinePaymentAccountType.Unknown;
        var jhfMerchantCode = string.Empty;
        var barCode = request.BarCode ?? string.Empty;
        // Only mobile payment needs a barcode. Other payment types keep the Unknown account type
        // and an empty merchant code, and pass the barcode as an empty string when none was sent.
        if (payType == PaymentPatternType.MobilePayment)
        {
            if (string.IsNullOrWhiteSpace(barCode))
            {
                throw new MessageException("扫码支付需要提供付款码");
            }
            // The barcode's detected account type selects the recharge payment service, and that
            // service supplies the merchant code for the purchase.
            accountType = BusinessLogicBiz.GetBarcodeType(barCode);
            if (accountType == OnlinePaymentAccountType.Unknown)
            {
                throw new MessageException("无法识别的付款码，请扫描微信/支付宝/云闪付付款码");
            }
            var barcodePayService = BarcodePayService.GetForRecharge(accountType);
            if (barcodePayService == null)
            {
                throw new MessageException("未配置支付账号");
            }
            jhfMerchantCode = barcodePayService.JHFMerchantCode;
        }

        // OperationAmount and PayAmount both take request.PayAmount, and the member card id is
        // passed through as given.
        var param = new BuyCouponPackageParamModel
        {
            BusinessType = BusinessType.BuyCouponPackageByCard,
            PaymentPatternId = paymentType.PaymentPatternId,
            PaymentPatternName = paymentType.PaymentPatternName,
            PaymentPatternType = paymentType.PaymentPatternType,
            PaymentAccountType = (long)accountType,
            TradeNo = !string.IsNullOrWhiteSpace(request.IdempotencyKey) ? request.IdempotencyKey : $"{BusinessType.BuyCouponPackageByCard.ToInt()}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
            TerminalType = TerminalType.Android,
            TerminalId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0,
            BusinessDate = DataCache.Instance.CurrentBusinessDate,
            HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
            BarCode = barCode,
            BusinessId = 0,
            CardId = request.CardId,
            OperationAmount = request.PayAmount,
            CouponPackageId = request.CouponPackageId,
            PayAmount = request.PayAmount,
            SalerId = 0,
            JhfMerchantCode = jhfMerchantCode
        };

        return await new MemberApi().BuyCouponPackage(param);
    }

    #endregion
    #region 叫号

    /// <summary>
    /// 报数
    /// </summary>
    /// <param name="request">报数请求参数</param>
    /// <returns></returns>
    public async Task<MposCallNumberResult> CallNumber(MposCallNumberRequest request)
    {
        var businessRequest = new CallNumberParamModel
        {
            Id = request.Id,
            SnackTakeNumber = request.SnackTakeNumber,
            CallNumberType = (CallNumberType)request.CallNumberType,
            Content = request.Content,
        };
        // The service returns how many times this number has been called. The MQTT notify is only
        // sent after that call succeeds, so a failed call publishes nothing.
        var callNumberTimes = await new TakeNumberService().CallNumber(businessRequest);
        await MqttMessageTask.PublishTakeNumberNotify();

        var config = DataCache.Instance.OnlineConfig;
        // Content is used as a format string with the take-number as argument {0}. For example,
        // "Number {0}" with "A12" becomes "Number A12", while the business request above still
        // holds the unformatted text.
        var content = string.Format(request.Content, request.SnackTakeNumber);
        // A configured broadcast count of 0 is played once; any other value is used as-is.
        var count = config.CallNumberBroadcastCount == 0 ? 1 : config.CallNumberBroadcastCount;
        TcpServerHostTask.SendPlayVoice(content, count, true);
        return new MposCallNumberResult
        {
            CallNumberTimes = callNumberTimes,
        };
    }
    #endregion

    #region 沽清

    public async Task CancelSaleout(CancelSaleoutRequest request)
    {
        // A null request or an empty id list returns quietly, without a role check or any upload
        // signal.
        if (request == null || request.SaleoutIds.IsNullOrEmpty())
        {
            return;
        }

        CheckRole(PosOperateType.CancelSaleout);
        await new SaleoutService().CancelSaleout(request.SaleoutIds);
        // NoteUploadWorker is only signalled after CancelSaleout completes; if the cancel throws,
        // this line is not reached.
        NoteUploadWorker.IncrementNeedUploadNotes();
    }
    #endregion
}
