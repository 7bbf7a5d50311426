using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 会员退卡入参
    /// </summary>
    public class RevokeEquitiesCardParamModel : BasePaymentParamModel
    {
        /// <summary>
        /// 凭证号
        /// </summary>
        public string VoucherNo { get; set; }
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 会员Id
        /// </summary>
        public long MemberId { get; set; }
        /// <summary>
        /// 理由ID
        /// </summary>
        public long ReasonId { get; set; }
        /// <summary>
        /// 理由
        /// </summary>
        public string Reason { get; set; }
    }
}
