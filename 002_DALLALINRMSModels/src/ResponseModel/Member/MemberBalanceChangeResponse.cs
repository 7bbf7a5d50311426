using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员余额流水
    /// </summary>
    public class MemberBalanceChangeResponse
    {
        /// <summary>
        /// ID
        /// </summary>
        public long RecordId { get; set; }

        /// <summary>
        /// 单号/核销单号
        /// </summary>
        public string TradeNo { get; set; }
        /// <summary>
        /// 单号/核销单号
        /// </summary>
        public string VoucherNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 填充前金额
        /// </summary>
        public decimal PreBalance { get; set; }

        /// <summary>
        /// 充值/消费/退款 本次已支付金额
        /// </summary>
        public decimal SelfBalance { get; set; }

        /// <summary>
        /// 充值/消费/退款 本次赠送金额
        /// </summary>
        public decimal GiftBalance { get; set; }

        /// <summary>
        /// 变更后金额
        /// </summary>
        public decimal AfterBalance { get; set; }

        /// <summary>
        /// 会员变更前积分
        /// </summary>
        public decimal PreScore { get; set; }

        /// <summary>
        /// 本次积分变更
        /// </summary>
        public decimal Score { get; set; }

        /// <summary>
        /// 变更后的积分
        /// </summary>
        public decimal AfterScore { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime ChangeDate { get; set; }
    }
}
