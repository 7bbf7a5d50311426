/*
 * Builds complete payment and fee records for a consumption with every field given a default
 * value, so callers only supply identifiers, amounts and timestamps. CreateTempPaymentInfo copies
 * pattern and consumption data into a pay record whose amounts are all zero. It stores the
 * pattern's income and invoice rules as JSON and fills the sub-name through
 * SetPaymentAccountTypeName. Both CreateDepositFee overloads share one body: the OrderData
 * overload packs its inputs into minimal Pos entities, calls the Pos overload, and copies the
 * result into an OrderFeeData.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Consts;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels
{
    public static class ModelHelper
    {
        /// <summary>
        /// 创建
        /// </summary>
        /// <returns></returns>
        public static PosConsumptionPayInfo CreateTempPaymentInfo(BiPaymentPatternInfo pay, ConsumptionData consumption, OnlinePaymentAccountType paymentAccountType, DateTime businessDate, long handoverId,
           long payId, string payNo, DateTime createdOn)
        {
            // Every text field starts as an empty string and every amount starts at zero, so the
            // record begins with nothing paid, refunded or changed. Only ids, shop data, pattern
            // name and type, the pay number and times come from the arguments. Status is Conformed
            // and the exchange rate is 1.
            var tempPayInfo = new PosConsumptionPayInfo
            {
                AuthId = 0,
                AuthName = "",
                BrandId = consumption.BrandId,
                BusinessDate = businessDate,
                HandoverId= handoverId,
                BusinessExtra = string.Empty,
                CardExtra = string.Empty,
                CardNo = string.Empty,
                CardId = 0,
                CardTypeId = 0,
                CardTypeName = string.Empty,
                ChangeAmount = 0,
                ConsumptionSerialNumber = consumption.SerialNumber,
                CreatedBy = 0,
                CreatedName = string.Empty,
                CreditorId = 0,
                CreditorName = string.Empty,
                ExchangeRate = 1,
                Id = payId,
                CreditorPhone = string.Empty,
                MemberMobile = string.Empty,
                MemberName = string.Empty,
                OnlineTradeId = 0,
                OrgId = consumption.OrgId,
                PaidAmount = 0,
                PaidIncomeAmount = 0,
                PaidPromoAmount = 0,
                PayAccount = string.Empty,
                PayBarcode = string.Empty,
                PayFailMsg = string.Empty,
                PaymentName = pay.PaymentPatternName, //支付名称
                PaymentPatternId = pay.PaymentPatternId,
                PaymentPatternType = (PaymentPatternType)pay.PaymentPatternType,
                PayNo = payNo,
                PayStatus = PayStatus.Conformed,
                PrincipalPaidAmount = 0,
                RefundAmount = 0,
                RefundPrincipalAmount = 0,
                RefundTimes = 0,
                ShopCode = consumption.ShopCode,
                ShopName = consumption.ShopName,
                TerminalId = 0,
                TerminalName = string.Empty,
                ThirdTradeNo = string.Empty,
                CouponCounts = 0,
                CouponNo = string.Empty,
                CouponType = 0,
                CouponId = 0,
                CouponName = string.Empty,
                TotalPaidAmount = 0,
                ConsumptionId = consumption.Id,
                CreatedOn = createdOn,
                IsFromOnline = 0,
                MemberId = 0,
                Remark = string.Empty,
                StatusCode = (int)ModelStatus.Normal
            };

            // A null pattern serial becomes an empty string, the same default the other text
            // fields get.
            tempPayInfo.PaymentPatternSerial = pay.PaymentPatternSerial ?? string.Empty;
            tempPayInfo.GiftPaidAmount = 0;
            tempPayInfo.RefundGiftAmount = 0;
            // SuccessTime is left at DateTime.MinValue, the smallest DateTime, instead of the
            // creation time.
            tempPayInfo.SuccessTime = DateTime.MinValue;
            // The enum is stored as its long value. SetPaymentAccountTypeName below reads this
            // field, so it has to be set before that call.
            tempPayInfo.PaymentAccountType = (long)paymentAccountType;
            // Only these six rule fields of the pattern are kept on the pay record. They are
            // serialized together into the single PaymentPatternExtra JSON string.
            PaymentPatternExtraVModel paymentExtra = new()
            {
                InvoiceRule = pay.InvoiceRule,
                MemberGifPayIncomeRule = pay.MemberGifPayIncomeRule,
                RealIncomeRatio = pay.RealIncomeRatio,
                RealIncomeRule = pay.RealIncomeRule,
                IsAllowScore = pay.IsAllowScore,
                IsAllowCashbox = pay.IsAllowCashbox
            };
            tempPayInfo.PaymentPatternExtra = JsonConvert.SerializeObject(paymentExtra);
            // This must come after PaymentAccountType and PaymentName are assigned, because it
            // reads both to decide the sub-name.
            ModelHelper.SetPaymentAccountTypeName(tempPayInfo);
            return tempPayInfo;
        }

        /// <summary>
        /// 创建押金
        /// </summary>
        /// <param name="peopleNum"></param>
        /// <param name="order"></param>
        /// <param name="consumption"></param>
        /// <param name="depositType"></param>
        /// <param name="depositAmount"></param>
        /// <param name="feeId"></param>
        /// <param name="createdBy"></param>
        /// <param name="createdName"></param>
        /// <param name="createdOn"></param>
        /// <returns></returns>
        public static OrderFeeData CreateDepositFee(int peopleNum, OrderData order, ConsumptionData consumption, int depositType,
            decimal depositAmount, long feeId, long createdBy, string createdName, DateTime createdOn)
        {
            // Only the order and consumption fields that the other overload reads are copied into
            // these temporary Pos entities. The consumption contributes just its serial number;
            // the other fields keep their defaults.
            PosOrderFeeInfo feeInfo = CreateDepositFee(peopleNum, new PosOrderInfo
            {
                Id = order.Id,
                BrandId = order.BrandId,
                OrgId = order.OrgId,
                ShopCode = order.ShopCode,
                ShopName = order.ShopName,
                BusinessDate = order.BusinessDate,
                ConsumptionId = order.ConsumptionId
            }, new PosConsumptionInfo
            {
                SerialNumber = consumption.SerialNumber,
            }, depositType, depositAmount, feeId, createdBy, createdName, createdOn);
            // The fee is copied back field by field. FeeType is cast from the stored int to
            // OrderFeeType.
            return new OrderFeeData
            {
                Id = feeInfo.Id,
                BrandId = feeInfo.BrandId,
                OrgId = feeInfo.OrgId,
                ShopCode = feeInfo.ShopCode,
                ShopName = feeInfo.ShopName,
                BusinessDate = feeInfo.BusinessDate,
                OrderId = feeInfo.OrderId,
                ConsumptionId = feeInfo.ConsumptionId,
                ConsumptionSerialNumber = feeInfo.ConsumptionSerialNumber,
                FeeConfigId = feeInfo.FeeConfigId,
                FeeRule = feeInfo.FeeRule,
                FeeType = (OrderFeeType)feeInfo.FeeType,
                FeeTypeName = feeInfo.FeeTypeName,
                OriginAmount = feeInfo.OriginAmount,
                ActualAmount = feeInfo.ActualAmount,
                PromoExtra = feeInfo.PromoExtra,
                StatusCode = feeInfo.StatusCode,
                TimeFeeExtra = feeInfo.TimeFeeExtra,
                CreatedBy = feeInfo.CreatedBy,
                CreatedOn = feeInfo.CreatedOn,
                ModifiedOn = feeInfo.ModifiedOn,
                CreatedName = feeInfo.CreatedName
            };
        }

        /// <summary>
        /// 创建押金费用
        /// </summary>
        /// <param name="peopleNum"></param>
        /// <param name="order"></param>
        /// <param name="consumption"></param>
        /// <param name="depositType"></param>
        /// <param name="depositAmount"></param>
        /// <param name="feeId"></param>
        /// <param name="createdBy"></param>
        /// <param name="createdName"></param>
        /// <param name="createdOn"></param>
        /// <returns></returns>
        public static PosOrderFeeInfo CreateDepositFee(int peopleNum, PosOrderInfo order, PosConsumptionInfo consumption, int depositType,
            decimal depositAmount, long feeId, long createdBy, string createdName, DateTime createdOn)
        {
            // The order supplies brand, date, consumption id and shop. The consumption supplies
            // only its serial number.
            PosOrderFeeInfo feeInfo = new()
            {
                BrandId = order.BrandId,
                BusinessDate = order.BusinessDate,
                ConsumptionId = order.ConsumptionId,
                ConsumptionSerialNumber = consumption.SerialNumber,
                FeeConfigId = 0,
            };
            DepositRuleVModel model = new()
            {
                DepositAmount = depositAmount,
                DepositType = depositType
            };
            // FeeRule keeps the raw inputs, the deposit type and the per-unit amount, as JSON. It
            // does not store the computed total.
            feeInfo.FeeRule = JsonConvert.SerializeObject(model);
            feeInfo.FeeType = (int)OrderFeeType.DepositType;
            feeInfo.Id = feeId;
            feeInfo.OrderId = order.Id;
            feeInfo.OrgId = order.OrgId;
            feeInfo.PromoExtra = string.Empty;
            feeInfo.ShopCode = order.ShopCode;
            feeInfo.ShopName = order.ShopName;
            feeInfo.FeeTypeName = "押金";
            // Type 1 charges per person, e.g. 4 people at 50 gives 200, and 0 people gives 0. Any
            // other type treats depositAmount as the flat total, so peopleNum is ignored.
            feeInfo.OriginAmount = depositType == 1 ? (peopleNum * depositAmount) : depositAmount;
            feeInfo.StatusCode = (int)ModelStatus.Normal;
            feeInfo.TimeFeeExtra = string.Empty;
            feeInfo.ServiceFeeType = (int)ServiceFeeType.None;
            feeInfo.CreatedBy = createdBy;
            feeInfo.CreatedOn = createdOn;
            feeInfo.ModifiedOn = createdOn;
            feeInfo.CreatedName = createdName ?? string.Empty;
            // No discount is applied, so the actual amount equals the original. This line must
            // follow the OriginAmount assignment, or it would copy the default zero.
            feeInfo.ActualAmount = feeInfo.OriginAmount;
            return feeInfo;
        }

        /// <summary>
        /// 设置支付子方式
        /// </summary>
        /// <param name="info"></param>
        public static void SetPaymentAccountTypeName(PosConsumptionPayInfo info)
        {
            // LogicBiz turns the numeric account type into a sub-name. If the result is null,
            // empty or whitespace, the pay record's own PaymentName is used instead, so a record
            // with an unrecognised account type shows its payment name twice.
            string paymentSubName = LogicBiz.SetPaymentAccountTypeName(info.PaymentAccountType);
            if (!string.IsNullOrWhiteSpace(paymentSubName))
            {
                info.PaymentSubName = paymentSubName;
                return;
            }
            info.PaymentSubName = info.PaymentName;
        }
    }
}
