using System;
using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 预订开台时带入订单的预订信息（预订单、客户、预点菜品）
/// </summary>
public class BookOrderExtraVModel
{
    /// <summary>
    /// 预订单Id
    /// </summary>
    public long BookId { get; set; }

    /// <summary>
    /// 市别Id
    /// </summary>
    public long BusinessTimespanId { get; set; }

    /// <summary>
    /// 客户Id
    /// </summary>
    public long CustomerId { get; set; }

    /// <summary>
    /// 客户姓名
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 客户电话
    /// </summary>
    public string CustomerPhone { get; set; }

    /// <summary>
    /// 会员卡Id（0 为非会员）
    /// </summary>
    public long MemberCardId { get; set; }

    /// <summary>
    /// 客户经理Id
    /// </summary>
    public long AccountManagerId { get; set; }

    /// <summary>
    /// 预订时间
    /// </summary>
    public DateTime BookingTime { get; set; }

    /// <summary>
    /// 预计到店时间
    /// </summary>
    public DateTime ExpectedArriveTime { get; set; }

    /// <summary>
    /// 就餐人数
    /// </summary>
    public int PeopleNum { get; set; }

    /// <summary>
    /// 订单备注
    /// </summary>
    public string OrderRemark { get; set; }

    /// <summary>
    /// 预点菜品
    /// </summary>
    public List<OrderItemData> OrderItems { get; set; } = new List<OrderItemData>();
}
