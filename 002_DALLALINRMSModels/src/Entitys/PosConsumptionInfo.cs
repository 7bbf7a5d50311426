using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///     门店账单表
/// </summary>
[SugarTable("pos_consumption")]
public class PosConsumptionInfo : Model
{
    /// <summary>
    ///     Id
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    ///     云账单Id
    /// </summary>
    [SugarColumn(ColumnName = "cloud_consumption_id")]
    public long CloudConsumptionId { get; set; }

    /// <summary>
    ///     品牌Id
    /// </summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }

    /// <summary>
    ///     门店Id
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    ///     门店编码
    /// </summary>
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }

    /// <summary>
    ///     门店名称
    /// </summary>
    [SugarColumn(ColumnName = "shop_name")]
    public string ShopName { get; set; }

    /// <summary>
    ///     账单状态
    /// </summary>
    [SugarColumn(ColumnName = "consumption_status")]
    public int ConsumptionStatus { get; set; }

    /// <summary>
    ///     当为合并账单时，该账单的主账单Id
    /// </summary>
    [SugarColumn(ColumnName = "main_order_id")]
    public long MainOrderId { get; set; }

    /// <summary>
    ///     合并账单的订单数
    /// </summary>
    [SugarColumn(ColumnName = "order_num")]
    public int OrderNum { get; set; }

    /// <summary>
    ///     账单下订单Id列表，逗号分隔
    /// </summary>
    [SugarColumn(ColumnName = "order_ids")]
    public string OrderIds { get; set; }

    /// <summary>
    ///     账单流水号
    /// </summary>
    [SugarColumn(ColumnName = "serial_number")]
    public string SerialNumber { get; set; }

    /// <summary>
    ///     账单号，用于显示的账单编号
    ///     1：账单号生成规则：
    ///     2：后付全部前台账单：按流水号生成：XX（终端号）年月日(210101)+001（前台流水号）-
    ///     3：挂账：XX（终端号）年月日(210101)+001（前台流水号）-
    ///     4：作废账单：XX（终端号）年月日(210101)+001（前台流水号）-
    ///     5：预支付订单： XX（终端号）年月日(210101)+001（前台流水号）-
    ///     6：后付商品账单（按流水号生成）： h+年月日(21-01-01)+001（员工工号）
    ///     7：后付商品账单（按年月日生成）XX（终端号）年月日(210101)+001（员工工号）
    ///     7：后付服务账单：XX（终端号）年月日(210101)+001（员工工号）
    ///     8：预付服务账单：XX（终端号）年月日(210101)+001（员工工号）
    ///     9：预付商品账单（按顺序流水生成）h+年月日(21-01-01)+001（员工工号）
    /// </summary>
    [SugarColumn(ColumnName = "flow_no")]
    public string FlowNo { get; set; }

    /// <summary>
    ///     品牌通知号
    /// </summary>
    [SugarColumn(ColumnName = "brand_no")]
    public string BrandNo { get; set; }

    /// <summary>
    ///     品牌通知号类型
    /// </summary>
    [SugarColumn(ColumnName = "brand_no_type")]
    public int BrandNoType { get; set; }

    /// <summary>
    ///     快餐号
    /// </summary>
    [SugarColumn(ColumnName = "snack_take_number")]
    public string SnackTakeNumber { get; set; }

    /// <summary>
    ///     快餐表所属品牌
    /// </summary>
    [SugarColumn(ColumnName = "snack_brand")]
    public string SnackBrand { get; set; }

    /// <summary>
    ///     营业日期
    /// </summary>
    [SugarColumn(ColumnName = "business_date")]
    public DateTime BusinessDate { get; set; }

    /// <summary>
    ///     桌位Ids
    /// </summary>
    [SugarColumn(ColumnName = "table_ids")]
    public string TableIds { get; set; }

    /// <summary>
    ///     桌位名称，多桌拼接 ，
    /// </summary>
    [SugarColumn(ColumnName = "table_names")]
    public string TableNames { get; set; }

    /// <summary>
    ///     楼层Ids
    /// </summary>
    [SugarColumn(ColumnName = "floor_ids")]
    public string FloorIds { get; set; }

    /// <summary>
    ///     楼层名称
    /// </summary>
    [SugarColumn(ColumnName = "floor_names")]
    public string FloorNames { get; set; }

    /// <summary>
    ///     桌位卡号 000000
    /// </summary>
    [SugarColumn(ColumnName = "table_card_nos")]
    public string TableCardNos { get; set; }

    /// <summary>
    ///     订单来源
    /// </summary>
    [SugarColumn(ColumnName = "order_source")]
    public int OrderSource { get; set; }

    /// <summary>
    ///     渠道类型 := OrderChannelType
    /// </summary>
    [SugarColumn(ColumnName = "channel_type")]
    public int ChannelType { get; set; }

    /// <summary>
    ///     账单类型
    /// </summary>
    [SugarColumn(ColumnName = "order_type")]
    public int OrderType { get; set; }

    /// <summary>
    ///     账单性质
    ///     1:正常账单
    ///     2:转台账单
    ///     3:拆单账单 ,
    ///     4:合并账单，
    ///     5:优惠账单，
    ///     6:零售账单，
    ///     7：取消账单，
    /// </summary>
    [SugarColumn(ColumnName = "order_property")]
    public int OrderProperty { get; set; }

    /// <summary>
    ///     账单备注
    /// </summary>
    [SugarColumn(ColumnName = "remark")]
    public string Remark { get; set; }

    /// <summary>
    ///     筵席桌数
    /// </summary>
    [SugarColumn(ColumnName = "table_banquet_num")]
    public int TableBanquetNum { get; set; }

    /// <summary>
    ///     是否筵席
    /// </summary>
    [SugarColumn(ColumnName = "is_banquet")]
    public int IsBanquet { get; set; }

    /// <summary>
    ///     筵席类型Id
    /// </summary>
    [SugarColumn(ColumnName = "banquet_type")]
    public long BanquetType { get; set; }

    /// <summary>
    ///     筵席类型名称
    /// </summary>
    [SugarColumn(ColumnName = "banquet_type_name")]
    public string BanquetTypeName { get; set; }

    /// <summary>
    ///     停留人数
    /// </summary>
    [SugarColumn(ColumnName = "people_num")]
    public int PeopleNum { get; set; }

    /// <summary>
    ///     账单日期
    /// </summary>
    [SugarColumn(ColumnName = "bill_date")]
    public DateTime BillDate { get; set; }

    /// <summary>
    ///     开单时间段
    /// </summary>
    [SugarColumn(ColumnName = "create_point_time")]
    public int CreatePointTime { get; set; }

    /// <summary>
    ///     结账时间段
    /// </summary>
    [SugarColumn(ColumnName = "checkout_point_time")]
    public int CheckoutPointTime { get; set; }

    /// <summary>
    ///     结账员工Id
    /// </summary>
    [SugarColumn(ColumnName = "checkout_staff_id")]
    public long CheckoutStaffId { get; set; }

    /// <summary>
    ///     结账员工
    /// </summary>
    [SugarColumn(ColumnName = "checkout_staff_name")]
    public string CheckoutStaffName { get; set; }

    /// <summary>
    ///     结账营业日期
    /// </summary>
    [SugarColumn(ColumnName = "checkout_business_date")]
    public DateTime CheckoutBusinessDate { get; set; }

    /// <summary>
    ///     此次结账员工Id
    /// </summary>
    [SugarColumn(ColumnName = "last_checkout_staff_id")]
    public long LastCheckoutStaffId { get; set; }

    /// <summary>
    ///     此次结账员工
    /// </summary>
    [SugarColumn(ColumnName = "last_checkout_staff_name")]
    public string LastCheckoutStaffName { get; set; }

    /// <summary>
    ///     营业时段Id
    /// </summary>
    [SugarColumn(ColumnName = "business_timespan_id")]
    public long BusinessTimespanId { get; set; }

    /// <summary>
    ///     营业时段
    /// </summary>
    [SugarColumn(ColumnName = "business_timespan_name")]
    public string BusinessTimespanName { get; set; }

    /// <summary>
    ///     结账营业时段
    /// </summary>
    [SugarColumn(ColumnName = "checkout_business_timespan_name")]
    public string CheckoutBusinessTimespanName { get; set; }

    /// <summary>
    ///     计时标识
    /// </summary>
    [SugarColumn(ColumnName = "has_timer_charge")]
    public int HasTimerCharge { get; set; }

    /// <summary>
    ///     开始时间
    /// </summary>
    [SugarColumn(ColumnName = "begin_time")]
    public DateTime BeginTime { get; set; }

    /// <summary>
    ///     结束时间
    /// </summary>
    [SugarColumn(ColumnName = "end_time")]
    public DateTime EndTime { get; set; }

    /// <summary>
    ///     总时间
    /// </summary>
    [SugarColumn(ColumnName = "total_minutes")]
    public int TotalMinutes { get; set; }

    /// <summary>
    ///     异常
    ///     TC：转台菜金额为0，ZC：转菜菜金额为0, ZK：折扣菜      GJ：挂菜， ZC：转菜  MCW：沽清外卖 MCY:沽清院内、外卖
    /// </summary>
    [SugarColumn(ColumnName = "exception_flag")]
    public string ExceptionFlag { get; set; }

    /// <summary>
    ///     会员标识
    /// </summary>
    [SugarColumn(ColumnName = "member_id")]
    public long MemberId { get; set; }

    /// <summary>
    ///     会员卡Id
    /// </summary>
    [SugarColumn(ColumnName = "card_id")]
    public long CardId { get; set; }

    /// <summary>
    ///     会员卡类型Id
    /// </summary>
    [SugarColumn(ColumnName = "card_type_id")]
    public long CardTypeId { get; set; }

    /// <summary>
    ///     会员卡类型
    /// </summary>
    [SugarColumn(ColumnName = "card_type_name")]
    public string CardTypeName { get; set; }

    /// <summary>
    ///     会员等级Id
    /// </summary>
    [SugarColumn(ColumnName = "level_id")]
    public long LevelId { get; set; }

    /// <summary>
    ///     会员等级
    /// </summary>
    [SugarColumn(ColumnName = "level_name")]
    public string LevelName { get; set; }

    /// <summary>
    ///     会员名称
    /// </summary>
    [SugarColumn(ColumnName = "member_name")]
    public string MemberName { get; set; }

    /// <summary>
    ///     会员卡号
    /// </summary>
    [SugarColumn(ColumnName = "card_no")]
    public string CardNo { get; set; }

    /// <summary>
    ///     会员手机号
    /// </summary>
    [SugarColumn(ColumnName = "member_mobile")]
    public string MemberMobile { get; set; }

    /// <summary>
    ///     权益卡Id
    /// </summary>
    [SugarColumn(ColumnName = "equities_card_id")]
    public long EquitiesCardId { get; set; }

    /// <summary>
    ///     权益卡名称
    /// </summary>
    [SugarColumn(ColumnName = "equities_card_name")]
    public string EquitiesCardName { get; set; }

    /// <summary>
    ///     权益卡应用信息
    /// </summary>
    [SugarColumn(ColumnName = "card_extra")]
    public string CardExtra { get; set; }

    /// <summary>
    ///     积分
    /// </summary>
    [SugarColumn(ColumnName = "score")]
    public decimal Score { get; set; }

    /// <summary>
    ///     积分追踪编号
    /// </summary>
    [SugarColumn(ColumnName = "score_trade_no")]
    public string ScoreTradeNo { get; set; }

    /// <summary>
    ///     允许使用积分
    /// </summary>
    [SugarColumn(ColumnName = "allow_score")]
    public int AllowScore { get; set; }

    /// <summary>
    ///     账单添加优惠券、储值卡产生的卡折扣计算发生变更后产生的会员卡交易数据
    /// </summary>
    [SugarColumn(ColumnName = "card_after_trade_data")]
    public string CardAfterTradeData { get; set; }

    /// <summary>
    ///     重算账单次数
    /// </summary>
    [SugarColumn(ColumnName = "resettle_count")]
    public int ResettleCount { get; set; }
    
    /// <summary>
    ///     最后一次重算账单时间
    /// </summary>
    [SugarColumn(ColumnName = "last_resettle_time")]
    public DateTime LastResettleTime { get; set; }
    
    /// <summary>
    ///     账单是否跨天重算
    /// </summary>
    [SugarColumn(ColumnName = "is_cross_day_resettle")]
    public int IsCrossDayResettle { get; set; }
    
    /// <summary>
    ///     打印预结单次数
    /// </summary>
    [SugarColumn(ColumnName = "pre_bill_count")]
    public int PreBillCount { get; set; }

   /// <summary>
   ///     打印预结成功次数
   /// </summary>
   [SugarColumn(ColumnName = "pre_bill_print_count")]
   public int PreBillPrintCount { get; set; }

   /// <summary>
    ///     最后一次打印预结人员Id
    /// </summary>
    [SugarColumn(ColumnName = "last_pre_bill_staff_id")]
    public long LastPreBillStaffId { get; set; }
    
    /// <summary>
    ///     最后一次打印预结人员
    /// </summary>
    [SugarColumn(ColumnName = "last_pre_bill_staff")]
    public string LastPreBillStaff { get; set; }
    
    /// <summary>
    ///     最后一次打印预结时间
    /// </summary>
    [SugarColumn(ColumnName = "last_pre_bill_time")]
    public DateTime LastPreBillTime { get; set; }

    /// <summary>
    ///     打印结账单次数
    /// </summary>
    [SugarColumn(ColumnName = "settle_print_count")]
    public int SettlePrintCount { get; set; }

    /// <summary>
    ///     发票标识（true：有  false：没有）
    /// </summary>
    [SugarColumn(ColumnName = "invoice_status")]
    public int InvoiceStatus { get; set; }

    /// <summary>
    ///     发票类型Id
    /// </summary>
    [SugarColumn(ColumnName = "invoice_type")]
    public int InvoiceType { get; set; }

    /// <summary>
    ///     开发票金额
    /// </summary>
    [SugarColumn(ColumnName = "invoice_money")]
    public decimal InvoiceMoney { get; set; }

    /// <summary>
    ///     发票备注
    /// </summary>
    [SugarColumn(ColumnName = "invoice_remark")]
    public string InvoiceRemark { get; set; }

    /// <summary>
    ///     发票结果
    /// </summary>
    [SugarColumn(ColumnName = "invoice_result")]
    public string InvoiceResult { get; set; }

    /// <summary>
    ///     开发票人员Id
    /// </summary>
    [SugarColumn(ColumnName = "open_invoice_staff_id")]
    public long OpenInvoiceStaffId { get; set; }

    /// <summary>
    ///     开发票人员
    /// </summary>
    [SugarColumn(ColumnName = "open_invoice_staff_name")]
    public string OpenInvoiceStaffName { get; set; }

    /// <summary>
    ///     开发票时间
    /// </summary>
    [SugarColumn(ColumnName = "open_invoice_time")]
    public DateTime OpenInvoiceTime { get; set; }

    /// <summary>
    ///     按金额备菜
    /// </summary>
    [SugarColumn(ColumnName = "prepare_amount")]
    public decimal PrepareAmount { get; set; }

    /// <summary>
    ///     赠送总金额
    /// </summary>
    [SugarColumn(ColumnName = "present_amount")]
    public decimal PresentAmount { get; set; }

    /// <summary>
    ///     退单总金额（明细离散表中菜肴分为退菜，明细离散表中赠菜分为赠送退菜，最终需要将其相加加入该字段）
    /// </summary>
    [SugarColumn(ColumnName = "return_dish_amount")]
    public decimal ReturnDishAmount { get; set; }

    /// <summary>
    ///     退账单能退到此次账单，并带有账单状态（未退账；已退账；不能退账）
    ///     当前状态 := CanConsReturnReached
    ///     1：未退账
    ///     2：已退账
    ///     3：不能退账
    /// </summary>
    [SugarColumn(ColumnName = "return_status")]
    public int ReturnStatus { get; set; }

    /// <summary>
    ///     菜肴原价合计（菜肴优惠后合计 + 当中的整单优惠）
    /// </summary>
    [SugarColumn(ColumnName = "item_origin_sale_amount")]
    public decimal ItemOriginSaleAmount { get; set; }

    /// <summary>
    ///     菜肴实际服务费合计（菜肴优惠服务费合计 + 当中的整单优惠）
    /// </summary>
    [SugarColumn(ColumnName = "item_actual_amount")]
    public decimal ItemActualAmount { get; set; }

    /// <summary>
    ///     菜品优惠合计
    /// </summary>
    [SugarColumn(ColumnName = "item_promo_amount")]
    public decimal ItemPromoAmount { get; set; }

    /// <summary>
    ///     菜肴支付优惠（可计收优惠、充值赠送、卡券）
    /// </summary>
    [SugarColumn(ColumnName = "item_pay_promo_amount")]
    public decimal ItemPayPromoAmount { get; set; }

    /// <summary>
    ///     菜肴优惠合计（菜肴优惠合计 + 菜肴支付优惠）
    /// </summary>
    [SugarColumn(ColumnName = "item_total_promo_amount")]
    public decimal ItemTotalPromoAmount { get; set; }

    /// <summary>
    ///     菜肴实收合计
    /// </summary>
    [SugarColumn(ColumnName = "item_income_amount")]
    public decimal ItemIncomeAmount { get; set; }

    /// <summary>
    ///     服务费原价合计
    /// </summary>
    [SugarColumn(ColumnName = "service_origin_amount")]
    public decimal ServiceOriginAmount { get; set; }

    /// <summary>
    ///     服务费优惠合计
    /// </summary>
    [SugarColumn(ColumnName = "service_promo_amount")]
    public decimal ServicePromoAmount { get; set; }

    /// <summary>
    ///     服务费支付优惠（可计收优惠、充值赠送、卡券）
    /// </summary>
    [SugarColumn(ColumnName = "service_pay_promo_amount")]
    public decimal ServicePayPromoAmount { get; set; }

    /// <summary>
    ///     服务费扣加合计（服务费优惠合计 + 服务费支付优惠）
    /// </summary>
    [SugarColumn(ColumnName = "service_actual_amount")]
    public decimal ServiceActualAmount { get; set; }

    /// <summary>
    ///     服务费优惠合计
    /// </summary>
    [SugarColumn(ColumnName = "service_total_promo_amount")]
    public decimal ServiceTotalPromoAmount { get; set; }

    /// <summary>
    ///     服务费实收合计
    /// </summary>
    [SugarColumn(ColumnName = "service_income_amount")]
    public decimal ServiceIncomeAmount { get; set; }

    /// <summary>
    ///     溢收折扣
    /// </summary>
    [SugarColumn(ColumnName = "overflow_income_amount")]
    public decimal OverflowIncomeAmount { get; set; }

    /// <summary>
    ///     抹零金额
    /// </summary>
    [SugarColumn(ColumnName = "auto_roundoff_amount")]
    public decimal AutoRoundoffAmount { get; set; }

    /// <summary>
    ///     餐厅账单总原价
    /// </summary>
    [SugarColumn(ColumnName = "total_origin_amount")]
    public decimal TotalOriginAmount { get; set; }

    /// <summary>
    ///     账单总实际价（不包含其他金额和支付优惠）
    /// </summary>
    [SugarColumn(ColumnName = "total_actual_amount")]
    public decimal TotalActualAmount { get; set; }

    /// <summary>
    ///     餐厅账单总优惠（会员折扣 + 整单折扣 +抹零）【不包含其它金额】
    ///     OriginAmount(原价) + ItemPromoAmount（总的优惠金额) + 其他金额 =PayAmount 实收金额
    /// </summary>
    [SugarColumn(ColumnName = "total_promo_amount_exclude_other")]
    public decimal TotalPromoAmountExcludeOther { get; set; }

    /// <summary>
    ///     餐厅账单总优惠（会员折扣 + 赠菜优惠 + 整单优惠 + 抹零）【不包含实收计收】
    ///     餐厅账单总优惠（会员折扣 + 整单折扣 + 抹零）
    ///     OriginAmount(原价) + ItemPromoAmount（总的优惠金额) + 其他金额 =PayAmount 实收金额
    /// </summary>
    [SugarColumn(ColumnName = "total_promo_amount")]
    public decimal TotalPromoAmount { get; set; }

    /// <summary>
    ///     餐厅账单实收（包含其他金额）
    /// </summary>
    [SugarColumn(ColumnName = "total_income_amount")]
    public decimal TotalIncomeAmount { get; set; }

    /// <summary>
    ///     辅助实体（原价支付-不含其他金额）
    /// </summary>
    [SugarColumn(ColumnName = "origin_pay_amount")]
    public decimal OriginPayAmount { get; set; }

    /// <summary>
    ///     服务费附加 按率 按人数（按金额的时候存储的信息）
    /// </summary>
    [SugarColumn(ColumnName = "service_fee_extra")]
    public string ServiceFeeExtra { get; set; }

    /// <summary>
    ///     是否跨天支付账单标识
    /// </summary>
    [SugarColumn(ColumnName = "is_cross_day_pay")]
    public int IsCrossDayPay { get; set; }

    /// <summary>
    ///     已支付金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_amount")]
    public decimal PaidAmount { get; set; }

    /// <summary>
    ///     已支付优惠金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_promo_amount")]
    public decimal PaidPromoAmount { get; set; }

    /// <summary>
    ///     已支付实收金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_income_amount")]
    public decimal PaidIncomeAmount { get; set; }

    /// <summary>
    ///     已支付Json详细信息
    /// </summary>
    [SugarColumn(ColumnName = "paid_desc")]
    public string PaidDesc { get; set; }

    /// <summary>
    ///     是否存在线上支付
    /// </summary>
    [SugarColumn(ColumnName = "exists_online_pay")]
    public int ExistsOnlinePay { get; set; }

    /// <summary>
    ///     脱税
    /// </summary>
    [SugarColumn(ColumnName = "original_tax_amount")]
    public decimal OriginalTaxAmount { get; set; }

    /// <summary>
    ///     纳税
    /// </summary>
    [SugarColumn(ColumnName = "final_tax_amount")]
    public decimal FinalTaxAmount { get; set; }

    /// <summary>
    ///     自提单是否通知
    /// </summary>
    [SugarColumn(ColumnName = "is_pickup_notice")]
    public int IsPickupNotice { get; set; }

    /// <summary>
    ///     线上单号（逗号分隔）
    /// </summary>
    [SugarColumn(ColumnName = "online_order_ids")]
    public string OnlineOrderIds { get; set; }

    /// <summary>
    ///     账单额外信息
    /// </summary>
    [SugarColumn(ColumnName = "business_extra")]
    public string BusinessExtra { get; set; }
    
    /// <summary>
    ///     账单作废原因
    /// </summary>
    [SugarColumn(ColumnName = "cancel_reason")]
    public string CancelReason { get; set; }

    /// <summary>
    ///     账单作废原因Id
    /// </summary>
    [SugarColumn(ColumnName = "cancel_reason_id")]
    public long CancelReasonId { get; set; }

    /// <summary>
    ///     账单作废额外信息，用于区分前台作废，后台作废
    /// </summary>
    [SugarColumn(ColumnName = "cancel_extra")]
    public string CancelExtra { get; set; }

    /// <summary>
    ///     作废时间
    /// </summary>
    [SugarColumn(ColumnName = "cancel_time")]
    public DateTime CancelTime { get; set; }

    /// <summary>
    ///     测试标识
    /// </summary>
    [SugarColumn(ColumnName = "is_test")]
    public int IsTest { get; set; }

    /// <summary>
    ///     是否对账
    /// </summary>
    [SugarColumn(ColumnName = "is_reconciliation")]
    public int IsReconciliation { get; set; }

    /// <summary>
    ///     0:正常数据，1：门店脏数据，9：云端脏数据
    ///     0:正常数据
    ///     1:脏数据
    ///     2:重复数据
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

    /// <summary>
    ///     创建人Id
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    ///     创建人名称
    /// </summary>
    [SugarColumn(ColumnName = "created_name")]
    public string CreatedName { get; set; }

    /// <summary>
    ///     创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///     修改时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    
    /// <summary>
    ///     终端Id
    /// </summary>
    [SugarColumn(ColumnName = "terminal_id")]
    public long TerminalId { get; set; }

    /// <summary>
    ///     终端号
    /// </summary>
    [SugarColumn(ColumnName = "terminal_name")]
    public string TerminalName { get; set; }
    
    /// <summary>
    ///     结账终端Id
    /// </summary>
    [SugarColumn(ColumnName = "checkout_terminal_id")]
    public long CheckoutTerminalId { get; set; }

    /// <summary>
    ///     结账终端号
    /// </summary>
    [SugarColumn(ColumnName = "checkout_terminal_name")]
    public string CheckoutTerminalName { get; set; }
    
    /// <summary>
    ///     数据锁定状态(0:正常状态 1:可修改状态 -1:永久锁定状态)
    /// </summary>
    [SugarColumn(ColumnName = "lock_status")]
    public int LockStatus { get; set; }

    /// <summary>
    ///     同步状态(0 未同步 1 本次时间戳已同步 2 上次时间戳已同步)
    /// </summary>
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }

    /// <summary>
    ///     数据版本(用于标记本地数据一致性)
    /// </summary>
    [SugarColumn(ColumnName = "data_version", IsOnlyIgnoreUpdate = true)]
    public int DataVersion { get; set; }

    /// <summary>
    ///     初始化相关数字
    /// </summary>
    public void InitAmount()
    {
        // Only these nine amounts are reset to zero. The item, service and total amounts and the
        // paid details in PaidDesc keep their values, so a caller that needs a full reset must
        // clear those separately.
        Score = 0;
        InvoiceMoney = 0;
        ReturnDishAmount = 0;
        PresentAmount = 0;
        PaidAmount = 0;
        PaidPromoAmount = 0;
        PaidIncomeAmount = 0;
        OriginalTaxAmount = 0;
        FinalTaxAmount = 0;
    }

    /// <summary>
    /// Sets string columns to empty rather than null, so code that reads or concatenates them, such
    /// as TableNames or OrderIds, does not have to check for null on a newly built bill. Not every
    /// string property is listed. BrandNo, SnackBrand, BanquetTypeName, LevelName,
    /// EquitiesCardName, InvoiceResult, CancelReason and the checkout terminal and timespan names
    /// still start as null.
    /// </summary>
    public PosConsumptionInfo()
    {
        ShopCode = string.Empty;
        ShopName = string.Empty;
        OrderIds = string.Empty;
        SerialNumber = string.Empty;
        SnackTakeNumber = string.Empty;
        TableIds = string.Empty;
        TableNames = string.Empty;
        FloorIds = string.Empty;
        FloorNames = string.Empty;
        TableCardNos = string.Empty;
        Remark = string.Empty;
        CheckoutStaffName = string.Empty;
        LastCheckoutStaffName = string.Empty;
        BusinessTimespanName = string.Empty;
        ExceptionFlag = string.Empty;
        CardTypeName = string.Empty;
        MemberName = string.Empty;
        CardNo = string.Empty;
        MemberMobile = string.Empty;
        CardExtra = string.Empty;
        ScoreTradeNo = string.Empty;
        CardAfterTradeData = string.Empty;
        LastPreBillStaff = string.Empty;
        InvoiceRemark = string.Empty;
        PaidDesc = string.Empty;
        OnlineOrderIds = string.Empty;
        BusinessExtra = string.Empty;
        CreatedName = string.Empty;
        TerminalName = string.Empty;
        ServiceFeeExtra = string.Empty;
        CancelExtra = string.Empty;
    }

    #region  通用Model 不会存储到数据库
    
    /// <summary>
    /// 账单附加实体对象
    /// </summary>
    [SugarColumn(IsIgnore = true), JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public ConsumptionBizExtraVModel BusinessExtraVm
    {
        get
        {
            // The parsed object is cached in _extraInfo after the first successful read. Later
            // reads return that same instance, so changes made to it stay visible until
            // RefreshBusinessExtraInfo writes them back.
            if (_extraInfo is null)
            {
                // When BusinessExtra is empty or whitespace, a new default object is created and
                // cached, so later reads return that same instance and edits to it are kept.
                if (string.IsNullOrWhiteSpace(BusinessExtra))
                    return _extraInfo = new ConsumptionBizExtraVModel();
                // If the stored text is the JSON literal null, DeserializeObject returns null, and
                // both the cache and the result stay null. Malformed JSON throws from this getter.
                _extraInfo =
                    JsonConvert.DeserializeObject<ConsumptionBizExtraVModel>(BusinessExtra);
            }

            // This is the cached instance, so later changes to BusinessExtra are not picked up
            // until _extraInfo is cleared.
            return _extraInfo;
        }
    }

    /// <summary>
    /// 存储赋值时对象转Json字符串 获取时调用 BusinessExtraVm 对象
    /// </summary>
    private ConsumptionBizExtraVModel _extraInfo;

    /// <summary>
    /// 已支付明细Vm
    /// </summary>
    [SugarColumn(IsIgnore = true), JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
    public List<ConsumptionPaidDescVModel>? PaidInfos
    {
        get
        {
            // This works the same way as BusinessExtraVm. The list parsed from PaidDesc is cached
            // on the first read, and later changes to PaidDesc are not seen while the cache is
            // set.
            if (_paidDesc is null)
            {
                // When PaidDesc is empty, a fresh empty list is returned on every call and is not
                // cached, so items added to it are not kept.
                if (string.IsNullOrWhiteSpace(PaidDesc))
                    return new List<ConsumptionPaidDescVModel>();
                // Text holding the JSON literal null gives a null result here, which is why the
                // property type is nullable.
                _paidDesc =
                    JsonConvert.DeserializeObject<List<ConsumptionPaidDescVModel>?>(PaidDesc);
            }

            return _paidDesc;
        }
    }

    /// <summary>
    /// 存储赋值时对象转Json字符串 获取时调用 PaidInfos 对象
    /// </summary>
    private List<ConsumptionPaidDescVModel>? _paidDesc;

   /// <summary>
   /// 刷新EntityBizExtraVModel实例 同时如果BusinessExtra发生了变化，则直接更新BusinessExtra的字符串
   /// </summary>
   public void RefreshBusinessExtraInfo()
   {
       // Serializing through the getter means that when nothing is cached and BusinessExtra is
       // empty, a default object is written out. The string then holds JSON for default values
       // instead of staying empty.
       BusinessExtra = JsonConvert.SerializeObject(BusinessExtraVm);
       // Clearing the cache after writing makes the next read of BusinessExtraVm parse the newly
       // stored string. Calling this step before the serialize above would drop any unsaved edits
       // held in the cached object.
       _extraInfo = null;
   }
   #endregion
   
   #region 是否有重要属性获取

   /// <summary>
   /// 是否有折免菜
   /// </summary>
   [SugarColumn(IsIgnore = true), JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
   public bool IsHasFreeDish => OrderExceptionFlagDes.ExistsZC(ExceptionFlag);
   #endregion
}
