using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 推送优惠券
    /// </summary>
    public class PushMemberCouponParamModel : BasePaymentParamModel
    {
        /// <summary>
        /// 优惠券
        /// </summary>
        public List<GiveCouponConfig> GiveCoupons { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }
    }
}
