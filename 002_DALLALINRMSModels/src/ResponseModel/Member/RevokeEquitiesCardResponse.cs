using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Result of revoking an equities card. PreScore and AfterScore are the card's points before
    /// and after the revoke, so their difference is the points taken back.
    /// </summary>
    public class RevokeEquitiesCardResponse
    {
        /// <summary>
        /// 退款交易单号
        /// </summary>
        public string RefundTradeNo { get; set; }

        /// <summary>
        /// 退款核销码
        /// </summary>
        public string VoucherNo { get; set; }
        /// <summary>
        /// 冲正前积分
        /// </summary>
        public decimal PreScore { get; set; }
        /// <summary>
        /// 冲正后积分
        /// </summary>
        public decimal AfterScore { get; set; }
        /// <summary>
        /// 会员卡信息
        /// </summary>
        public CardVModel CardInfo { get; set; }
    }
}
