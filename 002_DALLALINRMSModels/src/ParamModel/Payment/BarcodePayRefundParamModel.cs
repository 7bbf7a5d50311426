namespace DALLALIN.RMS.Models.ParamModel.Payment
{
    /// <summary>
    /// 付款码支付退款入参（原路退回）
    /// </summary>
    public class BarcodePayRefundParamModel
    {
        /// <summary>
        /// 原支付单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 退款单号
        /// </summary>
        public string RefundTradeNo { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }

        /// <summary>
        /// 收款商户
        /// </summary>
        public string JhfMerchantCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
