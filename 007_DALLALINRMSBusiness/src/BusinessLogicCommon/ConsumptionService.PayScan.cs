/*
 * Takes barcode payments for a consumption order through the cloud payment API, and pays with
 * group-buy coupons verified on a third platform. ScanBarcdePay inserts a record in paying state,
 * submits the barcode and polls by PayNo until the cloud answers done or failed or the token is
 * cancelled. FinishBarcodePayAsync then writes the final status in one transaction. ScanPay wraps
 * that flow for the POS dialog and turns anything short of success into an exception.
 * ThirdGroupCouponPay verifies coupons first and then records the payment; if saving fails,
 * RevokeGroupCouponsAsync undoes the verification.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Common.Tasks;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Payment;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel.Payment;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：付款码支付（云端聚合支付，结果以云端应答为准）与团购券核销支付
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 付款码支付结果：已完成
        /// </summary>
        private const int BarcodePayDone = 2;

        /// <summary>
        /// 付款码支付结果：失败
        /// </summary>
        private const int BarcodePayFailed = 3;

        /// <summary>
        /// 付款码支付结果的查询间隔
        /// </summary>
        private static readonly TimeSpan BarcodePayQueryInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// 付款码支付未指定等待时间时的最长等待
        /// </summary>
        private static readonly TimeSpan BarcodePayDefaultWait = TimeSpan.FromSeconds(60);

        #region 付款码支付

        /// <summary>
        /// 付款码支付：记一笔支付中的支付记录，向云端提交付款码，按支付单号查询结果直到完成、失败或取消（超时）；
        /// 完成时计入已付（预付另计入预付金额），失败时记录原因，取消时保持支付中（可再查询结果）。返回支付记录
        /// </summary>
        public async Task<PosConsumptionPayInfo> ScanBarcdePay(ScanPayParamVModel param, CancellationSourceWithReason cancel = null)
        {
            if (param == null) throw new MessageException("参数错误");
            // Spaces are stripped before the blank check, so a barcode made only of spaces is
            // rejected.
            string barcode = (param.BarCode ?? string.Empty).Replace(" ", "");
            if (barcode.IsNullOrWhiteSpace()) throw new MessageException("请扫描付款码");
            // The second argument is true when the caller skips the obligation check or the
            // payment is a prepayment.
            CheckPayAmount(param.Amount, param.IgnoreObligationCheck || param.IsForPreparePay);

            // An explicit barcode type wins. Detection from the barcode text only runs when the
            // caller gave None or Unknown.
            var barcodeType = param.BarcodeType;
            if (barcodeType == OnlinePaymentAccountType.None || barcodeType == OnlinePaymentAccountType.Unknown)
            {
                barcodeType = BusinessLogicBiz.GetBarcodeType(barcode);
            }
            if (barcodeType == OnlinePaymentAccountType.None || barcodeType == OnlinePaymentAccountType.Unknown)
            {
                throw new MessageException("无法识别的付款码，请扫描微信/支付宝/云闪付付款码");
            }
            long terminalId = ServiceContext.Current?.RequestTerminal?.DeviceId ?? 0;
            // The account is chosen by barcode type, requesting terminal and the main order's
            // floor. Both the terminal and the floor fall back to 0 when absent.
            var account = BarcodePayService.GetForRestaurant(barcodeType, terminalId, OrderLogic.MainOrder?.Order?.FloorId ?? 0)
                ?? throw new MessageException("未配置支付账号");

            var pay = NewPayData(FindPayment(PaymentPatternType.ScanCode), PaymentPatternType.ScanCode, "扫码支付", param.Amount, param.OperatorId, param.OperatorName);
            // SuccessTime is cleared because the record starts as paying. Only
            // FinishBarcodePayAsync sets it, on success.
            pay.PayStatus = PayStatus.Paying;
            pay.SuccessTime = default;
            // PayNo is the Cost business type number, then the shop code, then a snowflake id. It
            // is sent as TradeNo and later used to query and refund this payment.
            pay.PayNo = $"{(int)BusinessType.Cost}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";
            pay.PayBarcode = barcode;
            pay.PayAccount = param.PayAccount;
            pay.PaymentAccountType = (long)barcodeType;
            pay.PaymentSubName = barcodeType.GetDescription();
            pay.IsForDeposit = param.IsForPreparePay ? 1 : 0;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;
            pay.HandoverId = await DALLALIN.RMS.Business.Services.Handover.HandoverService.GetCurrentHandoverIdAsync();
            // The record is stored as paying before the cloud call, so a row exists even if the
            // call never returns. It is added to OrderLogic.Pays so that later amount
            // recalculation includes it.
            await Db.Insertable(pay).ExecuteCommandAsync();
            OrderLogic.Pays.Add(new ConsumptionPayVModel { Pay = pay });

            var api = new BarcodePayApi();
            var token = cancel?.Token ?? CancellationToken.None;
            // Without a caller-supplied source, the wait is limited to BarcodePayDefaultWait (60
            // s). The using disposes it when the method ends.
            using var defaultWait = cancel == null ? new CancellationTokenSource(BarcodePayDefaultWait) : null;
            if (defaultWait != null) token = defaultWait.Token;
            BarcodePayResponseModel response;
            try
            {
                var request = new BarcodePayParamModel
                {
                    ConsumptionId = pay.ConsumptionId,
                    ConsumptionSerialNumber = pay.ConsumptionSerialNumber,
                    BusinessType = BusinessType.Cost,
                    BusinessId = pay.ConsumptionId,
                    TerminalId = terminalId,
                    PaymentPatternId = pay.PaymentPatternId,
                    PaymentPatternName = pay.PaymentName,
                    PaymentPatternType = (int)pay.PaymentPatternType,
                    PaymentAccountType = pay.PaymentAccountType,
                    BarCode = barcode,
                    JhfMerchantCode = account.JHFMerchantCode,
                    TradeNo = pay.PayNo,
                    OperationAmount = pay.PaidAmount,
                    PayActualAmount = pay.PaidAmount,
                    BusinessDate = pay.BusinessDate
                };
                response = await api.Pay(request);
                // Polling stops on done, on failed, on a null response, or on cancellation. With a
                // 2 s interval and a 60 s wait, that is roughly 30 queries after the first Pay
                // call.
                while (response != null && response.ExecuteStatus != BarcodePayDone && response.ExecuteStatus != BarcodePayFailed && !token.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(BarcodePayQueryInterval, token);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation during the delay ends polling quietly. The record then
                        // stays in paying state rather than failing.
                        break;
                    }
                    response = await api.Query(pay.PayNo);
                }
            }
            catch (Exception ex)
            {
                // Any exception from Pay or Query marks the payment failed, with the exception
                // message as the reason.
                LogUtil.Error($"付款码支付失败：{pay.PayNo}", ex);
                await FinishBarcodePayAsync(pay, PayStatus.Fail, null, ex.Message);
                return pay;
            }

            if (response?.ExecuteStatus == BarcodePayDone)
            {
                await FinishBarcodePayAsync(pay, PayStatus.Success, response, null);
            }
            else if (response?.ExecuteStatus == BarcodePayFailed)
            {
                await FinishBarcodePayAsync(pay, PayStatus.Fail, response, response.ExecuteErrorMsg ?? "支付失败");
            }
            else
            {
                // Neither done nor failed, meaning timeout, cancellation or no response. The
                // message is kept only in memory, and the stored row stays in paying state.
                pay.PayFailMsg = response?.ExecuteErrorMsg;
                LogUtil.Info($"付款码支付未完成：{pay.PayNo}，{cancel?.Reason ?? "等待超时"}");
            }
            return pay;
        }

        /// <summary>
        /// 扫码支付（POS 扫码弹窗）：付款码取扫到的第一个授权码，等待支付结果；未完成时抛出异常
        /// </summary>
        public async Task ScanPay(ScanPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param == null) throw new MessageException("参数错误");
            if (param.BarCode.IsNullOrWhiteSpace())
            {
                // An empty BarCode falls back to the first non-empty '|'-separated part of
                // PayAccount. For example, "|abc|def" gives "abc".
                param.BarCode = (param.PayAccount ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            if (param.BarcodeType == OnlinePaymentAccountType.None && param.PayPattern > 0)
            {
                // PayPattern is cast straight to OnlinePaymentAccountType when no barcode type was
                // given.
                param.BarcodeType = (OnlinePaymentAccountType)param.PayPattern;
            }
            // Passing this source makes ScanBarcdePay use its token and not create its own default
            // wait.
            using var cancel = new CancellationSourceWithReason(BarcodePayDefaultWait);
            var pay = await ScanBarcdePay(param, cancel);
            // When the record has no payment pattern id, the supplied pattern fills it in memory
            // and in the stored row.
            if (payment != null && pay.PaymentPatternId == 0)
            {
                long payId = pay.Id;
                pay.PaymentPatternId = payment.PaymentPatternId;
                pay.PaymentName = payment.PaymentPatternName;
                await Db.Updateable<PosConsumptionPayInfo>()
                    .SetColumns(t => new PosConsumptionPayInfo { PaymentPatternId = payment.PaymentPatternId, PaymentName = payment.PaymentPatternName })
                    .Where(t => t.Id == payId).ExecuteCommandAsync();
            }
            if (pay.PayStatus == PayStatus.Fail)
            {
                throw new MessageException("扫码支付失败：" + pay.PayFailMsg);
            }
            // This covers the paying state left after a timeout. The caller is told to query the
            // result later.
            if (!pay.IsSuccessPay)
            {
                throw new MessageException("扫码支付结果未确认，请稍后查询支付结果");
            }
        }

        /// <summary>
        /// 付款码支付结束：写回支付状态（完成时记第三方交易号、付款账号、完成时间，计入已付与预付）
        /// </summary>
        private async Task FinishBarcodePayAsync(PosConsumptionPayInfo pay, PayStatus status, BarcodePayResponseModel response, string failMsg)
        {
            // One timestamp serves as ModifiedOn and, on success, as the fallback SuccessTime.
            var now = DateTime.Now;
            pay.PayStatus = status;
            pay.PayFailMsg = failMsg;
            pay.ModifiedOn = now;
            if (status == PayStatus.Success)
            {
                // When the response is null or has no success time, the local time is used.
                pay.SuccessTime = response?.SuccessTime == default ? now : response.SuccessTime;
                // The third-party trade number is preferred, then the cloud TradeNo. A PayAccount
                // in the response replaces the one supplied at submission.
                pay.ThirdTradeNo = response?.ThirdTradeNo ?? response?.TradeNo;
                pay.PayAccount = response?.PayAccount ?? pay.PayAccount;
            }
            // Amounts are recalculated from the in-memory pays, whose status just changed, before
            // the transaction updates the paid totals.
            OrderLogic.CalcConsumptionAmount();
            var db = Db;
            // The values are copied into locals that the update expression below reads.
            long payId = pay.Id;
            var payStatus = pay.PayStatus;
            string msg = pay.PayFailMsg;
            DateTime successTime = pay.SuccessTime;
            string thirdTradeNo = pay.ThirdTradeNo;
            string payAccount = pay.PayAccount;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosConsumptionPayInfo>()
                    .SetColumns(t => new PosConsumptionPayInfo { PayStatus = payStatus, PayFailMsg = msg, SuccessTime = successTime, ThirdTradeNo = thirdTradeNo, PayAccount = payAccount, ModifiedOn = now })
                    .Where(t => t.Id == payId).ExecuteCommandAsync();
                if (status == PayStatus.Success && pay.IsForDeposit == 1)
                {
                    long cid = OrderLogic.Consumption.Id;
                    decimal prepare = pay.PaidAmount;
                    // PrepareAmount is increased in SQL from its stored value, for example 100 +
                    // 30 = 130, rather than from an in-memory total.
                    await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.PrepareAmount == t.PrepareAmount + prepare).Where(t => t.Id == cid).ExecuteCommandAsync();
                }
                // A pay log is written only for successful payments, but the paid amount is
                // updated for every final status.
                if (status == PayStatus.Success) await AddPayLogAsync(db, pay);
                await UpdatePaidAmountAsync(db);
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error($"付款码支付结果保存失败：{pay.PayNo}，{result.ErrorMessage}");
                // The transaction result is checked here: a failed save is logged and raised as a
                // message to the caller.
                throw new MessageException("支付结果保存失败：" + result.ErrorMessage);
            }
        }

        /// <summary>
        /// 付款码支付原路退款（云端应答完成时成功，否则抛出异常）
        /// </summary>
        private static async Task RefundBarcodePayAsync(PosConsumptionPayInfo pay, decimal amount, string remark)
        {
            // Floor 0 is passed here, unlike the floor of the main order used at payment time.
            var account = BarcodePayService.GetForRestaurant((OnlinePaymentAccountType)pay.PaymentAccountType, pay.TerminalId, 0);
            var response = await new BarcodePayApi().Refund(new BarcodePayRefundParamModel
            {
                TradeNo = pay.PayNo,
                RefundTradeNo = $"{(int)BusinessType.Cost}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                RefundAmount = amount,
                JhfMerchantCode = account?.JHFMerchantCode,
                Remark = remark
            });
            // Only a done status counts as a refunded payment. A null response and every other
            // status throw.
            if (response?.ExecuteStatus != BarcodePayDone)
            {
                throw new MessageException("扫码支付退款失败：" + (response?.ExecuteErrorMsg ?? "云端无应答"));
            }
        }

        #endregion

        #region 团购券支付

        /// <summary>
        /// 团购券支付：向平台核销券（验券准备之后），按核销结果记一笔团购券支付（面值抵扣，不超过待付金额；商家实收计入收入），
        /// 支付记录保存券信息与核销明细；记账失败时撤销核销
        /// </summary>
        public async Task ThirdGroupCouponPay(ThirdGroupCouponPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param == null || param.CouponCode.IsNullOrWhiteSpace()) throw new MessageException("请输入券码");
            // A missing or non-positive count means one coupon. When AvailableNum is given, it
            // caps the count.
            int num = param.UsedCouponNum > 0 ? param.UsedCouponNum : 1;
            if (param.AvailableNum > 0 && num > param.AvailableNum) throw new MessageException($"最多可核销{param.AvailableNum}张");
            // Amounts are recalculated first so that the outstanding amount is current before
            // verifying.
            OrderLogic.CalcConsumptionAmount();
            if (OrderLogic.TotalObligationAmount <= 0) throw new MessageException("订单已付清，不需要再用券");

            var consumption = OrderLogic.Consumption;
            var request = new ThirdCouponConsumeRequestModel
            {
                ThirdPlatformType = param.PlatformType,
                CouponCode = param.CouponCode,
                ConsumeNum = num,
                ThirdCouponItemId = param.ThirdCouponItemId,
                CouponCodes = param.CouponCodes ?? new List<string>(),
                VerifyRequestId = param.VerifyRequestId,
                ConsumptionId = consumption.Id,
                ConsumptionSerialNumber = consumption.SerialNumber,
                TradeNo = $"{(int)BusinessType.Cost}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                BusinessDate = consumption.BusinessDate
            };
            // Verification happens on the platform before anything is stored locally, which is why
            // a failed save below must revoke it.
            var response = await new ThirdCouponApi().CouponConsume(request) ?? throw new MessageException("核销失败：云端无应答");
            var coupons = response.CouponInfos ?? new List<Models.ResponseModel.ThirdPlatform.ThirdCoupon.ThirdCouponConsumeResponseModel.ConsumeCouponInfoModel>();
            if (coupons.Count == 0) throw new MessageException("核销失败：" + (response.ErrorMsg ?? "没有核销的券"));

            // Example: two coupons with face 50 each and Amount 0 give amount 100. With 80
            // outstanding, paid is 80. Merchant receipts of 45 each total 90, so income is min(90,
            // 80) = 80.
            decimal faceAmount = coupons.Sum(t => t.FaceAmount);
            decimal amount = param.Amount > 0 ? param.Amount : faceAmount;
            decimal paid = Math.Min(amount, OrderLogic.TotalObligationAmount);
            decimal income = Math.Min(coupons.Sum(t => t.MerchantActualReceivedAmount), paid);

            var pay = NewPayData(payment, PaymentPatternType.GroupCouponPay, "团购券", paid, param.OperatorId, param.OperatorName);
            pay.TotalPaidAmount = paid;
            pay.PaidIncomeAmount = income;
            pay.PrincipalPaidAmount = income;
            pay.CouponNo = param.CouponCode;
            pay.CouponCounts = coupons.Count;
            pay.CouponFaceAmount = faceAmount;
            pay.CouponBuyAmount = coupons.Sum(t => t.SalePrice);
            // With the numbers above, the platform amount is 100 − 80 = 20: face value minus what
            // the merchant is credited.
            pay.CouponPlatformAmount = faceAmount - income;
            pay.PayNo = request.TradeNo;
            pay.ThirdTradeNo = response.ThirdCouponVerifyReordNo;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;
            var extra = param.CouponInfo ?? new ThirdGroupCouponPayExtraVModel();
            extra.UsedCouponNum = coupons.Count;
            // Values supplied by the caller in CouponInfo win. The count used always comes from
            // the verification response.
            if (extra.AvailableNum == 0) extra.AvailableNum = param.AvailableNum;
            extra.CouponInfo ??= response.ThirdCouponTemplateVModel;
            pay.ThirdCouponExtraVm = extra;
            var bizExtra = new PayBizExtraInfoVModel();
            // The verification detail ids and codes recorded here are the ones needed to revoke
            // this verification.
            bizExtra.GroupCouponTradeExtraInfo.Add(new GroupCouponTradeExtraInfoVModel
            {
                BizType = (int)BizTypeEnum.Use,
                VerificationChannelId = (long)param.PlatformType,
                TradeNo = response.ThirdCouponVerifyReordNo,
                TradeTime = DateTime.Now,
                Details = coupons.Select(t => new GroupCouponVerfityDetailVModel { VerifyRecordDetailId = t.VerifyRecordDetailId, Code = t.CouponCode }).ToList()
            });
            pay.BusinessExtra = PayBizExtraInfoVModel.Write(pay.BusinessExtra, bizExtra);
            try
            {
                await SavePayAsync(pay);
            }
            catch
            {
                // If the save fails, the coupons just verified are revoked and the original
                // exception is rethrown.
                await RevokeGroupCouponsAsync(pay, param.PlatformType, bizExtra.GroupCouponTradeExtraInfo[0].Details);
                throw;
            }
        }

        /// <summary>
        /// 向平台撤销团购券核销（全部撤销成功才返回，否则抛出异常）
        /// </summary>
        private async Task RevokeGroupCouponsAsync(PosConsumptionPayInfo pay, ThirdPlatformType platformType, List<GroupCouponVerfityDetailVModel> details)
        {
            var consumption = OrderLogic.Consumption;
            var response = await new ThirdCouponApi().CouponRevoke(new ThirdCouponRevokeRequestModel
            {
                ThirdPlatformType = platformType,
                CouponRevokeInfos = details.Select(t => new ThirdCouponRevokeRequestModel.CouponRevokeInfo { VerifyRecordDetailId = t.VerifyRecordDetailId, CouponCode = t.Code }).ToList(),
                RevokeTradeNo = $"{(int)BusinessType.Cost}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                ConsumeTradeNo = pay.ThirdTradeNo,
                ConsumptionId = consumption.Id,
                ConsumptionSerialNumber = consumption.SerialNumber,
                BusinessDate = consumption.BusinessDate
            }) ?? throw new MessageException("撤销核销失败：云端无应答");
            // An empty result list counts as failure, the same as any single failed coupon.
            var failed = (response.CouponRevokeResults ?? new()).Where(t => !t.IsSuccess).ToList();
            if ((response.CouponRevokeResults ?? new()).Count == 0 || failed.Count > 0)
            {
                // The error message prefers the first failed coupon's reason, then the response
                // error, then a fixed text.
                throw new MessageException("撤销核销失败：" + (failed.FirstOrDefault()?.ErrorMsg ?? response.ErrorMsg ?? "平台未撤销"));
            }
        }

        #endregion
    }
}
