/*
 * Wraps the cloud barcodePay endpoints for paying by payment code, looking a payment up by trade
 * number and refunding it. All three calls use BaseApi's signing, its default 30-second timeout
 * and its error handling, so a failing envelope status surfaces as MessageException rather than as
 * a response object.
 */
using DALLALIN.RMS.Models.ParamModel.Payment;
using DALLALIN.RMS.Models.ResponseModel.Payment;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 消费单付款码支付接口（云端聚合支付）
    /// </summary>
    public class BarcodePayApi : BaseApi
    {
        private const string Area = "barcodePay";

        /// <summary>
        /// 付款码支付：提交付款码与金额，返回支付结果（顾客未付款时为处理中）
        /// </summary>
        public async Task<BarcodePayResponseModel> Pay(BarcodePayParamModel param)
        {
            // A payment still in progress comes back as a normal result, not as an exception, so
            // callers must inspect the returned model.
            return await PostAsync<BarcodePayResponseModel>($"{Area}/Pay", param);
        }

        /// <summary>
        /// 按支付单号查询付款码支付结果
        /// </summary>
        public async Task<BarcodePayResponseModel> Query(string tradeNo)
        {
            // Only the trade number is sent, as {tradeNo}.
            return await PostAsync<BarcodePayResponseModel>($"{Area}/Query", new { tradeNo });
        }

        /// <summary>
        /// 付款码支付退款（原路退回）
        /// </summary>
        public async Task<BarcodePayResponseModel> Refund(BarcodePayRefundParamModel param)
        {
            return await PostAsync<BarcodePayResponseModel>($"{Area}/Refund", param);
        }
    }
}
