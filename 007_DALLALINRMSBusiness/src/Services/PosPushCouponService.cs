/*
 * Checks a member coupon-push request and forwards it to MemberApi. A missing response becomes a
 * MessageException, and success is logged.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 前台给会员发券
    /// </summary>
    public class PosPushCouponService
    {
        /// <summary>
        /// 给会员发券（云端执行），失败时抛出异常
        /// </summary>
        public async Task<PushMemberCouponResponse> PushAsync(PushMemberCouponParamModel param)
        {
            // The member id must be positive. A null request gets the same prompt as a missing
            // member.
            if (param == null || param.MemberId <= 0)
            {
                throw new MessageException("请选择会员");
            }
            if (param.GiveCoupons == null || param.GiveCoupons.Count == 0)
            {
                throw new MessageException("请选择要发放的券");
            }

            // Exceptions from the API call are not caught here, so they reach the caller
            // unchanged.
            var response = await new MemberApi().PushMemberCoupon(param);
            if (response == null)
            {
                throw new MessageException("发券失败，请稍后重试");
            }
            // The response's TradeNo is logged, or the request's TradeNo when the response has
            // none.
            LogUtil.Info($"会员发券成功：会员[{param.MemberId}] 单号[{response.TradeNo ?? param.TradeNo}]");
            return response;
        }
    }
}
