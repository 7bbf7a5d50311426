using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 桌台上的预订（桌台卡片显示用）
/// </summary>
public class TableBookOrderVModel
{
    /// <summary>
    /// 预订单Id（pos_booking_order.id）
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 预订时间
    /// </summary>
    public DateTime BookingTime { get; set; }

    /// <summary>
    /// 客户姓名
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 客户电话
    /// </summary>
    public string CustomerPhone { get; set; }

    /// <summary>
    /// 客户性别（1 先生，2 女士）
    /// </summary>
    public int CustomerGender { get; set; }

    /// <summary>
    /// 客户经理
    /// </summary>
    public string ManagerName { get; set; }

    /// <summary>
    /// 预订人
    /// </summary>
    public string CreatedByName { get; set; }

    /// <summary>
    /// 由预订单构建
    /// </summary>
    public static TableBookOrderVModel From(PosBookingOrderInfo order)
    {
        return new TableBookOrderVModel
        {
            Id = order.Id,
            BookingTime = order.BookingTime,
            CustomerName = order.CustomerName,
            CustomerPhone = order.CustomerPhone,
            CustomerGender = order.CustomerGender,
            ManagerName = order.AccountManagerName,
            CreatedByName = order.CreatedByName
        };
    }
}
