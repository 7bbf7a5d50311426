/*
 * Detail view model for one booking order, holding stored fields plus display text computed on
 * read. Table assignments are kept as a JSON string and parsed by BookingTableConfigObject on each
 * access. The *Str properties pair a number with a string form that writes back into the number.
 * ShowName, BanquetTypeName, DishShowText and EncodeCustomerPhone hold no state of their own and
 * follow their source fields.
 */
using MessagePack;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderDetailViewModel
{
    public long Id { get; set; }

    public string SerialNumber { get; set; }
    public BookingOrderType Type { get; set; }

    /// <summary>
    /// 订位配置       
    /// </summary>
    public BookingTimeType BookingTimeType { get; set; } = BookingTimeType.FixedTime;

    public BookingOrderStatus Status { get; set; }

    public TerminalType TerminalType { get; set; }

    public long TerminalId { get; set; }

    /// <summary>
    /// 一级类型ID
    /// </summary>
    public long FirstBanquetTypeId { get; set; }

    /// <summary>
    /// 一级类型名称
    /// </summary>
    public string FirstBanquetTypeName { get; set; }

    /// <summary>
    /// 二级类型id
    /// </summary>
    public long SecondBanquetTypeId { get; set; }

    /// <summary>
    /// 二级类型名称
    /// </summary>
    public string SecondBanquetTypeName { get; set; }

    /// <summary>
    /// Joins both levels with a hyphen when a second-level name exists, e.g. first "Wedding" and
    /// second "Banquet" give "Wedding-Banquet"; with no second-level name only the first-level name
    /// is returned.
    /// </summary>
    public string BanquetTypeName => !string.IsNullOrEmpty(SecondBanquetTypeName)
        ? $"{FirstBanquetTypeName}-{SecondBanquetTypeName}"
        : FirstBanquetTypeName;

    /// <summary>
    /// 宴会名称  小红书生日宴
    /// </summary>
    public string BanquetName { get; set; }

    public long BusinessTimespanId { get; set; }

    public string BusinessTimespanName { get; set; }

    public int IsSelectTime { get; set; }

    /// <summary>
    /// 预订时间
    /// </summary>
    public DateTime BookingTime { get; set; }

    /// <summary>
    /// 预计到店时间
    /// </summary>
    public DateTime ExpectedArriveTime { get; set; }

    /// <summary>
    /// 实际到店时间
    /// </summary>
    public DateTime ActualArriveTime { get; set; }

    public int DinerCount { get; set; }

    /// <summary>
    /// 是否预点桌台
    /// </summary>
    public int IsAppointTable { get; set; }

    public int BookingTableCount { get; set; }

    /// <summary>
    /// 桌台配置
    /// </summary>
    public string BookingTableConfig { get; set; }

    /// <summary>
    /// Parses BookingTableConfig anew on each read, so the returned list is a fresh object and
    /// changes made to it are not written back to the JSON string; assign BookingTableConfig to
    /// change the tables.
    /// </summary>
    public List<BookingTableItemViewModel> BookingTableConfigObject
    {
        get
        {
            if (!string.IsNullOrEmpty(BookingTableConfig))
            {
                var bookingTableConfigObject =
                    JsonConvert.DeserializeObject<List<BookingTableItemViewModel>>(BookingTableConfig);
                return bookingTableConfigObject;
            }

            // A null or empty config yields an empty list rather than null, so callers can
            // enumerate without a null check.
            return new List<BookingTableItemViewModel>();
        }
    }

    /// <summary>
    /// 订位桌台名称集合
    /// </summary>
    public string BookingTableNameItems { get; set; }

    /// <summary>
    /// 空余空台数
    /// </summary>
    public int SpareEmptyTableCount { get; set; }

    /// <summary>
    /// 空余凉菜台数
    /// </summary>
    public int SpareColdTableCount { get; set; }

    /// <summary>
    /// 空余整台数
    /// </summary>
    public int SpareWholeTableCount { get; set; }

    public long MemberId { get; set; }

    /// <summary>
    /// 会员卡ID
    /// </summary>
    public long MemberCardId { get; set; }
    public CardDetailVModel MemberCardInfo { get; set; } = new CardDetailVModel();

    public long CustomerId { get; set; }

    public string CustomerName { get; set; }

    /// <summary>
    /// 姓名加性别展示  
    /// </summary>
    public string ShowName
    {
        get
        {
            if (CustomerName.C())
            {
                return "匿名";
            }

            // Gender 1 and 2 keep only the first character plus a title, so a name "ABC" becomes
            // "A先生" or "A女士"; any other gender value keeps the name, cut to its first four
            // characters, so "ABCDEF" shows as "ABCD".
            return CustomerGender switch
            {
                1 => CustomerName.Substring(0, 1) + "先生",
                2 => CustomerName.Substring(0, 1) + "女士",
                _ => CustomerName.Length > 4 ? CustomerName.Substring(0, 4) : CustomerName,
            };
        }
    }

    public string CustomerPhone { get; set; }

    /// <summary>
    /// Excluded from both MessagePack and Json.NET serialization because it is recomputed from
    /// CustomerPhone; a null, empty or whitespace phone gives an empty string instead of calling
    /// EncodePhone.
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    public string EncodeCustomerPhone => string.IsNullOrWhiteSpace(CustomerPhone) ? string.Empty : CustomerPhone.EncodePhone();

    public int CustomerGender { get; set; }

    /// <summary>
    /// 台位标准消费金额
    /// </summary>
    public decimal TableStandardAmount { get; set; }

    /// <summary>
    /// String form of TableStandardAmount: a zero amount reads back as an empty string, so a blank
    /// field and zero look the same. Assignments are converted with C_Decimal into the decimal
    /// property.
    /// </summary>
    public string TableStandardAmountStr
    {
        get => TableStandardAmount == 0M ? "" : TableStandardAmount.C_String();
        set
        {
            TableStandardAmount = value.C_Decimal();
        }
    }

    /// <summary>
    /// 预点菜
    /// </summary>
    public int IsOrderDish { get; set; }

    public OrderDishType OrderDishType { get; set; }

    /// <summary>
    /// 宴会套餐ID
    /// </summary>
    public long BanquetPackageId { get; set; }

    /// <summary>
    /// 宴会套餐名称
    /// </summary>
    public string BanquetPackageName { get; set; }

    /// <summary>
    /// 宴会套餐单价
    /// </summary>
    public decimal BanquetPackagePrice { get; set; }
    /// <summary>
    /// Reads and writes BanquetPackagePrice through C_String and C_Decimal; unlike
    /// TableStandardAmountStr it has no special case for zero.
    /// </summary>
    public string BanquetPackagePriceStr
    {
        get => BanquetPackagePrice.C_String();
        set
        {
            BanquetPackagePrice = value.C_Decimal();
        }
    }

    /// <summary>
    /// 是否宴会折扣
    /// </summary>
    public int IsBanquetPackageDiscount { get; set; }

    /// <summary>
    /// 宴会份数
    /// </summary>
    public int BanquetPackageCount { get; set; }
    /// <summary>
    /// Same pattern for the package count, converting through C_Int on write.
    /// </summary>
    public string BanquetPackageCountStr
    {
        get => BanquetPackageCount.C_String();
        set
        {
            BanquetPackageCount = value.C_Int();
        }
    }

    /// <summary>
    /// Starts as an empty list so DishShowText can read Count before any dishes are added.
    /// </summary>
    public List<OrderItemData> DishItems { get; set; } = new();

    /// <summary>
    /// 关联押金订单
    /// </summary>
    public List<DepositOrderListViewModel> DepositOrderItems { get; set; }

    /// <summary>
    /// 押金金额
    /// </summary>
    public decimal DepositAmount { get; set; }

    /// <summary>
    /// 押金抵扣剩余
    /// </summary>
    public decimal DepositRemainAmount { get; set; }

    /// <summary>
    ///餐饮配置
    /// </summary>
    public string OrderDishDetailConfig { get; set; }

    /// <summary>
    /// 负责人
    /// </summary>
    public long AccountManagerId { get; set; }
    public string AccountManagerName { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    public string ConsumptionRemark { get; set; }

    public DateTime CreatedOn { get; set; }
    public long CreatedBy { get; set; }
    public string CreatedByName { get; set; }

    /// <summary>
    /// Nullable, unlike the other DateTime fields, so an order that was never cancelled can carry
    /// no cancel time.
    /// </summary>
    public DateTime? CancelTime { get; set; }
    public string CancelRemark { get; set; }

    /// <summary>
    /// 菜单按钮文本
    /// </summary>
    public string DishShowText => DishItems.Count <= 0 ? "选择菜品" : $"已预点菜({DishItems.Count})";

    /// <summary>
    /// 顾客信息
    /// </summary>
    public BookingCustomerInfo CustomerInfo { get; set; }

    /// <summary>
    /// 获取时间字符串
    /// </summary>
    /// <returns></returns>
    public string GetShowTime()
    {
        // Non-fixed booking modes show the exact clock time, e.g. a BookingTime of 18:30 gives
        // "18:30"; BookingTimeType.FixedTime shows the business timespan name instead.
        return BookingTimeType != BookingTimeType.FixedTime ? BookingTime.ToString("HH:mm") : BusinessTimespanName;
    }
}

/// <summary>
/// Counts of a customer's past bookings, cancellations, overdue bookings and consumptions, attached
/// to the detail through CustomerInfo.
/// </summary>
public class BookingCustomerInfo
{
    public string Phone { get; set; }

    /// <summary>
    /// 订位次数
    /// </summary>
    public int BookingCount { get; set; }

    /// <summary>
    /// 订位取消次数
    /// </summary>
    public int BookingCancelCount { get; set; }

    /// <summary>
    /// 订位过期次数
    /// </summary>
    public int BookingOverdueCount { get; set; }

    /// <summary>
    /// 消费次数
    /// </summary>
    public int BookingConsumptionCount { get; set; }
}
