namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Result of revoking a card: the refund order number and the voucher code.
    /// </summary>
    public class RevokeCardResponse
    {
        /// <summary>
        /// 退款订单单号
        /// </summary>
        public string RefundTradeNo { get; set; }

        /// <summary>
        /// 券码
        /// </summary>
        public string VoucherNo { get; set; }
    }
}
