/*
 * List-row view model for booking orders, carrying the fields a booking list shows plus text
 * helpers built from them. BookingShowTime prefers ExpectedArriveTime and falls back to
 * BookingTime while the expected time is still DateTime.MinValue. GetBaseInfo composes GetShowTime
 * and ShowName, and GetBanquetName builds on BanquetTypeName, so changes to those helpers flow
 * into the combined strings.
 */
using MessagePack;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderLisViewModel
{
    public long Id { get; set; }

    public string SerialNumber { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public BookingOrderStatus Status { get; set; }

    public BookingOrderType Type { get; set; }

    /// <summary>
    /// 订位配置
    /// </summary>
    public BookingTimeType BookingTimeType { get; set; }

    public TerminalType TerminalType { get; set; }

    /// <summary>
    /// 营业时段ID
    /// </summary>
    public long BusinessTimespanId { get; set; }

    /// <summary>
    /// 营业时段
    /// </summary>
    public string BusinessTimespanName { get; set; }

    /// <summary>
    /// 订单到时时间
    /// </summary>
    public DateTime BookingTime { get; set; }

    /// <summary>
    /// 预计到店时间
    /// </summary>
    public DateTime ExpectedArriveTime { get; set; }

    /// <summary>
    /// 预约时间
    /// </summary>
    public DateTime BookingShowTime => ExpectedArriveTime != DateTime.MinValue ? ExpectedArriveTime : BookingTime;

    /// <summary>
    /// 实际到店时间
    /// </summary>
    public DateTime ActualArriveTime { get; set; }

    /// <summary>
    /// 就餐人数
    /// </summary>
    public int DinerCount { get; set; }

    public int BookingTableCount { get; set; }

    /// <summary>
    /// 订位桌台名称集合
    /// </summary>
    public string BookingTableNameItems { get; set; }

    /// <summary>
    /// 订位桌台码集合
    /// </summary>
    public string BookingTableConfig { get; set; }

    /// <summary>
    /// Parses BookingTableConfig on every read and returns a new list each time. Edits to that list
    /// do not reach the stored JSON, and a null or empty config gives an empty list.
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

            return new List<BookingTableItemViewModel>();
        }
    }

    /// <summary>
    /// 会员卡ID
    /// </summary>
    public long MemberCardId { get; set; }

    /// <summary>
    /// 会员卡名称
    /// </summary>
    public string CardTypeName { get; set; }

    /// <summary>
    /// 会员等级名称
    /// </summary>
    public string LevelName { get; set; }

    /// <summary>
    /// 顾客
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 顾客手机号
    /// </summary>
    public string CustomerPhone { get; set; }
    /// <summary>
    /// Kept out of MessagePack and Json.NET output since it is derived from CustomerPhone; here
    /// CustomerPhone is passed straight to EncodePhone.
    /// </summary>
    [IgnoreMember]
    [JsonIgnore]
    public string EncodeCustomerPhone => CustomerPhone.EncodePhone();

    /// <summary>
    /// 顾客性别
    /// </summary>
    public int CustomerGender { get; set; }

    /// <summary>
    /// 是否预点菜
    /// </summary>
    public int IsOrderDish { get; set; }

    /// <summary>
    /// 订金金额
    /// </summary>
    public decimal DepositAmount { get; set; }

    /// <summary>
    /// 订金抵扣剩余
    /// </summary>
    public decimal DepositRemainAmount { get; set; }

    /// <summary>
    /// 一级类型名称
    /// </summary>
    public string FirstBanquetTypeName { get; set; }

    /// <summary>
    /// 二级类型名称
    /// </summary>
    public string SecondBanquetTypeName { get; set; }

    /// <summary>
    /// Returns only the second-level name when one exists and otherwise the first-level name,
    /// unlike the detail model, which joins both with a hyphen.
    /// </summary>
    public string BanquetTypeName => string.IsNullOrEmpty(SecondBanquetTypeName)
        ? FirstBanquetTypeName
        : SecondBanquetTypeName;

    /// <summary>
    /// 宴会名称  小红书生日宴
    /// </summary>
    public string BanquetName { get; set; }

    public string Remark { get; set; }

    public string CreatedByName { get; set; }

    public string AccountManagerName { get; set; }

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

    public decimal TableStandardAmount { get; set; }

    /// <summary>
    /// 宴会名称+类型
    /// </summary>
    /// <returns></returns>
    public string GetBanquetName()
    {
        // Prefixes the banquet name with " | " only when it is set, e.g. "Birthday" with type
        // "Party" gives "Birthday | Party".
        var result = (string.IsNullOrEmpty(BanquetName) ? "" : BanquetName + " | ") + BanquetTypeName;

        // Results over ten characters are cut to ten and marked with "...", so "Birthday | Party"
        // (16 characters) becomes "Birthday |...".
        if (result.Length > 10)
        {
            result = result.Substring(0, 10) + "...";
        }

        return result;
    }

    /// <summary>
    /// 获取时间字符串
    /// </summary>
    /// <returns></returns>
    public string GetShowTime()
    {
        return BookingTimeType != BookingTimeType.FixedTime ? BookingTime.ToString("HH:mm") : BusinessTimespanName;
    }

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

            // Gender 1 or 2 shortens the name to its first character plus a title; other values
            // keep up to four characters, so "ABCDEF" shows as "ABCD".
            return CustomerGender switch
            {
                1 => CustomerName.Substring(0, 1) + "先生",
                2 => CustomerName.Substring(0, 1) + "女士",
                _ => CustomerName.Length > 4 ? CustomerName.Substring(0, 4) : CustomerName,
            };
        }
    }

    public string ShowArriveTime
    {

        get
        {
            // An unset expected time (DateTime.MinValue) gives an empty string, so nothing is
            // appended to the row.
            if (ExpectedArriveTime <= DateTime.MinValue)
            {
                return string.Empty;
            }

            // The leading space lets the text be appended straight after another string, e.g.
            // 18:30 gives " 18:30到店".
            return " " + ExpectedArriveTime.ToString("HH:mm") + "到店";

        }
    }

    /// <summary>
    /// Space-separated show time, display name and the raw CustomerPhone, e.g. "18:30 A女士" followed
    /// by the phone number.
    /// </summary>
    public string GetBaseInfo()
    {
        return $"{GetShowTime()} {ShowName} {CustomerPhone}";
    }
}
