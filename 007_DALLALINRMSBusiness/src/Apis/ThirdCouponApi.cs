/*
 * Declares ThirdCouponApi on BaseApi with its first step, coupon preparation; consume and revoke
 * are defined in the other partial files.
 */
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 三方平台券接口（云端转发到团购平台）
    /// </summary>
    public partial class ThirdCouponApi : BaseApi
    {
        /// <summary>
        /// 验券准备：查询券码可核销的券信息
        /// </summary>
        public async Task<ThirdCouponPrepareResponseModel> CouponPrepare(ThirdCouponPrepareRequestModel param)
        {
            // Finds which coupons a code can redeem, ahead of CouponConsume.
            return await PostAsync<ThirdCouponPrepareResponseModel>("thirdCoupon/CouponPrepare", param);
        }
    }
}
