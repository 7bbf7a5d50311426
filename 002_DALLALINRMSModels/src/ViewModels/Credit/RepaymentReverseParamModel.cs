using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Credit
{
    /// <summary>
    /// 赊账还款冲正请求参数
    /// </summary>
    public class RepaymentReverseParamModel :BasePaymentParamModel
    {
        /// <summary>
        /// 赊账还款订单ID
        /// </summary>
        public long CreditRepaymentOrderId { get; set; }


        /// <summary>
        /// These four identify the credit customer whose balance is restored by the reversal;
        /// CreatedBy is the staff member performing it. They are carried alongside the inherited
        /// payment fields, so callers must fill them because the order ID alone does not supply
        /// them here.
        /// </summary>
        public long CreditCustomerId { get; set; }
        public long CreatedBy { get; set; }
        public string CreditCustomerName { get; set; }
        public string CreditCustomerPhone { get; set; }
    }

    /// <summary>
    /// 赊账还款冲正响应参数
    /// </summary>
    public class RepaymentReverseResponseModel
    {
        /// <summary>
        /// 原赊账还款记录ID
        /// </summary>
        public long CreditRepaymentOrderId { get; set; }
        /// <summary>
        /// 还款订单的流水号，非内部赊账还款为空
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 操作后客户赊账未还款金额
        /// </summary>
        public decimal CustomerPendingRepaymentAmount { get; set; }
        /// <summary>
        /// 操作后客户赊账可用额度
        /// </summary>
        public decimal RemainAmount { get; set; }

        /// <summary>
        /// 退款状态 
        /// </summary>
        public RefundStatus RefundStatus { get; set; }
        /// <summary>
        /// 退款状态 记录具体失败原因
        /// </summary>
        public string ErrMsg { get; set; }
    }
}
