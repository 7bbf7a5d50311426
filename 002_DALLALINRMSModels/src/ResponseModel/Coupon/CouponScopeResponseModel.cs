using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

/// <summary>
/// 优惠券USERID 对应得券信息
/// </summary>
public class CouponScopeResponseModel
{
    /// <summary>
    /// 是否全部门店
    /// </summary>
    public bool IsAllShop { get; set; }

    /// <summary>
    /// 适用门店
    /// </summary>
    public List<long> OrgIds { get; set; }
    
    /// <summary>
    /// 不适用门店
    /// </summary>
    public List<long> ExcludeOrgIds { get; set; }

    /// <summary>
    /// 可用渠道，为空，则是全部
    /// </summary>
    public List<ChannelType> Channels { get; set; }
}
