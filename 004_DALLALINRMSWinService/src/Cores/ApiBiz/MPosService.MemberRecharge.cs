/*
 * Validates a mobile POS member-card recharge and passes it to the card recharge service. It
 * checks the operator role, the amount, the card's state and that the payment type belongs to the
 * current food court. It then builds or reuses a trade number, resolves barcode details for scan
 * payments, and puts amounts, gifts, handover and terminal context into one parameter model.
 * Business message errors pass through unchanged, while any other failure is logged and rethrown
 * as a message error.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        public async Task<MemberCardRechargeResponse> MemberRecharge(MPosMemberRechargeRequest request)
        {
            // The role check runs before any lookup, so an operator without permission fails
            // without touching card or payment data.
            CheckRole(PosOperateType.会员充值, "");
            // Zero and negative amounts are both rejected; Amount = -5 throws the same message as
            // 0.
            if (request.Amount <= 0)
                throw new MessageException("充值金额不能为0！");
            var card = await new MemberApi().GetMemberCardById(request.CardId);
            if (card == null)
                throw new MessageException("会员卡不存在");
            // Card checks run in this order: the card exists, it supports stored value, then its
            // status; only status 启用 passes.
            if (!card.IsStored)
                throw new MessageException("该卡不支持储值，无法充值！");
            if (card.CardStatus != MemCardStatus.启用)
                throw new MessageException($"当前卡状态【{card.CardStatus.GetDescription()}】，不可用");

            // The payment type must match both the requested pattern id and the configured
            // FoodCourtId, so a pattern id from another food court gives the "not found" error.
            var pay = DataCache.Instance.PaymentTypes.FirstOrDefault(x => x.PaymentPatternId == request.PaymentPatternId
                && x.FoodCourtId == ShopConfig.Instance.FoodCourtId);
            if (pay == null)
                throw new MessageException("支付方式不存在");

            var terminalType = TerminalType.pos;
            // With no request terminal, the device id falls back to 0.
            var deviceId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0;

            var handoverId = await HandoverService.GetCurrentHandoverIdAsync();
            var currentBusinessDate = DataCache.Instance.CurrentBusinessDate;
            // A non-blank IdempotencyKey is reused as the trade number, so a repeated request
            // keeps the same number. Otherwise the number is 401 when ActivityId > 0 (else 400),
            // then ShopCode, then a snowflake id; shop code "S1" with id 123 gives "400S1123".
            var tradeNo = string.IsNullOrWhiteSpace(request.IdempotencyKey)
                ? $"{(request.ActivityId > 0 ? 401 : 400)}{ShopConfig.Instance.ShopCode}{Common.SnowFlake.SnowFlakeUtil.GetId()}"
                : request.IdempotencyKey;

            var payType = (PaymentPatternType)pay.PaymentPatternType;
            // Non-scan payments keep these defaults: account type none, an empty merchant code
            // and, when BarCode is null, an empty barcode.
            var barcodeType = OnlinePaymentAccountType.none;
            var jhfMerchantCode = string.Empty;
            var barcode = request.BarCode ?? string.Empty;

            // Only scan payments need a payment code. Its detected type picks the recharge pay
            // service, and that service's JHFMerchantCode is forwarded.
            if (payType == PaymentPatternType.扫码)
            {
                if (string.IsNullOrWhiteSpace(barcode))
                    throw new MessageException("扫码支付需要提供付款码");
                barcodeType = BusinessLogicBiz.GetBarcodeType(barcode);
                if (barcodeType == OnlinePaymentAccountType.none)
                    throw new MessageException("无法识别的付款码，请扫描微信/支付宝/云闪付付款码");
                var payService = BarcodePayService.GetForRecharge(barcodeType);
                if (payService == null)
                    throw new MessageException("未配置支付账号");
                jhfMerchantCode = payService.JHFMerchantCode;
            }

            // The request amount fills Amount, OperationAmount, InvoiceAmount and
            // PaidIncomeAmount. BusinessType becomes 会员活动充值 when ActivityId > 0.
            var paymentParam = new MemberRechargeParamModel
            {
                BusinessType = request.ActivityId > 0 ? BusinessType.会员活动充值 : BusinessType.会员储值,
                PaymentPatternId = pay.PaymentPatternId,
                PaymentPatternName = pay.PaymentPatternName,
                PaymentPatternType = pay.PaymentPatternType,
                PaymentAccountType = (long)barcodeType,
                TradeNo = tradeNo,
                TerminalType = terminalType,
                TerminalId = deviceId,
                BusinessDate = currentBusinessDate,
                HandoverId = handoverId,
                BarCode = barcode,
                BusinessId = 0,
                CardId = request.CardId,
                OperationAmount = request.Amount,
                JhfMerchantCode = jhfMerchantCode,
                ActivityId = request.ActivityId,
                TapPositionId = request.TapPositionId,
                Amount = request.Amount,
                GiftAmount = request.GiftAmount,
                GiftScore = request.GiftScore,
                InvoiceAmount = request.Amount,
                PaidIncomeAmount = request.Amount,
                Remark = request.Remark,
                StaffId = ServiceContext.Current.User?.StaffId ?? 0,
                SalerId = ServiceContext.Current.User?.StaffId ?? 0,
                PayType = 0,
                IsNoGift = request.IsNoGift,
                GiveList =
                [
                    new CardRechargeGiveParamModel
                    {
                        // GiveList always starts with a stored-value entry for GiftAmount and a
                        // points entry for GiftScore, even when IsNoGift is true or the counts are
                        // 0.
                        GiveType = RechargeGiveType.储值,
                        GiveCount = request.GiftAmount
                    },
                    new CardRechargeGiveParamModel
                    {
                        GiveType = RechargeGiveType.积分,
                        GiveCount = request.GiftScore
                    }
                ]
            };

            // Extra gift entries from the request go after the two fixed ones only when IsNoGift
            // is false; a null or empty GiveList adds nothing.
            if (!request.IsNoGift)
            {
                if (request.GiveList?.Count > 0)
                {
                    foreach (var g in request.GiveList)
                    {
                        paymentParam.GiveList.Add(new CardRechargeGiveParamModel
                        {
                            GiveType = g.GiveType,
                            RelId = g.RelId,
                            GiveCount = g.GiveCount
                        });
                    }
                }
            }

            try
            {
                var rechargeService = new Business.Services.MemberCard.RechargeService();
                return await rechargeService.OrderPayAsync(paymentParam);
            }
            catch (MessageException)
            {
                // A MessageException already carries a user-facing message, so it is rethrown as
                // is, not wrapped.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full and surfaced as a MessageException that
                // holds only ex.Message.
                Common.Log.LogUtil.Error("MPOS会员充值失败", ex);
                throw new MessageException($"充值失败：{ex.Message}");
            }
        }
    }
}
