namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Refund result, with the amount and the payment pattern it went back to.
    /// </summary>
    public class DepositRefundResponseModel : BasePaymentResponseModel
    {
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }
        /// <summary>
        /// 退款描述
        /// </summary>
        public string RefundReason { get; set; }
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentPatternName { get; set; }
    }
}
