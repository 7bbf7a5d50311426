/*
 * Maps one row of the pos_order_fee table through SqlSugar attributes, with each property bound to
 * the snake_case column named in its SugarColumn attribute. The class holds only data and no
 * logic; it keeps the shop, business date, order and consumption keys beside the fee's type,
 * amounts, change-of-price details and audit fields. Only two string properties get a starting
 * value, so every other string is null on a new instance until it is set or loaded.
 */
using SqlSugar;
using Newtonsoft.Json;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
  ///<summary>
  /// 订单费用表
  ///</summary>
  [SugarTable("pos_order_fee")]
  public class PosOrderFeeInfo:Model
  {
    /// <summary>
    /// Only ChangeAmountStaffName and FeeTypeName start empty, so ShopCode, ShopName, FeeRule, the
    /// extra columns and CreatedName stay null on a new instance and need null handling before use.
    /// </summary>
    public PosOrderFeeInfo()
    {
      ChangeAmountStaffName=string.Empty;
      FeeTypeName=string.Empty;
    }
    /// <summary>
    /// IsPrimaryKey makes id the key SqlSugar matches on when it updates or deletes by entity, so
    /// it must be set before those calls.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true,ColumnName="id")] 
    public long Id { get; set; }
    [SugarColumn(ColumnName="brand_id")] 
    public long BrandId { get; set; }
    [SugarColumn(ColumnName="org_id")] 
    public long OrgId { get; set; }
    /// <summary>
    /// Desc: 以下店铺信息为加速统计，冗余从onl_shop_data网关表冗余过来，查询者请注意，如果要查对应信息请以此表为准
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }
    [SugarColumn(ColumnName="shop_name")] 
    public string ShopName { get; set; }
    [SugarColumn(ColumnName="business_date")] 
    public DateTime BusinessDate { get; set; }
    [SugarColumn(ColumnName="order_id")] 
    public long OrderId { get; set; }
    /// <summary>
    /// The fee is linked by both ConsumptionId and OrderId, so queries can reach it from either the
    /// consumption or the order.
    /// </summary>
    [SugarColumn(ColumnName="consumption_id")] 
    public long ConsumptionId { get; set; }
    /// <summary>
    /// Desc: 消费单流水号,格式为SN+yyyyMMDD+6位序列号（每个门店每天独立从1开始）
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }
    [SugarColumn(ColumnName="fee_config_id")] 
    public long FeeConfigId { get; set; }
    [SugarColumn(ColumnName="fee_type")] 
    public int FeeType { get; set; }
    [SugarColumn(ColumnName="fee_type_name")] 
    public string FeeTypeName { get; set; }
    /// <summary>
    /// FeeRule is stored as plain text; this class neither parses nor checks it.
    /// </summary>
    [SugarColumn(ColumnName="fee_rule")] 
    public string FeeRule { get; set; }
    [SugarColumn(ColumnName="service_fee_type")]
    public int ServiceFeeType { get; set; }
    /// <summary>
    /// TimeFeeExtra is a raw string column and starts null, with no default from the constructor.
    /// </summary>
    [SugarColumn(ColumnName="time_fee_extra")] 
    public string TimeFeeExtra { get; set; }
    [SugarColumn(ColumnName="is_prepare_amount_refund")] 
    public int IsPrepareAmountRefund { get; set; }
    [SugarColumn(ColumnName="is_changed_amount")] 
    public int IsChangedAmount { get; set; }
    /// <summary>
    /// Desc: 操作改价用户ID
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="change_amount_staff_id")]
    public long ChangeAmountStaffId { get; set; }
    [SugarColumn(ColumnName="change_amount_staff_name")]
    public string ChangeAmountStaffName { get; set; }
    /// <summary>
    /// The fee amounts are decimal, which keeps money values exact with no binary rounding.
    /// </summary>
    [SugarColumn(ColumnName="origin_amount")] 
    public decimal OriginAmount { get; set; }
    [SugarColumn(ColumnName="promo_amount")] 
    public decimal PromoAmount { get; set; }
    [SugarColumn(ColumnName="pay_promo_amount")] 
    public decimal PayPromoAmount { get; set; }
    [SugarColumn(ColumnName="other_income_promo_amount")] 
    public decimal OtherIncomePromoAmount { get; set; }
    [SugarColumn(ColumnName="actual_amount")] 
    public decimal ActualAmount { get; set; }
    [SugarColumn(ColumnName="total_promo_amount")] 
    public decimal TotalPromoAmount { get; set; }
    [SugarColumn(ColumnName="income_amount")] 
    public decimal IncomeAmount { get; set; }
    /// <summary>
    /// 实际打印次数
    /// </summary>
    [SugarColumn(ColumnName="print_count")] 
    public int PrintCount { get; set; }
    /// <summary>
    /// PromoExtra and BizExtra are raw strings; nothing here reads or writes their content.
    /// </summary>
    [SugarColumn(ColumnName="promo_extra")] 
    public string PromoExtra { get; set; }
    [SugarColumn(ColumnName="biz_extra")] 
    public string BizExtra { get; set; }
    [SugarColumn(ColumnName="status_code")] 
    public int StatusCode { get; set; }
    [SugarColumn(ColumnName="created_by")] 
    public long CreatedBy { get; set; }
    [SugarColumn(ColumnName="created_name")] 
    public string CreatedName { get; set; }
    /// <summary>
    /// CreatedOn and ModifiedOn are non-nullable DateTime values, so an unset value is
    /// DateTime.MinValue and not null.
    /// </summary>
    [SugarColumn(ColumnName="created_on")] 
    public DateTime CreatedOn { get; set; }
    [SugarColumn(ColumnName="modified_on")] 
    public DateTime ModifiedOn { get; set; }
    [SugarColumn(ColumnName="is_test")] 
    public int IsTest { get; set; }
  
  }
}
