using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 手动优惠参数
    /// </summary>
    public class ManualOrderDiscountEventArgs
    {
        /// <summary>
        /// 触发事件的组件
        /// </summary>
        public SetWholeManualDiscountDialog Sender { get; set; }
        /// <summary>
        /// 手动优惠参数
        /// </summary>
        public ManualOrderDiscountParamVModel Data { get; set; }
    }
}
