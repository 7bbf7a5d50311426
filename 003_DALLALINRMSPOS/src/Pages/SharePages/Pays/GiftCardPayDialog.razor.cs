/*
 * Declares a dialog whose result type is GiftCardPayDialogResult, and an argument class that
 * bundles a stored-value card payment amount, the card, and the dialog instance.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    public partial class GiftCardPayDialog : BaseDialog<GiftCardPayDialogResult>
    {
    }

    /// <summary>
    /// 组件参数
    /// </summary>
    public class GiftCardPayEventArgs
    {
       
        //储值卡的支付金额
        public decimal PayAmount { get; set; }

        public GiftCardVModel GiftCard { get; set; }
        /// <summary>
        /// Lets whoever receives these arguments reach the dialog instance directly.
        /// </summary>
        public GiftCardPayDialog Sender { get; set; }
    }

    /// <summary>
    /// 返回结果-会员储值卡
    /// </summary>
    public class GiftCardPayDialogResult
    {
    }

}
