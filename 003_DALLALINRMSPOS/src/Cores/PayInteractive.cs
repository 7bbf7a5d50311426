using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 支付交互：界面上的一笔支付记录，带本次支付的批次号与金额（扫码结果轮询、少收、免单时传给点餐交互）
    /// </summary>
    public class PayInteractive : PosConsumptionPayInfo
    {
        /// <summary>
        /// 支付批次号（同一次结账的多笔支付共用）
        /// </summary>
        public string PayBatchCode { get; set; }

        /// <summary>
        /// 本次支付金额
        /// </summary>
        public decimal PayAmount { get; set; }
    }
}
