using SqlSugar;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using System;
using MessagePack;

namespace DALLALIN.RMS.Models.Entitys
{
  /// <summary>
  /// One ordered dish line stored in pos_order_dish. Besides the mapped columns, it holds the
  /// DishExtra JSON and a cached parsed view of it, DishConfig, which is not a column.
  /// </summary>
  [SugarTable("pos_order_dish")]
  public class PosOrderDishInfo:Model
  {

    /// <summary>
    /// Only the strings listed here start as empty. Every other string property starts as null, so
    /// code that reads or saves a fresh instance must allow null for those columns.
    /// </summary>
    public PosOrderDishInfo()
    {
      // Shop code and name are copied onto each dish row so reports can group by shop without a
      // join.
      ShopCode=string.Empty;
      ShopName=string.Empty;
      ConsumptionSerialNumber=string.Empty;
      TableName=string.Empty;
      ItemSerial=string.Empty;
      ItemName=string.Empty;
      // DishExtra must start as a string, not null. An empty string lets DishConfig fall back to a
      // fresh default object, while a null would reach JsonConvert as a null argument.
      DishExtra=string.Empty;
      ItemSerial=string.Empty;
      SpecName=string.Empty;
      IncomeSubjectName=string.Empty;
      DepartmentName=string.Empty;
      ItemTypeName=string.Empty;
      WaiterName=string.Empty;
      PackageName=string.Empty;
      PackageGroupName=string.Empty;
      MultiName=string.Empty;
      MultiPart=string.Empty;
      ReturnReason=string.Empty;
      ReturnAuthName=string.Empty;
      // ThirdDishExtra, BusinessExtra and PromoExtra are free-form JSON text. Starting them empty
      // keeps them distinct from a column that was never loaded.
      ThirdDishExtra=string.Empty;
      BusinessExtra=string.Empty;
      CreatedName=string.Empty;
      TerminalName=string.Empty;
      ReturnStaffName=string.Empty;
      PromoExtra=string.Empty;

    }


