namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// 押金退款参数
    /// </summary>
    public class DepositOrderRefundParamModel : BasePaymentParamModel
    {
        /// <summary>
        /// 押金订单交易单号
        /// </summary>
        public string DepositSerial { get; set; }
        
        /// <summary>
        /// 是否只退款
        /// true-只退款, false-退款并转结附加费
        /// </summary>
        public bool IsOnlyRefund { get; set; }
        
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }

        /// <summary>
        /// 已转结金额
        /// </summary>
        public decimal TransferAmount { get; set; }
    }
}
