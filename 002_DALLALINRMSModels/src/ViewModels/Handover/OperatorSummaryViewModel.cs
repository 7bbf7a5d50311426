namespace DALLALIN.RMS.Models.ViewModels.Handover
{
    /// <summary>
    /// Cashier-attributed takeings per payment pattern, split by business category. In each
    /// category the pay count can exceed the order count when one order is paid in several
    /// payments.
    /// </summary>
    public class OperatorSummaryViewModel
    {
        /// <summary>
        /// Row key. Each business category below is a separate column of this same row.
        /// </summary>
        public long PaymentPatternId { get; set; }
        public string PaymentPatternName { get; set; }

        #region 业务收款
        /// <summary>
        /// 业务收款-收款金额
        /// </summary>
        public decimal BusinessAmount { get; set; }

        /// <summary>
        /// 业务收款-支付笔数
        /// </summary>
        public int BusinessPayNum { get; set; }

        /// <summary>
        /// 业务收款-订单笔数
        /// </summary>
        public int BusinessOrderNum { get; set; }
        #endregion

        #region 会员充值
        /// <summary>
        /// 会员充值-收款金额
        /// </summary>
        public decimal MemberAmount { get; set; }

        /// <summary>
        /// 会员充值-支付笔数
        /// </summary>
        public int MemberPayNum { get; set; }

        /// <summary>
        /// /会员充值-订单笔数
        /// </summary>
        public int MemberOrderNum { get; set; }
        #endregion

        #region 企业挂账
        /// <summary>
        /// 企业挂账-收款金额
        /// </summary>
        public decimal CreditAmount { get; set; }

        /// <summary>
        /// 企业挂账-支付笔数
        /// </summary>
        public int CreditPayNum { get; set; }

        /// <summary>
        /// 企业挂账-订单笔数
        /// </summary>
        public int CreditOrderNum { get; set; }
        #endregion

        #region 押金开台
        /// <summary>
        /// 押金开台-收款金额
        /// </summary>
        public decimal DepositAmount { get; set; }

        /// <summary>
        /// 押金开台-支付笔数
        /// </summary>
        public int DepositPayNum { get; set; }

        /// <summary>
        /// 押金开台-订单笔数
        /// </summary>
        public int DepositOrderNum { get; set; }
        #endregion

        #region 礼品卡
        /// <summary>
        /// 礼品卡-收款金额
        /// </summary>
        public decimal GiftCardAmount { get; set; }

        /// <summary>
        /// 礼品卡-支付笔数
        /// </summary>
        public int GiftCardPayNum { get; set; }

        /// <summary>
        /// 礼品卡-订单笔数
        /// </summary>
        public int GiftCardOrderNum { get; set; }
        #endregion

        #region 权益卡
        /// <summary>
        /// 权益卡-收款金额
        /// </summary>
        public decimal EquitiesCardAmount { get; set; }

        /// <summary>
        /// 权益卡-支付笔数
        /// </summary>
        public int EquitiesCardPayNum { get; set; }

        /// <summary>
        /// 权益卡-订单笔数
        /// </summary>
        public int EquitiesCardOrderNum { get; set; }
        #endregion
    }
}
