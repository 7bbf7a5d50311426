using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform.ThirdCoupon;

namespace DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

/// <summary>
/// Result of revoking coupon redemptions. RevokeStatus gives the overall outcome.
/// </summary>
public class ThirdCouponRevokeResponseModel
{
    /// <summary>
    /// 撤销核销状态
    /// </summary>
    public ThirdCouponVerifyStatus RevokeStatus { get; set; }

    /// <summary>
    /// 核销撤销失败的原因
    /// </summary>
    public string ErrorMsg { get; set; }

    /// <summary>
    /// 撤销核销的详情返回结果
    /// </summary>
    public List<CouponRevokeResultModel> CouponRevokeResults { get; set; }

    
    
    /// <summary>
    /// Per-coupon revoke result. ConsumeTranId ties it back to the original redemption request.
    /// </summary>
    public class CouponRevokeResultModel
    {
        /// <summary>
        /// 核销请求中的流水号
        /// </summary>
        public string ConsumeTranId { get; set; }
        
        /// <summary>
        /// 券码
        /// </summary>
        public string CouponCode { get; set; }
        
        /// <summary>
        /// 是否撤销核销成功
        /// </summary>
        public bool IsSuccess { get; set; }
        
        /// <summary>
        /// 撤销失败原因
        /// </summary>
        public string ErrorMsg { get; set; }
    }
}
