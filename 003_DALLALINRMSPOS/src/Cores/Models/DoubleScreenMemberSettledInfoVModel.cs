namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 双屏辅助屏，消费后信息实体类
    /// </summary>
    public class DoubleScreenMemberSettledInfoVModel
    {
        /// <summary>
        /// 实收
        /// </summary>
        public decimal ReceivAmount { get; set; }

        /// <summary>
        /// 会员支付
        /// </summary>
        public decimal MemberPayAmount { get; set; }

        /// <summary>
        /// 卡余额
        /// </summary>
        public decimal LeftCardAmount { get; set; }

        /// <summary>
        /// 剩余积分
        /// </summary>
        public decimal LeftScore { get; set; }

        /// <summary>
        /// 积分支付
        /// </summary>
        public decimal PayScoreAmount { get; set; }

        /// <summary>
        /// 可消积分
        /// </summary>
        public decimal UsedScore { get; set; }
    }
}
