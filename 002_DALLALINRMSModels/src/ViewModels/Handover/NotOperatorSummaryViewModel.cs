/*
 * Per-payment-pattern summary of takings not tied to an operator, split into two channels, Wct and
 * third-party takeout, each with an amount, a payment count and an order count.
 */
namespace DALLALIN.RMS.Models.ViewModels.Handover
{
    public class NotOperatorSummaryViewModel
    {
        /// <summary>
        /// Identifies the payment pattern whose channel figures this row holds; its name is carried
        /// alongside.
        /// </summary>
        public long PaymentPatternId { get; set; }
        public string PaymentPatternName { get; set; }

        #region 微喳喳
        /// <summary>
        /// 微喳喳金额
        /// </summary>
        public decimal WctAmount { get; set; }

        /// <summary>
        /// 微喳喳-支付笔数
        /// </summary>
        public int WctPayNum { get; set; }

        /// <summary>
        /// 微喳喳-订单笔数
        /// </summary>
        public int WctOrderNum { get; set; }
        #endregion

        #region 第三方平台外卖
        /// <summary>
        /// 第三方平台外卖金额
        /// </summary>
        public decimal ThirdPaltformTakeoutAmount { get; set; }
        /// <summary>
        /// 第三方平台外卖-支付笔数
        /// </summary>
        public int ThirdPaltformTakeoutPayNum { get; set; }

        /// <summary>
        /// 第三方平台外卖-订单笔数
        /// </summary>
        public int ThirdPaltformTakeoutOrderNum { get; set; }
        #endregion
    }
}
