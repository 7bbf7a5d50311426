namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 订单操作的拓展属性类
    /// </summary>
    public class PayOpeationTagVModel
    {
        /// <summary>
        /// 快速支付，跳过打印界面的支付刷款机
        /// </summary>
        public bool IsQuicklyPay { get; set; }

        /// <summary>
        /// 预先支付
        /// </summary>
        public bool IsPrepareAmountPay { get; set; }

        /// <summary>
        /// 预先支付金额
        /// </summary>
        public decimal PrepareAmount { get; internal set; }
    }
}
