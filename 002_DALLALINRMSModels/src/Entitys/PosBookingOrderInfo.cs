/*
 * Maps one row of pos_booking_order through SqlSugar, with one property per column and no
 * behaviour of its own. The row keeps its own copies of names next to ids (banquet types, business
 * timespan, package, account manager, cancel operator, creator, shop), so those names stay as
 * written here and are not looked up through the ids. Several yes/no values are stored as int
 * columns rather than bool. List-like data such as table config, dish detail and deposits is kept
 * in string columns whose contents this class does not parse.
 */
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

[SugarTable("pos_booking_order")]
public class PosBookingOrderInfo : Model
{
    /// <summary>
    /// Id is the single primary key that SqlSugar uses to address the row on update and delete.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// SerialNumber is a separate string column beside the numeric key, and nothing here ties the
    /// two together.
    /// </summary>
    [SugarColumn(ColumnName = "serial_number")]
    public string SerialNumber { get; set; }
    [SugarColumn(ColumnName = "type")]
    public int Type { get; set; }
    [SugarColumn(ColumnName = "status")]
    public int Status { get; set; }
    [SugarColumn(ColumnName = "terminal_type")]
    public int TerminalType { get; set; }
    [SugarColumn(ColumnName = "terminal_id")]
    public long TerminalId { get; set; }
    /// <summary>
    /// The first and second banquet types each pair an id with a name column. Changing one of a
    /// pair does not change the other, so callers set both together to keep them consistent.
    /// </summary>
    [SugarColumn(ColumnName = "first_banquet_type_id")]
    public long FirstBanquetTypeId { get; set; }
    [SugarColumn(ColumnName = "first_banquet_type_name")]
    public string FirstBanquetTypeName { get; set; }
    [SugarColumn(ColumnName = "second_banquet_type_id")]
    public long SecondBanquetTypeId { get; set; }
    [SugarColumn(ColumnName = "second_banquet_type_name")]
    public string SecondBanquetTypeName { get; set; }
    [SugarColumn(ColumnName = "banquet_name")]
    public string BanquetName { get; set; }
    [SugarColumn(ColumnName = "booking_time_type")]
    public int BookingTimeType { get; set; }
    /// <summary>
    /// IsSelectTime and the other Is-prefixed members are int columns, so any integer fits. The
    /// class itself does not limit them to two values.
    /// </summary>
    [SugarColumn(ColumnName = "is_select_time")]
    public int IsSelectTime { get; set; }
    [SugarColumn(ColumnName = "business_timespan_id")]
    public long BusinessTimespanId { get; set; }
    [SugarColumn(ColumnName = "business_timespan_name")]
    public string BusinessTimespanName { get; set; }
    /// <summary>
    /// BookingTime, ExpectedArriveTime, ActualArriveTime and the other DateTime members are
    /// non-nullable, so a value that is never assigned is held in memory as DateTime.MinValue
    /// rather than null.
    /// </summary>
    [SugarColumn(ColumnName = "booking_time")]
    public DateTime BookingTime { get; set; }
    [SugarColumn(ColumnName = "expected_arrive_time")]
    public DateTime ExpectedArriveTime { get; set; }
    [SugarColumn(ColumnName = "actual_arrive_time")]
    public DateTime ActualArriveTime { get; set; }
    [SugarColumn(ColumnName = "diner_count")]
    public int DinerCount { get; set; }
    [SugarColumn(ColumnName = "is_appoint_table")]
    public int IsAppointTable { get; set; }
    [SugarColumn(ColumnName = "booking_table_count")]
    public int BookingTableCount { get; set; }
    /// <summary>
    /// BookingTableConfig and BookingTableNameItems are plain strings. Whatever list or structure
    /// they hold is written and read by code outside this class.
    /// </summary>
    [SugarColumn(ColumnName = "booking_table_config")]
    public string BookingTableConfig { get; set; }
    [SugarColumn(ColumnName = "booking_table_name_items")]
    public string BookingTableNameItems { get; set; }
    [SugarColumn(ColumnName = "spare_empty_table_count")]
    public int SpareEmptyTableCount { get; set; }
    [SugarColumn(ColumnName = "spare_cold_table_count")]
    public int SpareColdTableCount { get; set; }
    [SugarColumn(ColumnName = "spare_whole_table_count")]
    public int SpareWholeTableCount { get; set; }
    /// <summary>
    /// CustomerId, MemberId and MemberCardId are independent long columns, and an unassigned one
    /// holds 0.
    /// </summary>
    [SugarColumn(ColumnName = "customer_id")]
    public long CustomerId { get; set; }
    [SugarColumn(ColumnName = "member_id")]
    public long MemberId { get; set; }
    [SugarColumn(ColumnName = "member_card_id")]
    public long MemberCardId { get; set; }
    [SugarColumn(ColumnName = "customer_name")]
    public string CustomerName { get; set; }
    [SugarColumn(ColumnName = "customer_phone")]
    public string CustomerPhone { get; set; }
    [SugarColumn(ColumnName = "customer_gender")]
    public int CustomerGender { get; set; }
    /// <summary>
    /// Money columns use decimal, which keeps exact base-10 amounts with no floating-point
    /// rounding.
    /// </summary>
    [SugarColumn(ColumnName = "table_standard_amount")]
    public decimal TableStandardAmount { get; set; }
    [SugarColumn(ColumnName = "is_order_dish")]
    public int IsOrderDish { get; set; }
    [SugarColumn(ColumnName = "order_dish_type")]
    public int OrderDishType { get; set; }
    [SugarColumn(ColumnName = "is_banquet_package_discount")]
    public int IsBanquetPackageDiscount { get; set; }
    [SugarColumn(ColumnName = "banquet_package_id")]
    public long BanquetPackageId { get; set; }
    [SugarColumn(ColumnName = "banquet_package_name")]
    public string BanquetPackageName { get; set; }
    [SugarColumn(ColumnName = "banquet_package_price")]
    public decimal BanquetPackagePrice { get; set; }
    [SugarColumn(ColumnName = "banquet_package_count")]
    public int BanquetPackageCount { get; set; }
    [SugarColumn(ColumnName = "order_dish_detail_config")]
    public string OrderDishDetailConfig { get; set; }
    [SugarColumn(ColumnName = "deposit_items")]
    public string DepositItems { get; set; }
    [SugarColumn(ColumnName = "deposit_amount")]
    public decimal DepositAmount { get; set; }
    /// <summary>
    /// DepositAmount and DepositRemainAmount are stored separately, and this class does not keep
    /// the remaining amount in step with the total. Whoever changes one recalculates the other.
    /// </summary>
    [SugarColumn(ColumnName = "deposit_remain_amount")]
    public decimal DepositRemainAmount { get; set; }
    [SugarColumn(ColumnName = "is_commission")]
    public int IsCommission { get; set; }
    [SugarColumn(ColumnName = "account_manager_id")]
    public long AccountManagerId { get; set; }
    [SugarColumn(ColumnName = "account_manager_name")]
    public string AccountManagerName { get; set; }
    [SugarColumn(ColumnName = "remark")]
    public string Remark { get; set; }
    [SugarColumn(ColumnName = "cancel_operator_id")]
    public long CancelOperatorId { get; set; }
    [SugarColumn(ColumnName = "cancel_operator_name")]
    public string CancelOperatorName { get; set; }
    [SugarColumn(ColumnName = "cancel_time")]
    public DateTime CancelTime { get; set; }
    [SugarColumn(ColumnName = "cancel_remark")]
    public string CancelRemark { get; set; }
    /// <summary>
    /// 三方预约单交易类型  0:默认(堂食)  1:美团  3:抖音
    /// </summary>
    [SugarColumn(ColumnName = "third_trade_type")]
    public int ThirdTradeType { get; set; }
    /// <summary>
    /// 三方预约单交易单号
    /// </summary>
    [SugarColumn(ColumnName = "third_trade_no")]
    public string ThirdTradeNo { get; set; }
    /// <summary>
    /// The Consumption fields copy an id, number, amount, counts, time and remark onto the booking
    /// row, so they can be read without joining on ConsumptionId.
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }
    [SugarColumn(ColumnName = "consumption_number")]
    public string ConsumptionNumber { get; set; }
    [SugarColumn(ColumnName = "consumption_amount")]
    public decimal ConsumptionAmount { get; set; }
    [SugarColumn(ColumnName = "consumer_count")]
    public int ConsumerCount { get; set; }
    [SugarColumn(ColumnName = "consumption_table_count")]
    public int ConsumptionTableCount { get; set; }
    [SugarColumn(ColumnName = "consumption_time")]
    public DateTime ConsumptionTime { get; set; }
    [SugarColumn(ColumnName = "consumption_remark")]
    public string ConsumptionRemark { get; set; }
    /// <summary>
    /// ExtConfig is another free-form string column with no structure imposed here.
    /// </summary>
    [SugarColumn(ColumnName = "ext_config")]
    public string ExtConfig { get; set; }
    [SugarColumn(ColumnName = "shop_name")]
    public string ShopName { get; set; }
    /// <summary>
    /// OrgId and CreatedOrg are distinct columns, and nothing here keeps them equal.
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    [SugarColumn(ColumnName = "created_by_name")]
    public string CreatedByName { get; set; }
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// StatusCode and SyncStatus are plain ints, and this class does not enforce which codes they
    /// may hold.
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
    // 记录同步到云端的状态
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }
}
