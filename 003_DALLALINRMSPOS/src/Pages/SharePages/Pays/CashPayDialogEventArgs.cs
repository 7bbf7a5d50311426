using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// 现金支付弹窗提交的参数
    /// </summary>
    public class CashPayDialogEventArgs : BasePayEventArgs
    {
        /// <summary>
        /// 本次支付金额（抵扣账单的金额）
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 实收金额（顾客给的现金，多出部分为找零）
        /// </summary>
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
