/*
 * Presents a dining table together with its booking orders. The count and Has* properties query
 * BookingOrderItems on every read, so they follow whatever list is currently assigned and give
 * zero or false when it is empty. GetBookingTableShowInfo turns one booking order into a
 * BookingTableBookingOrderViewModel for a table card. It shortens the phone, formats the name and
 * time, and picks a card style class, reading only its argument and not this table's own list.
 * ToItemViewModel copies the table fields back into the base item type.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// 桌台信息
/// </summary>
public class BookingTableViewModel : BookingTableItemViewModel
{
    /// <summary>
    /// 这桌总共预约数量
    /// </summary>
    public int BookingOrderCount { get { return this.BookingOrderItems.Count; } }
    /// <summary>
    /// 已经有预约顾客到达
    /// </summary>
    public bool HasArrived { get { return this.BookingOrderItems.Any(c => c.Status == BookingOrderStatus.HasArrived); } }

    /// <summary>
    /// 还有客人没到
    /// </summary>
    public bool HasNotArrived { get { return this.BookingOrderItems.Any(c => c.Status == BookingOrderStatus.NotArrive); } }
    /// <summary>
    /// 有普通预约
    /// </summary>
    public bool HasNormal { get { return this.BookingOrderItems.Any(c => c.Type == BookingOrderType.Normal); } }
    /// <summary>
    /// 有宴会预约
    /// </summary>
    public bool HasBanquet { get { return this.BookingOrderItems.Any(c => c.Type == BookingOrderType.Banquet); } }
    /// <summary>
    /// 预约过菜品
    /// </summary>
    public bool HasOrderDish { get { return this.BookingOrderItems.Any(c => c.IsOrderDish == 1); } }

    /// <summary>
    ///  是否这个桌台没有 预约
    /// </summary>
    public bool IsEmpty { get; set; } = false;

    /// <summary>
    /// Copies only these five table fields into a new base instance, leaving out the booking list
    /// and the derived flags.
    /// </summary>
    public BookingTableItemViewModel ToItemViewModel()
    {
        return new BookingTableItemViewModel()
        {
            AreaId = this.AreaId,
            AreaName = this.AreaName,
            TableId = this.TableId,
            TableName = this.TableName,
            TablePeopleNum = this.TablePeopleNum
        };
    }

    /// <summary>
    /// 预约信息内容
    /// </summary>
    public List<BookingOrderLisViewModel> BookingOrderItems { get; set; } = new List<BookingOrderLisViewModel>();
    /// <summary>
    /// 当前需要显示的预约日期
    /// </summary>
    public BookingTableBookingOrderViewModel BookingView { get; set; } = new BookingTableBookingOrderViewModel();
    public BookingTableBookingOrderViewModel GetBookingTableShowInfo(BookingOrderLisViewModel bookingOrder)
    {
        var result = new BookingTableBookingOrderViewModel();
        // Keeps the last four characters, so 12345678 becomes 5678. Values of four or fewer
        // characters stay whole, and null or empty gives an empty string.
        var phone = string.IsNullOrEmpty(bookingOrder.CustomerPhone) ? "" : bookingOrder.CustomerPhone.Length > 4 ? bookingOrder.CustomerPhone.Substring(bookingOrder.CustomerPhone.Length - 4) : bookingOrder.CustomerPhone;
        // An empty name shows the anonymous placeholder with no title. Otherwise gender 1 appends
        // the male title, and any other value, including zero, appends the female title.
        var name = string.IsNullOrEmpty(bookingOrder.CustomerName) ? "匿名" : bookingOrder.CustomerName + (bookingOrder.CustomerGender == 1 ? "先生" : "女士");
        result.CustomerName = name;
        result.Phone = phone;
        // Joined with a slash even for normal bookings, so empty banquet fields yield just "/".
        result.BanquetDesc = bookingOrder.BanquetName + "/" + bookingOrder.BanquetTypeName;
        // Banquets show the business timespan name, while every other type shows the booking time
        // in 24-hour form, for example 18:30.
        result.BookingTimeDesc = bookingOrder.Type == BookingOrderType.Banquet ? bookingOrder.BusinessTimespanName : bookingOrder.BookingTime.ToString("HH:mm");
        result.IsOrderDish = bookingOrder.IsOrderDish == 1;
        // Any positive remaining deposit counts as paid; zero or a negative amount does not.
        result.IsPayDeposit = bookingOrder.DepositRemainAmount > 0;
        result.Remark = bookingOrder.Remark;
        result.TableStandardAmount = bookingOrder.TableStandardAmount;
        result.DinerCount = bookingOrder.DinerCount;
        result.CreatedByName = bookingOrder.CreatedByName;
        result.AccountManagerName = bookingOrder.AccountManagerName;
        result.Status = bookingOrder.Status;
        result.Type = bookingOrder.Type;
        // These checks run in order, so an arrived booking ends with the arrived class whatever
        // its type. A not-arrived booking gets the class for its type, and any other status leaves
        // TableCardClass null.
        if (bookingOrder.Type == BookingOrderType.Banquet && bookingOrder.Status == BookingOrderStatus.NotArrive)
        {
            result.TableCardClass = "banquet-booking";
        }
        if (bookingOrder.Type == BookingOrderType.Normal && bookingOrder.Status == BookingOrderStatus.NotArrive)
        {
            result.TableCardClass = "normal-booking";
        }
        if (bookingOrder.Status == BookingOrderStatus.HasArrived)
        {
            result.TableCardClass = "arrived";
        }
        return result;
    }
}

/// <summary>
/// Holds the display fields for one booking on a table card, filled by GetBookingTableShowInfo.
/// </summary>
public class BookingTableBookingOrderViewModel
{
    /// <summary>
    /// Status and Type together decide TableCardClass.
    /// </summary>
    public BookingOrderStatus Status { get; set; }
    /// <summary>
    /// 预约类型
    /// </summary>
    public BookingOrderType Type { get; set; }
    /// <summary>
    /// Holds the name plus a title, or the anonymous placeholder.
    /// </summary>
    public string CustomerName { get; set; }
    /// <summary>
    /// Holds at most the last four characters of the customer phone.
    /// </summary>
    public string Phone { get; set; }
    /// <summary>
    /// 宴会
    /// </summary>
    public string BanquetDesc { get; set; }
    /// <summary>
    /// 预约描述
    /// </summary>
    public string BookingTimeDesc { get; set; }
    /// <summary>
    /// 是否预约过菜品
    /// </summary>
    public bool IsOrderDish { get; set; }
    /// <summary>
    /// 是否支付过订金
    /// </summary>
    public bool IsPayDeposit { get; set; }
    /// <summary>
    /// 宴会人数
    /// </summary>
    public int DinerCount { get; set; }
    /// <summary>
    /// 创建人
    /// </summary>
    public string? CreatedByName { get; set; }
    /// <summary>
    /// 客情部负责人
    /// </summary>
    public string? AccountManagerName { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }
    /// <summary>
    /// 消费标准
    /// </summary>
    public decimal TableStandardAmount { get; set; } = 0;

    /// <summary>
    /// 桌台的类型
    /// </summary>
    public string TableCardClass { get; set; }
}
