namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Applies a deposit as payment on an opened table order. TradeNo identifies the resulting
    /// deduction payment, which a later revoke refers to.
    /// </summary>
    public class UseDepositParamModel
    {
        /// <summary>
        /// 押金订单
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 押金订单交易单号
        /// </summary>
        public string DepositSerial { get; set; }

        /// <summary>
        /// 抵扣支付交易单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 开台订单id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 开台订单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 桌台号
        /// </summary>
        public string TableNames { get; set; }
        
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal ConsumptionAmount { get; set; }
        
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
