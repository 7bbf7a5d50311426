/*
 * Identifies the deposit order to refund in full, by both its id and its serial number.
 */
namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    public class DepositFullRefundParamModel
    {
        /// <summary>
        /// 押金订单id
        /// </summary>
        public long DepositOrderId { get; set; }
        /// <summary>
        /// 押金订单编号
        /// </summary>
        public string DepositSerial { get; set; }
    }
}