    ///<summary>
    /// id
    ///</summary>
    [SugarColumn(IsPrimaryKey = true,ColumnName="id")] 
    public long Id { get; set; }
    /// <summary>
    /// brand_id
    /// </summary>
    [SugarColumn(ColumnName="brand_id")] 
    public long BrandId { get; set; }
    /// <summary>
    /// shop_id
    /// </summary>
    [SugarColumn(ColumnName="org_id")] 
    public long OrgId { get; set; }
    /// <summary>
    /// Desc: 以下店铺信息为加速统计，冗余从onl_shop_data网关表冗余过来，查询者请注意，如果要查对应信息请以此表为准
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }
        /// <summary>
  /// shop_name
  /// </summary>							
  [SugarColumn(ColumnName="shop_name")]      
  public string ShopName {get;set;}  
    /// <summary>
    /// business_date
    /// </summary>
    [SugarColumn(ColumnName="business_date")] 
    public DateTime BusinessDate { get; set; }
    /// <summary>
    /// Desc: 以下为consumption_order_sign号冗余字段 同网关表相关冗余字段
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }
    /// <summary>
    /// consumption_id
    /// </summary>
    [SugarColumn(ColumnName="consumption_id")] 
    public long ConsumptionId { get; set; }
    /// <summary>
    /// order_id
    /// </summary>
    [SugarColumn(ColumnName="order_id")] 
    public long OrderId { get; set; }
    /// <summary>
    /// table_id
    /// </summary>
    [SugarColumn(ColumnName="table_id")] 
    public long TableId { get; set; }
        /// <summary>
  /// table_name
  /// </summary>							
  [SugarColumn(ColumnName="table_name")]      
  public string TableName {get;set;}  
    /// <summary>
    /// order_log_id
    /// </summary>
    [SugarColumn(ColumnName="order_log_id")] 
    public long OrderLogId { get; set; }
    /// <summary>
    /// Desc: 订单属性id,如：堂吃，就餐模式，VIP，大厅，包间，am，下午茶，正餐，下午茶（午餐，晚餐）等,取值参考enum_order_property_
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName = "order_property")]
    public int OrderProperty { get; set; }
    /// <summary>
    /// item_type
    /// </summary>
    [SugarColumn(ColumnName="item_type")] 
    public int ItemType { get; set; }
    /// <summary>
    /// item_id
    /// </summary>
    [SugarColumn(ColumnName="item_id")] 
    public long ItemId { get; set; }
        /// <summary>
  /// item_name
  /// </summary>							
  [SugarColumn(ColumnName="item_name")]      
  public string ItemName {get;set;}  
    /// <summary>
    /// main_item_id
    /// </summary>
    [SugarColumn(ColumnName="main_item_id")] 
    public long MainItemId { get; set; }
        /// <summary>
  /// main_item_name
  /// </summary>							
  [SugarColumn(ColumnName="main_item_name")]      
  public string MainItemName {get;set;}  
        /// <summary>
  /// big_item_type_name
  /// </summary>							
  [SugarColumn(ColumnName="big_item_type_name")]      
  public string BigItemTypeName {get;set;}  
    /// <summary>
    /// big_item_type_id
    /// </summary>
    [SugarColumn(ColumnName="big_item_type_id")] 
    public long BigItemTypeId { get; set; }
    /// <summary>
    /// item_type_id
    /// </summary>
    [SugarColumn(ColumnName="item_type_id")] 
    public long ItemTypeId { get; set; }
        /// <summary>
  /// item_type_name
  /// </summary>							
  [SugarColumn(ColumnName="item_type_name")]      
  public string ItemTypeName {get;set;}  
        /// <summary>
  /// item_type_extra
  /// </summary>							
  [SugarColumn(ColumnName="item_type_extra")]      
  public string ItemTypeExtra {get;set;}  
    /// <summary>
    /// request_id
    /// </summary>
    [SugarColumn(ColumnName="request_id")] 
    public long RequestId { get; set; }
    /// <summary>
    /// request_type_id
    /// </summary>
    [SugarColumn(ColumnName="request_type_id")] 
    public long RequestTypeId { get; set; }
    /// <summary>
    /// request_price_type
    /// </summary>
    [SugarColumn(ColumnName="request_price_type")] 
    public int RequestPriceType { get; set; }
        /// <summary>
  /// u_id
  /// </summary>							
  [SugarColumn(ColumnName="u_id")]      
  public string UId {get;set;}  
        /// <summary>
  /// Desc: 自用标志，用于组、班之间的分组标识
  /// Default:
  /// Nullable:False
  /// </summary>		
  [SugarColumn(ColumnName="group_uni_flag")]
  public string GroupUniFlag {get;set;}  
        /// <summary>
  /// snack_take_number
  /// </summary>							
  [SugarColumn(ColumnName="snack_take_number")]      
  public string SnackTakeNumber {get;set;}  
    /// <summary>
    /// item_num
    /// </summary>
    [SugarColumn(ColumnName="item_num")] 
    public decimal ItemNum { get; set; }
    /// <summary>
    /// multiple_num
    /// </summary>
    [SugarColumn(ColumnName="multiple_num")] 
    public decimal MultipleNum { get; set; }
    /// <summary>
    /// banquet_num
    /// </summary>
    [SugarColumn(ColumnName="banquet_num")] 
    public int BanquetNum { get; set; }
        /// <summary>
  /// item_serial
  /// </summary>							
  [SugarColumn(ColumnName="item_serial")]      
  public string ItemSerial {get;set;}  
        /// <summary>
  /// 非业务相关的额外信息，因为权限模式下会影响EXT中的配置，建议 DallalinDishConfig，INfo对象方式来进行设定
  /// </summary>
  [SugarColumn(ColumnName="dish_extra")]
  public string DishExtra {get;set;} 
  /// <summary>
  /// DishConfig is excluded from the table mapping, from MessagePack and from both JSON
  /// serializers. Only the DishExtra string is stored or sent, so any change made through
  /// DishConfig is lost unless RefreshDishConfig writes it back first.
  /// </summary>
  [SugarColumn(IsIgnore = true)]
  [IgnoreMember]
  [JsonIgnore]
  [System.Text.Json.Serialization.JsonIgnore]
  public OrderDishExtraConfig DishConfig 
  {
    // The getter parses DishExtra on first access and reuses the result afterwards. Later
    // assignments to DishExtra are not seen until RefreshDishConfig clears the cache.
    get
    {
      // The cache is tested for null rather than by a flag. When DishExtra parses to null, a
      // default object is stored on the next line, so parsing happens only once.
      if(_dishConfig is null)
      {
        // Malformed JSON in DishExtra makes this throw from inside a property getter, so any read
        // of DishConfig can fail on bad stored data.
        _dishConfig = JsonConvert.DeserializeObject<OrderDishExtraConfig>(DishExtra);
      }
      // An empty DishExtra, or the text "null", deserializes to null. In that case a new default
      // config is cached and returned, so callers never receive null from DishConfig.
      return _dishConfig??= new OrderDishExtraConfig();
    }
  }
  /// <summary>
  /// null! only silences the nullable warning. The field really is null until DishConfig is first
  /// read, and again after every RefreshDishConfig.
  /// </summary>
  private OrderDishExtraConfig _dishConfig = null!;
  /// <summary>
  /// Writes the current DishConfig back into DishExtra as JSON, then drops the cache so the next
  /// read parses the stored text again. Call this after editing DishConfig and before saving the
  /// row; otherwise the edits never reach the column.
  /// </summary>
  public void RefreshDishConfig()
  {
    // Reading DishConfig here parses DishExtra first if nothing is cached yet. When nothing was
    // edited, the call still rewrites DishExtra in the serializer's normalized form; for example,
    // an empty DishExtra becomes the JSON of a default config.
    DishExtra = JsonConvert.SerializeObject(this.DishConfig);
    // Clearing after the write keeps the cache and DishExtra from drifting apart. The next reader
    // gets an object built from exactly the text that will be saved.
    _dishConfig = null!;
  }

        /// <summary>
  /// item_alias
  /// </summary>							
  [SugarColumn(ColumnName="item_alias")]      
  public string ItemAlias {get;set;}  
    /// <summary>
    /// spec_id
    /// </summary>
    [SugarColumn(ColumnName="spec_id")] 
    public long SpecId { get; set; }
        /// <summary>
  /// spec_name
  /// </summary>							
  [SugarColumn(ColumnName="spec_name")]      
  public string SpecName {get;set;}  
    /// <summary>
    /// Desc: 点单单位
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="order_unit_id")]
    public long OrderUnitId { get; set; }
        /// <summary>
  /// order_unit_name
  /// </summary>							
  [SugarColumn(ColumnName="order_unit_name")]      
  public string OrderUnitName {get;set;}  
    /// <summary>
    /// order_unit_num
    /// </summary>
    [SugarColumn(ColumnName="order_unit_num")] 
    public decimal OrderUnitNum { get; set; }
    /// <summary>
    /// 计量单位 Id
    /// </summary>
    [SugarColumn(ColumnName="unit_id")] 
    public long UnitId { get; set; }
        /// <summary>
  /// unit_name
  /// </summary>							
  [SugarColumn(ColumnName="unit_name")]      
  public string UnitName {get;set;}  
    /// <summary>
    /// unit_weight_rate
    /// </summary>
    [SugarColumn(ColumnName="unit_weight_rate")] 
    public decimal UnitWeightRate { get; set; }
    /// <summary>
    /// tax_rate
    /// </summary>
    [SugarColumn(ColumnName="tax_rate")] 
    public decimal TaxRate { get; set; }
    /// <summary>
    /// income_subject_id
    /// </summary>
    [SugarColumn(ColumnName="income_subject_id")] 
    public long IncomeSubjectId { get; set; }
        /// <summary>
  /// income_subject_name
  /// </summary>							
  [SugarColumn(ColumnName="income_subject_name")]      
  public string IncomeSubjectName {get;set;}  
    /// <summary>
    /// department_id
    /// </summary>
    [SugarColumn(ColumnName="department_id")] 
    public long DepartmentId { get; set; }
        /// <summary>
  /// department_name
  /// </summary>							
  [SugarColumn(ColumnName="department_name")]      
  public string DepartmentName {get;set;}  
    /// <summary>
    /// waiter_id
    /// </summary>
    [SugarColumn(ColumnName="waiter_id")] 
    public long WaiterId { get; set; }
        /// <summary>
  /// waiter_name
  /// </summary>							
  [SugarColumn(ColumnName="waiter_name")]      
  public string WaiterName {get;set;}  
    /// <summary>
    /// is_take_out
    /// </summary>
    [SugarColumn(ColumnName="is_take_out")] 
    public int IsTakeOut { get; set; }
    /// <summary>
    /// is_must
    /// </summary>
    [SugarColumn(ColumnName="is_must")] 
    public int IsMust { get; set; }
    /// <summary>
    /// must_num_type
    /// </summary>
    [SugarColumn(ColumnName="must_num_type")] 
    public int MustNumType { get; set; }
    /// <summary>
    /// is_temp
    /// </summary>
    [SugarColumn(ColumnName="is_temp")] 
    public int IsTemp { get; set; }
    /// <summary>
    /// is_change_price
    /// </summary>
    [SugarColumn(ColumnName="is_change_price")] 
    public int IsChangePrice { get; set; }
    /// <summary>
    /// is_change_name
    /// </summary>
    [SugarColumn(ColumnName="is_change_name")] 
    public int IsChangeName { get; set; }
    /// <summary>
    /// is_discount
    /// </summary>
    [SugarColumn(ColumnName="is_discount")] 
    public int IsDiscount { get; set; }
    /// <summary>
    /// is_customer
    /// </summary>
    [SugarColumn(ColumnName="is_customer")] 
    public int IsCustomer { get; set; }
    /// <summary>
    /// is_feeding
    /// </summary>
    [SugarColumn(ColumnName="is_feeding")] 
    public int IsFeeding { get; set; }
    /// <summary>
    /// order_batch
    /// </summary>
    [SugarColumn(ColumnName="order_batch")] 
    public int OrderBatch { get; set; }
    /// <summary>
    /// 最后提醒时间
    /// </summary>
    [SugarColumn(ColumnName="last_remind_time")] 
    public DateTime LastRemindTime { get; set; }
    /// <summary>
    /// 提醒次数
    /// </summary>
    [SugarColumn(ColumnName="remind_count")] 
    public int RemindCount { get; set; }
    /// <summary>
    /// 最后催菜时间
    /// </summary>
    [SugarColumn(ColumnName="last_urgent_remind_time")] 
    public DateTime LastUrgentRemindTime { get; set; }
    /// <summary>
    /// 催菜次数
    /// </summary>
    [SugarColumn(ColumnName="urgent_remind_count")] 
    public int UrgentRemindCount { get; set; }
    /// <summary>
    /// is_call_up
    /// </summary>
    [SugarColumn(ColumnName="is_call_up")] 
    public int IsCallUp { get; set; }
    /// <summary>
    /// 呼叫菜品出餐时间
    /// </summary>
    [SugarColumn(ColumnName="call_up_time")] 
    public DateTime CallUpTime { get; set; }
    /// <summary>
    /// cross_status
    /// </summary>
    [SugarColumn(ColumnName="cross_status")] 
    public int CrossStatus { get; set; }
    /// <summary>
    /// 是否划菜状态
    /// </summary>
    [SugarColumn(ColumnName="is_crossed")] 
    public int IsCrossed { get; set; }
        /// <summary>
  /// 划菜员工名称
  /// </summary>							
  [SugarColumn(ColumnName="crossed_staff_name")]      
  public string CrossedStaffName {get;set;}  
    /// <summary>
    /// 划菜员工id
    /// </summary>
    [SugarColumn(ColumnName="crossed_staff_id")] 
    public long CrossedStaffId { get; set; }
    /// <summary>
    /// 划菜时间
    /// </summary>
    [SugarColumn(ColumnName="crossed_time")] 
    public DateTime CrossedTime { get; set; }
    /// <summary>
    /// estimated_costs
    /// </summary>
    [SugarColumn(ColumnName="estimated_costs")] 
    public decimal EstimatedCosts { get; set; }
    /// <summary>
    /// profit_amount
    /// </summary>
    [SugarColumn(ColumnName="profit_amount")] 
    public decimal ProfitAmount { get; set; }
    /// <summary>
    /// is_after_resettle
    /// </summary>
    [SugarColumn(ColumnName="is_after_resettle")] 
    public int IsAfterResettle { get; set; }
    /// <summary>
    /// cohere_flag
    /// </summary>
    [SugarColumn(ColumnName="cohere_flag")] 
    public int CohereFlag { get; set; }
    /// <summary>
    /// dish_property
    /// </summary>
    [SugarColumn(ColumnName="dish_property")] 
    public int DishProperty { get; set; }
    /// <summary>
    /// packge_fixed_num
    /// </summary>
    [SugarColumn(ColumnName="packge_fixed_num")] 
    public decimal PackgeFixedNum { get; set; }
        /// <summary>
  /// package_name
  /// </summary>							
  [SugarColumn(ColumnName="package_name")]      
  public string PackageName {get;set;}  
    /// <summary>
    /// Desc: 套餐组 Id
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="package_group_id")]
    public long PackageGroupId { get; set; }
        /// <summary>
  /// package_group_name
  /// </summary>							
  [SugarColumn(ColumnName="package_group_name")]      
  public string PackageGroupName {get;set;}  
    /// <summary>
    /// package_id
    /// </summary>
    [SugarColumn(ColumnName="package_id")] 
    public long PackageId { get; set; }
    /// <summary>
    /// Desc: 套餐子品 Id
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="package_replace_id")]
    public long PackageReplaceId { get; set; }
    /// <summary>
    /// package_add_price
    /// </summary>
    [SugarColumn(ColumnName="package_add_price")] 
    public decimal PackageAddPrice { get; set; }
    /// <summary>
    /// package_type
    /// </summary>
    [SugarColumn(ColumnName="package_type")] 
    public int PackageType { get; set; }
    /// <summary>
    /// package_flag
    /// </summary>
    [SugarColumn(ColumnName="package_flag")] 
    public int PackageFlag { get; set; }
    /// <summary>
    /// multi_flag
    /// </summary>
    [SugarColumn(ColumnName="multi_flag")] 
    public int MultiFlag { get; set; }
    /// <summary>
    /// multi_name
    /// </summary>
    [SugarColumn(ColumnName="multi_name")] 
    public string MultiName { get; set; }
    /// <summary>
    /// multi_part
    /// </summary>
    [SugarColumn(ColumnName="multi_part")] 
    public string MultiPart { get; set; }
    /// <summary>
    /// parent_item_id
    /// </summary>
    [SugarColumn(ColumnName="parent_item_id")] 
    public long ParentItemId { get; set; }
    /// <summary>
    /// buffet_flag
    /// </summary>
    [SugarColumn(ColumnName="buffet_flag")] 
    public int BuffetFlag { get; set; }
    /// <summary>
    /// is_return
    /// </summary>
    [SugarColumn(ColumnName="is_return")] 
    public int IsReturn { get; set; }
    /// <summary>
    /// return_type
    /// </summary>
    [SugarColumn(ColumnName="return_type")] 
    public int ReturnType { get; set; }
    /// <summary>
    /// return_time
    /// </summary>
    [SugarColumn(ColumnName="return_time")] 
    public DateTime ReturnTime { get; set; }
    /// <summary>
    /// return_reason_id
    /// </summary>
    [SugarColumn(ColumnName="return_reason_id")] 
    public long ReturnReasonId { get; set; }
        /// <summary>
  /// return_reason
  /// </summary>							
  [SugarColumn(ColumnName="return_reason")]      
  public string ReturnReason {get;set;}  
    /// <summary>
    /// return_staff_id
    /// </summary>
    [SugarColumn(ColumnName="return_staff_id")] 
    public long ReturnStaffId { get; set; }
        /// <summary>
  /// return_staff_name
  /// </summary>							
  [SugarColumn(ColumnName="return_staff_name")]      
  public string ReturnStaffName {get;set;}  
    /// <summary>
    /// return_auth_id
    /// </summary>
    [SugarColumn(ColumnName="return_auth_id")] 
    public long ReturnAuthId { get; set; }
        /// <summary>
  /// return_auth_name
  /// </summary>							
  [SugarColumn(ColumnName="return_auth_name")]      
  public string ReturnAuthName {get;set;}  
    /// <summary>
    /// return_loss_material
    /// </summary>
    [SugarColumn(ColumnName="return_loss_material")] 
    public int ReturnLossMaterial { get; set; }
    /// <summary>
    /// confirm_weight_status
    /// </summary>
    [SugarColumn(ColumnName="confirm_weight_status")] 
    public int ConfirmWeightStatus { get; set; }
    /// <summary>
    /// sort_index
    /// </summary>
    [SugarColumn(ColumnName="sort_index")] 
    public int SortIndex { get; set; }
    /// <summary>
    /// free_type
    /// </summary>
    [SugarColumn(ColumnName="free_type")] 
    public int FreeType { get; set; }
    /// <summary>
    /// Desc: 折扣 
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="discount")]
    public decimal Discount { get; set; }
    /// <summary>
    /// 菜品单价 
    /// </summary>
    [SugarColumn(ColumnName="item_origin_price")] 
    public decimal ItemOriginPrice { get; set; }
    /// <summary>
    /// 菜品原价金额(实际点菜金额)
    /// </summary>
    [SugarColumn(ColumnName="item_origin_amount")] 
    public decimal ItemOriginAmount { get; set; }
    /// <summary>
    /// item_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="item_promo_amount")] 
    public decimal ItemPromoAmount { get; set; }
    /// <summary>
    /// 应收金额
    /// </summary>
    [SugarColumn(ColumnName="item_actual_amount")] 
    public decimal ItemActualAmount { get; set; }
    /// <summary>
    /// item_pay_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="item_pay_promo_amount")] 
    public decimal ItemPayPromoAmount { get; set; }
    /// <summary>
    /// item_total_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="item_total_promo_amount")] 
    public decimal ItemTotalPromoAmount { get; set; }
    /// <summary>
    /// other_income_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="other_income_promo_amount")] 
    public decimal OtherIncomePromoAmount { get; set; }
    /// <summary>
    /// item_income_amount
    /// </summary>
    [SugarColumn(ColumnName="item_income_amount")] 
    public decimal ItemIncomeAmount { get; set; }
    /// <summary>
    /// total_other_income_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="total_other_income_promo_amount")] 
    public decimal TotalOtherIncomePromoAmount { get; set; }
    /// <summary>
    /// total_origin_amount
    /// </summary>
    [SugarColumn(ColumnName="total_origin_amount")] 
    public decimal TotalOriginAmount { get; set; }
    /// <summary>
    /// total_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="total_promo_amount")] 
    public decimal TotalPromoAmount { get; set; }
    /// <summary>
    /// total_other_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="total_other_promo_amount")] 
    public decimal TotalOtherPromoAmount { get; set; }
    /// <summary>
    /// total_sum_promo_amount
    /// </summary>
    [SugarColumn(ColumnName="total_sum_promo_amount")] 
    public decimal TotalSumPromoAmount { get; set; }
    /// <summary>
    /// total_actual_amount
    /// </summary>
    [SugarColumn(ColumnName="total_actual_amount")] 
    public decimal TotalActualAmount { get; set; }
    /// <summary>
    /// total_income_amount
    /// </summary>
    [SugarColumn(ColumnName="total_income_amount")] 
    public decimal TotalIncomeAmount { get; set; }
        /// <summary>
  /// promo_extra
  /// </summary>							
  [SugarColumn(ColumnName="promo_extra")]      
  public string PromoExtra {get;set;}  
    /// <summary>
    /// service_income_amount
    /// </summary>
    [SugarColumn(ColumnName="service_income_amount")] 
    public decimal ServiceIncomeAmount { get; set; }
    /// <summary>
    /// subitem_service_income_amount
    /// </summary>
    [SugarColumn(ColumnName="subitem_service_income_amount")] 
    public decimal SubitemServiceIncomeAmount { get; set; }
    /// <summary>
    /// feeding_origin_amount
    /// </summary>
    [SugarColumn(ColumnName="feeding_origin_amount")] 
    public decimal FeedingOriginAmount { get; set; }
    /// <summary>
    /// box_origin_amount
    /// </summary>
    [SugarColumn(ColumnName="box_origin_amount")] 
    public decimal BoxOriginAmount { get; set; }
    /// <summary>
    /// cook_origin_amount
    /// </summary>
    [SugarColumn(ColumnName="cook_origin_amount")] 
    public decimal CookOriginAmount { get; set; }
        /// <summary>
  /// feeding_amount_extra
  /// </summary>							
  [SugarColumn(ColumnName="feeding_amount_extra")]      
  public string FeedingAmountExtra {get;set;}  
        /// <summary>
  /// box_amount_extra
  /// </summary>							
  [SugarColumn(ColumnName="box_amount_extra")]      
  public string BoxAmountExtra {get;set;}  
        /// <summary>
  /// cook_amount_extra
  /// </summary>							
  [SugarColumn(ColumnName="cook_amount_extra")]      
  public string CookAmountExtra {get;set;}  
        /// <summary>
  /// sub_item_amount_extra
  /// </summary>							
  [SugarColumn(ColumnName="sub_item_amount_extra")]      
  public string SubItemAmountExtra {get;set;}  
        /// <summary>
  /// dish_must_request_extra
  /// </summary>							
  [SugarColumn(ColumnName="dish_must_request_extra")]      
  public string DishMustRequestExtra {get;set;}  
        /// <summary>
  /// change_price_extra
  /// </summary>							
  [SugarColumn(ColumnName="change_price_extra")]      
  public string ChangePriceExtra {get;set;}  
    /// <summary>
    /// ol_order_dish_id
    /// </summary>
    [SugarColumn(ColumnName="ol_order_dish_id")] 
    public long OlOrderDishId { get; set; }
    /// <summary>
    /// ol_order_id
    /// </summary>
    [SugarColumn(ColumnName="ol_order_id")] 
    public long OlOrderId { get; set; }
        /// <summary>
  /// ol_dish_extra
  /// </summary>							
  [SugarColumn(ColumnName="ol_dish_extra")]      
  public string OlDishExtra {get;set;}  
        /// <summary>
  /// ticket_out_name
  /// </summary>							
  [SugarColumn(ColumnName="ticket_out_name")]      
  public string TicketOutName {get;set;}  
    /// <summary>
    /// ticket_out_id
    /// </summary>
    [SugarColumn(ColumnName="ticket_out_id")] 
    public long TicketOutId { get; set; }
        /// <summary>
  /// Desc: 备注
  /// Default:
  /// Nullable:False
  /// </summary>		
  [SugarColumn(ColumnName="remark")]
  public string Remark {get;set;}  
        /// <summary>
  /// price_item_extra
  /// </summary>							
  [SugarColumn(ColumnName="price_item_extra")]      
  public string PriceItemExtra {get;set;}  
    /// <summary>
    /// channel_type
    /// </summary>
    [SugarColumn(ColumnName="channel_type")] 
    public int ChannelType { get; set; }
        /// <summary>
  /// third_dish_extra
  /// </summary>							
  [SugarColumn(ColumnName="third_dish_extra")]      
  public string ThirdDishExtra {get;set;}  
        /// <summary>
  /// business_extra
  /// </summary>							
  [SugarColumn(ColumnName="business_extra")]      
  public string BusinessExtra {get;set;}  
    /// <summary>
    /// is_test
    /// </summary>
    [SugarColumn(ColumnName="is_test")] 
    public int IsTest { get; set; }
    /// <summary>
    /// Desc: 状态(字典配置)
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="status_code")]
    public int StatusCode { get; set; }
    /// <summary>
    /// 创建人Id
    /// </summary>
    [SugarColumn(ColumnName="created_by")] 
    public long CreatedBy { get; set; }
        /// <summary>
  /// created_name
  /// </summary>							
  [SugarColumn(ColumnName="created_name")]      
  public string CreatedName {get;set;}  
    /// <summary>
    /// Desc: 创建时间
    /// Default:
    /// Nullable:False
    /// </summary>		
    [SugarColumn(ColumnName="created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// modified_on
    /// </summary>
    [SugarColumn(ColumnName="modified_on")] 
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// terminal_id
    /// </summary>
    [SugarColumn(ColumnName="terminal_id")] 
    public long TerminalId { get; set; }
        /// <summary>
  /// terminal_name
  /// </summary>							
  [SugarColumn(ColumnName="terminal_name")]      
  public string TerminalName {get;set;}  
    /// <summary>
    /// 下单人id
    /// </summary>
    [SugarColumn(ColumnName="order_terminal_id")] 
    public long OrderTerminalId { get; set; }
        /// <summary>
  /// 下单人name
  /// </summary>							
  [SugarColumn(ColumnName="order_terminal_name")]      
  public string OrderTerminalName {get;set;}  
    /// <summary>
    /// 下单员工id
    /// </summary>
    [SugarColumn(ColumnName="order_staff_id")] 
    public long OrderStaffId { get; set; }
        /// <summary>
  /// 下单员工 name
  /// </summary>							
  [SugarColumn(ColumnName="order_staff_name")]      
  public string OrderStaffName {get;set;}  
    /// <summary>
    /// 下单时间,对应原消费表中的实际时间
    /// </summary>
    [SugarColumn(ColumnName="order_date")] 
    public DateTime OrderDate { get; set; }
    /// <summary>
    /// is_urgent
    /// </summary>
    [SugarColumn(ColumnName="is_urgent")] 
    public int IsUrgent { get; set; }
  
  }
  /// <summary>
  /// 促销方案描述信息
  /// </summary>
  public class PromotionDescInfo
  {

    /// <summary>
    /// Holds only the promotion strategy id and the promotion type. It has no table attribute, so
    /// it is not mapped to a table in the shown code.
    /// </summary>
    public PromotionDescInfo()
    {
    }

    /// <summary>
    /// Zero is the default when no strategy has been set.
    /// </summary>
    public long PromotionStrategyId { get; set; }
    /// <summary>
    /// Stored as a plain int. Its meaning depends on how callers interpret the promotion type
    /// value.
    /// </summary>
    public int PromotionType { get; set; }

  }
}
