namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 美团订单退单请求
    /// </summary>
    public class ThirdOrderRefundRequestModel
    {
        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 退单原因
        /// </summary>
        public string Reason { get; set; } = "";
        /// <summary>
        /// 是否同意 true-同意退款 false-不同意退款 
        /// </summary>
        public bool IsAgreed { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal? RefundAmount { get; set; }
        /// <summary>
        /// 拒绝原因
        /// </summary>
        public string RejectReason { get; set; } = "";
        /// <summary>
        /// 退款方式
        /// </summary>
        public string RefundMethod { get; set; } = "";
        /// <summary>
        /// 操作人
        /// </summary>
        public int UserId { get; set; }
    }
}
