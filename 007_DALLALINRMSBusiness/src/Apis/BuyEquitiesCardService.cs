/*
 * Posts equity card purchases and refunds to the cloud equitiesCard area with a 60-second timeout.
 * A purchase reports its outcome through ExecuteStatus, while envelope failures throw
 * MessageException. A refund is first filled with payment fields for
 * BusinessType.BuyMemEquitiesCard and then returns its own response type.
 */
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 会员购买权益卡：收款并开通（云端处理），退权益卡
    /// </summary>
    public class BuyEquitiesCardService : BaseApi
    {
        private const string Area = "equitiesCard";

        /// <summary>
        /// 支付并购买权益卡；ExecuteStatus 为 2 表示已支付且已开通，其他值时 ExecuteErrorMsg 为原因
        /// </summary>
        public async Task<MemberBuyEquitiesCardResponse> OrderPayAsync(BuyEquitiesCardParamModel param)
        {
            // Same explicit 60-second timeout as the refund, and ExecuteStatus decides success
            // when nothing is thrown.
            return await PostAsync<MemberBuyEquitiesCardResponse>($"{Area}/OrderPay", param, 60);
        }

        /// <summary>
        /// 退权益卡（原路退款）
        /// </summary>
        public async Task<RevokeEquitiesCardResponse> OrderRefundAsync(RevokeEquitiesCardParamModel param)
        {
            // 退款单与充值退款一样带交易号、终端和营业日（页面只给凭证号和原因）
            DepositService.FillPaymentParam(param, BusinessType.BuyMemEquitiesCard);
            // Param is mutated above before it is serialized here. Moving the fill after this call
            // would send the refund without those fields.
            return await PostAsync<RevokeEquitiesCardResponse>($"{Area}/OrderRefund", param, 60);
        }
    }
}
