using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Payment
{
    /// <summary>
    /// 消费单付款码支付入参（云端聚合支付：BarCode 为顾客付款码，JhfMerchantCode 为收款商户，TradeNo 为本地支付单号）
    /// </summary>
    public class BarcodePayParamModel : BasePaymentParamModel
    {
        /// <summary>
        /// 消费单Id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }
    }
}
