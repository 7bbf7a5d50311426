namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 使用（或取消使用）优惠券参数
/// </summary>
public class UseCouponParamVModel
{
    /// <summary>
    /// 优惠券Id
    /// </summary>
    public long CouponId { get; set; }

    /// <summary>
    /// 使用张数
    /// </summary>
    public int UsedNum { get; set; }

    /// <summary>
    /// 会员Id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
}
