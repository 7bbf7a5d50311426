namespace DALLALIN.RMS.Models.Enums.Wct;

/// <summary>
/// 二维点订单类型
/// </summary>
public enum WctOrderType
{
    /// <summary>
    /// The hundreds digit groups the kind: 1xx dine-in, 2xx booking, 3xx takeout, and 4xx to 6xx
    /// recharge-style orders. None is 0, the default.
    /// </summary>
    None = 0,
    #region 堂食订单类型
    /// <summary>
    /// 就餐订单
    /// </summary>
    DiningOrder = 101,
    /// <summary>
    /// 预约下单
    /// </summary>
    DiningPreOrder = 102,
    #endregion

    #region 预订订单类型
    /// <summary>
    /// 预定单
    /// </summary>
    BookingOrder = 201,
    #endregion

    #region 外卖单类型
    /// <summary>
    /// 外卖单
    /// </summary>
    TakeoutOrder = 301,
    /// <summary>
    /// 自取单
    /// </summary>
    SelfPickupOrder = 302,
    #endregion

    #region 充值单
    /// <summary>
    /// 会员充值
    /// </summary>
    MemberRechargeOrder = 401,
    /// <summary>
    /// 权益卡
    /// </summary>
    EquitiesCardOrder = 501,
    #endregion

    #region 卡券礼包充值单
    /// <summary>
    /// 卡券礼包充值单
    /// </summary>
    CouponPackageOrder = 601,
    #endregion

}
