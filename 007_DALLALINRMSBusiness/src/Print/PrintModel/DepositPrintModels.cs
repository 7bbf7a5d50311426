/*
 * Defines print models for deposit receipts and deposit refunds. The refund model inherits every
 * receipt field and the payment list, adding only a refund reason, so both share one set of
 * labelled string fields.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit
{
    /// <summary>
    /// 押金/订金收款单打印模型
    /// </summary>
    public class DepositPrintModel : BasePrintModel
    {
        [Description("桌台")]
        public string TableNo { get; set; }

        [Description("单号")]
        public string DepositNumber { get; set; }

        /// <summary>
        /// The deposit type is passed as display text, not as an enum value.
        /// </summary>
        [Description("类型")]
        public string DepositType { get; set; }

        [Description("客户")]
        public string CustomerName { get; set; }

        [Description("电话")]
        public string CustomerPhone { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 收款记录
        /// </summary>
        public List<PaymentRecord> PayRecords { get; set; } = new List<PaymentRecord>();
    }

    /// <summary>
    /// 押金/订金退款单打印模型
    /// </summary>
    public class RefundDepositPrintModel : DepositPrintModel
    {
        /// <summary>
        /// This is the only field the refund slip adds. Everything else, including PayRecords,
        /// comes from DepositPrintModel.
        /// </summary>
        [Description("退款原因")]
        public string RefundReason { get; set; }
    }
}
