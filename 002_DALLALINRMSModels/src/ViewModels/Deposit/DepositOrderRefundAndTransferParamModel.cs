namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Batch refund/transfer request. Setting RemainAmount to -1 means act on whatever remains, not
    /// a fixed sum.
    /// </summary>
    public class DepositOrderRefundAndTransferParamModel
    {
        /// <summary>
        /// 要退款的对象
        /// -1为剩余金额
        /// </summary>
        public decimal RemainAmount { get; set; }

        /// <summary>
        /// 桌台名称
        /// </summary>
        public string TableNames { get; set; }

        /// <summary>
        /// 是否只转结
        /// true只转结
        /// false退款并转结
        /// </summary>
        public bool IsOnlyTransfer { get; set; }

        /// <summary>
        /// 押金操作信息
        /// </summary>
        public List<DepositOrderRefundParamModel> Items { get; set; }
    }
}
