using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员卡冲正充值
    /// </summary>
    public class MemberCardRevokeRechargeResponse
    {
        /// <summary>
        /// 充值单号
        /// </summary>
        public string VoucherNo { get; set; }

        /// <summary>
        /// 冲正退款单号
        /// </summary>
        public string RevokeVoucherNo { get; set; }
    }
}
