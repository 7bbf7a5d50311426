/*
 * Event data for a cash-pay submit: the entered amount and the dialog that raised it, plus the
 * base payment fields.
 */
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// 现金收款事件参数
    /// </summary>
    public class CashPayEventArgs : BasePayEventArgs
    {
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }


        public CashPayDialog Sender { get; set; }
    }
}
