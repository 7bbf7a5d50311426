namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Reverses a deposit deduction. TradeNo must match the deduction being revoked, and
    /// RevokeAmount gives how much is returned to the deposit.
    /// </summary>
    public class RevokeDepositPayParamModel
    {
        /// <summary>
        /// 押金订单
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 押金交易单号
        /// </summary>
        public string DepositSerial { get; set; }

        /// <summary>
        /// 抵扣支付交易单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 撤销金额
        /// </summary>
        public decimal RevokeAmount { get; set; }

        /// <summary>
        /// 开台订单id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 开台订单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }
        
        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        
        /// <summary>
        /// 交班id
        /// </summary>
        public long HandoverId { get; set; }
    }
}
