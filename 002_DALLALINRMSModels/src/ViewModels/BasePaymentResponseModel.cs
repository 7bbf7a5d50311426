/*
 * Reports the outcome of one payment: the business record, its number, the resulting pay status
 * and any error text.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels
{
    /// <summary>
    /// 支付返回参数
    /// </summary>
    public class BasePaymentResponseModel
    {
        /// <summary>
        /// 交易ID
        /// </summary>
        public long BusinessId { get; set; }

        public string BusinessNumber { get; set; }

        public PayStatus PayStatus { get; set; }

        public string ErrMsg { get; set; }
    }
}
