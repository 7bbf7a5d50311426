using DALLALIN.RMS.Models.ParamModel.Coupon;

namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

/// <summary>
/// 占用优惠券的响应信息
/// </summary>
public class MemberCouponOccupyResponse
{
    /// <summary>
    /// 执行订单号。
    /// </summary>
    public string TradeNo { get; set; }

    /// <summary>
    /// 券码。
    /// </summary>
    public string VoucherNo { get; set; }
    
    /// <summary>
    /// 会员手机号。
    /// </summary>
    public string Mobile { get; set; }
    
    /// <summary>
    /// 会员名。
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 券码信息
    /// </summary>
    public List<ConsumeCoupon> Coupons { get; set; }
}
