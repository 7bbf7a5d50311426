namespace DALLALIN.RMS.Models.ResponseModel.Payment
{
    /// <summary>
    /// 付款码支付（退款）结果：ExecuteStatus 为 2 时已完成，3 时失败，其它为处理中（顾客未付款）
    /// </summary>
    public class BarcodePayResponseModel
    {
        /// <summary>
        /// 支付（退款）单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 第三方交易号
        /// </summary>
        public string ThirdTradeNo { get; set; }

        /// <summary>
        /// 执行状态：2 已完成，3 失败，其它处理中
        /// </summary>
        public int ExecuteStatus { get; set; }

        /// <summary>
        /// 未完成或失败的原因
        /// </summary>
        public string ExecuteErrorMsg { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 付款账号
        /// </summary>
        public string PayAccount { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime SuccessTime { get; set; }
    }
}
