/*
 * Adds the consume and revoke calls to ThirdCouponApi. Both post their request model unchanged to
 * a fixed "thirdCoupon/..." path, because this partial class has no Area constant.
 */
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 三方平台券接口：核销与撤销核销
    /// </summary>
    public partial class ThirdCouponApi
    {
        /// <summary>
        /// 核销券（验券准备之后）：返回核销的券明细（面值、售价、商家实收）
        /// </summary>
        public async Task<ThirdCouponConsumeResponseModel> CouponConsume(ThirdCouponConsumeRequestModel param)
        {
            // Runs after CouponPrepare in the redemption flow.
            return await PostAsync<ThirdCouponConsumeResponseModel>("thirdCoupon/CouponConsume", param);
        }

        /// <summary>
        /// 撤销核销：返回各券的撤销结果
        /// </summary>
        public async Task<ThirdCouponRevokeResponseModel> CouponRevoke(ThirdCouponRevokeRequestModel param)
        {
            // Results come back per coupon, so each entry needs checking.
            return await PostAsync<ThirdCouponRevokeResponseModel>("thirdCoupon/CouponRevoke", param);
        }
    }
}
