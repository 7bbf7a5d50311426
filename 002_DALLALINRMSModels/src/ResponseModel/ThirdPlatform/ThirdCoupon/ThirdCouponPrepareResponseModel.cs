using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

/// <summary>
/// Pre-check before redemption. The number of coupons redeemed is expected to fall between MinNum
/// and MaxNum and not exceed AvailableNum.
/// </summary>
public class ThirdCouponPrepareResponseModel
{
    /// <summary>
    /// 三方核销券模板信息
    /// </summary> 
    public ThirdCouponTemplateVModel ThirdCouponTemplateVModel { get; set; }
    
    /// <summary>
    /// 等待准备的券码
    /// </summary>
    public List<string> CouponCodes { get; set; }

    /// <summary>
    /// 当前券码的可核销数量
    /// </summary>
    public int AvailableNum { get; set; }
    
    /// <summary>
    /// 最小核销数量
    /// </summary>
    public int MinNum { get; set; }
    
    /// <summary>
    /// 最大核销数量
    /// </summary>
    public int MaxNum { get; set; }
    
    /// <summary>
    /// 核销请求单号
    /// </summary>
    public string VerifyRequestId { get; set; }
}
