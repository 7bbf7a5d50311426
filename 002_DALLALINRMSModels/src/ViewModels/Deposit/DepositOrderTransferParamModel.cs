namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    /// <summary>
    /// Moves the transferable deposit balance into the surcharge. BusinessDate and HandoverId tie
    /// the transfer to a shift.
    /// </summary>
    public class DepositOrderTransferParamModel
    {
        /// <summary>
        /// 押金订单id
        /// </summary>
        public long DepositOrderId { get; set; }
        /// <summary>
        /// 可转金额
        /// </summary>
        public decimal TransferAmount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 交班ID
        /// </summary>
        public long HandoverId { get; set; }
    }
}
