/*
 * Maps one row of the pos_order table to an object through SqlSugar attributes: each property is
 * bound to a snake_case column, with Id as the primary key. The amount, staff, table, member and
 * timing columns are plain auto-properties with no checks, so totals are stored exactly as
 * assigned and never recomputed here. The constructor sets part of the string columns to empty
 * strings. Two read-only properties, kept out of the table mapping and out of MessagePack and JSON
 * output, parse the JSON text columns BusinessExtra and ChangeTableExtra with Newtonsoft.Json.
 * BusinessExtraVm caches its parse in _extraInfo, while ChangeTableExtraVm parses again on every
 * read and swallows JSON errors. Neither property ever writes back to its string column.
 */
using MessagePack;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 订单信息表
    /// </summary>
    [SugarTable("pos_order")]
    public class PosOrderInfo : Model
    {
        /// <summary>
        /// Cache behind BusinessExtraVm. It stays null until the first read finds non-blank
        /// BusinessExtra text and that text parses to a non-null object. Nothing in this class
        /// clears it. After it is filled, a new value assigned to BusinessExtra is not seen by
        /// BusinessExtraVm, which keeps returning the earlier object. A change made to that object
        /// also stays in memory only: it does not update BusinessExtra, so it is not persisted
        /// unless the string column is rewritten separately.
        /// </summary>
        private OrderBusinessExtraVModel? _extraInfo;
        /// <summary>
        /// 订单id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 品牌id
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [SugarColumn(ColumnName = "shop_code")]
        public string ShopCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [SugarColumn(ColumnName = "shop_name")]
        public string ShopName { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        [SugarColumn(ColumnName = "order_status")]
        public DALLALIN.RMS.BusinessLogicCommon.Enums.DiningOrderStatus OrderStatus { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 整单id
        /// </summary>
        [SugarColumn(ColumnName = "whole_bill_id")]
        public long WholeBillId { get; set; }
        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "serial_number")]
        public string SerialNumber { get; set; }
        /// <summary>
        /// 消费id
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }
        /// <summary>
        /// 餐饮网通流水号
        /// </summary>
        [SugarColumn(ColumnName = "flow_no")]
        public string FlowNo { get; set; }
        /// <summary>
        /// 号码牌
        /// </summary> 
        [SugarColumn(ColumnName = "brand_no")]
        public string BrandNo { get; set; }
        /// <summary>
        /// 号码牌类型：0-无；1-呼叫器；2-小票号码；3-桌台卡号
        /// </summary>
        [SugarColumn(ColumnName = "brand_no_type")]
        public int BrandNoType { get; set; }
        /// <summary>
        /// 取餐号
        /// </summary>
        [SugarColumn(ColumnName = "snack_take_number")]
        public string SnackTakeNumber { get; set; }
        /// <summary>
        /// 是否结台主订单
        /// </summary>
        [SugarColumn(ColumnName = "is_clear_table")]
        public int IsClearTable { get; set; }
        /// <summary>
        /// 是否主单
        /// </summary>
        [SugarColumn(ColumnName = "is_group_main")]
        public int IsGroupMain { get; set; }
        /// <summary>
        /// 分组批次
        /// </summary>
        [SugarColumn(ColumnName = "group_serial")]
        public int GroupSerial { get; set; }
        /// <summary>
        /// 分组名称
        /// </summary>
        [SugarColumn(ColumnName = "group_name")]
        public string GroupName { get; set; }
        /// <summary>
        /// 出品单序列
        /// </summary>
        [SugarColumn(ColumnName = "cook_menu_id")]
        public long CookMenuId { get; set; }
        /// <summary>
        /// 出品单类型：0: 流水消费对账单，1: 并入的组织单，2: 另行地址的组织单
        /// </summary>
        [SugarColumn(ColumnName = "cook_menu_type")]
        public int CookMenuType { get; set; }
        /// <summary>
        /// 出品单名称
        /// </summary>
        [SugarColumn(ColumnName = "cook_menu_name")]
        public string CookMenuName { get; set; }
        /// <summary>
        /// 等效台位数
        /// </summary>
        [SugarColumn(ColumnName = "table_banquet_num")]
        public int TableBanquetNum { get; set; }
        /// <summary>
        /// 并桌附加价
        /// </summary>
        [SugarColumn(ColumnName = "change_table_extra")]
        public string ChangeTableExtra { get; set; }
        /// <summary>
        /// 是否宴会
        /// </summary>
        [SugarColumn(ColumnName = "is_banquet")]
        public int IsBanquet { get; set; }
        /// <summary>
        /// 宴会类型
        /// </summary>
        [SugarColumn(ColumnName = "banquet_type")]
        public long BanquetType { get; set; }
        /// <summary>
        /// 宴会类型
        /// </summary>
        [SugarColumn(ColumnName = "banquet_type_name")]
        public string BanquetTypeName { get; set; }
        /// <summary>
        /// 桌台id
        /// </summary>
        [SugarColumn(ColumnName = "table_id")]
        public long TableId { get; set; }
        /// <summary>
        /// 桌台名称
        /// </summary>
        [SugarColumn(ColumnName = "table_name")]
        public string TableName { get; set; }
        /// <summary>
        /// 关联整单桌台，多个桌台中间以逗号分割
        /// </summary>
        [SugarColumn(ColumnName = "snack_brand")]
        public string SnackBrand { get; set; }
        /// <summary>
        /// 楼层
        /// </summary>
        [SugarColumn(ColumnName = "floor_id")]
        public long FloorId { get; set; }
        /// <summary>
        /// 楼层名称
        /// </summary>
        [SugarColumn(ColumnName = "floor_name")]
        public string FloorName { get; set; }
        /// <summary>
        /// 桌台卡号
        /// </summary>
        [SugarColumn(ColumnName = "table_card_no")]
        public string TableCardNo { get; set; }
        /// <summary>
        /// 虚拟桌台序号，非虚拟桌台为0
        /// </summary>
        [SugarColumn(ColumnName = "virtual_table_serial")]
        public int VirtualTableSerial { get; set; }
        /// <summary>
        /// 展示的桌台名称
        /// </summary>
        [SugarColumn(ColumnName = "display_table_name")]
        public string DisplayTableName { get; set; }
        /// <summary>
        /// 订单来源: 0: 内部消费/默认订单, 1: 服务员扫码, 2: 服务员收银平板, 3: 外卖平台, 4: 萤石域名机, 5: 服务员手机点, 6: 点餐机 10：电子会员卡 11：3c扫码点餐 12：外卖配送
        /// </summary>
        [SugarColumn(ColumnName = "order_source")]
        public int OrderSource { get; set; }
        /// <summary>
        /// 渠道类型: 2：收银界面, 5: 顾客扫码, 10: 电子会员卡
        /// </summary>
        [SugarColumn(ColumnName = "channel_type")]
        public int ChannelType { get; set; }
        /// <summary>
        /// 订单类型: 0: 普通订单, 1: 时长计费单
        /// </summary>
        [SugarColumn(ColumnName = "order_type")]
        public int OrderType { get; set; }
        /// <summary>
        /// 订单属性: 0: 正常单, 1: 轻松点订单, 2: 员工餐订单, 3: 转账单
        /// </summary>
        [SugarColumn(ColumnName = "order_property")]
        public int OrderProperty { get; set; }
        /// <summary>
        /// 桌台备注
        /// </summary>
        [SugarColumn(ColumnName = "table_remark")]
        public string TableRemark { get; set; }
        /// <summary>
        /// 下拉框备注idjosn
        /// </summary>
        [SugarColumn(ColumnName = "table_remark_extra")]
        public string TableRemarkExtra { get; set; }
        /// <summary>
        /// 订单备注
        /// </summary>
        [SugarColumn(ColumnName = "order_remark")]
        public string OrderRemark { get; set; }
        /// <summary>
        /// 用餐人数，免费桌台至少1人, null
        /// </summary>
        [SugarColumn(ColumnName = "people_num")]
        public int PeopleNum { get; set; }
        /// <summary>
        /// 账单日期, 默认当前时间，结算生成实际时间
        /// </summary>
        [SugarColumn(ColumnName = "bill_date")]
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 生单时间点
        /// </summary>
        [SugarColumn(ColumnName = "create_point_time")]
        public int CreatePointTime { get; set; }
        /// <summary>
        /// 结账时间点
        /// </summary>
        [SugarColumn(ColumnName = "checkout_point_time")]
        public int CheckoutPointTime { get; set; }
        /// <summary>
        /// 结账人ID
        /// </summary>
        [SugarColumn(ColumnName = "checkout_staff_id")]
        public long CheckoutStaffId { get; set; }
        /// <summary>
        /// 结账人名称
        /// </summary>
        [SugarColumn(ColumnName = "checkout_staff_name")]
        public string CheckoutStaffName { get; set; }
        /// <summary>
        /// 结账营业日
        /// </summary>
        [SugarColumn(ColumnName = "checkout_business_date")]
        public DateTime CheckoutBusinessDate { get; set; }
        /// <summary>
        /// 最后结账人id
        /// </summary>
        [SugarColumn(ColumnName = "last_checkout_staff_id")]
        public long LastCheckoutStaffId { get; set; }
        /// <summary>
        /// 最后结账人姓名
        /// </summary>
        [SugarColumn(ColumnName = "last_checkout_staff_name")]
        public string LastCheckoutStaffName { get; set; }
        /// <summary>
        /// 服务员ID
        /// </summary>
        [SugarColumn(ColumnName = "waiter_id")]
        public long WaiterId { get; set; }
        /// <summary>
        /// 服务员名称
        /// </summary>
        [SugarColumn(ColumnName = "waiter_name")]
        public string WaiterName { get; set; }
        /// <summary>
        /// 营业时段id
        /// </summary>
        [SugarColumn(ColumnName = "business_timespan_id")]
        public long BusinessTimespanId { get; set; }
        /// <summary>
        /// 营业时段名称
        /// </summary>
        [SugarColumn(ColumnName = "business_timespan_name")]
        public string BusinessTimespanName { get; set; }
        /// <summary>
        /// 结账营业时段名称
        /// </summary>
        [SugarColumn(ColumnName = "checkout_business_timespan_name")]
        public string CheckoutBusinessTimespanName { get; set; }
        /// <summary>
        /// 是否为时长计费订单
        /// </summary>
        [SugarColumn(ColumnName = "has_timer_charge")]
        public int HasTimerCharge { get; set; }
        /// <summary>
        /// 计费开始时间
        /// </summary>
        [SugarColumn(ColumnName = "begin_time")]
        public DateTime BeginTime { get; set; }
        /// <summary>
        /// 计费结束时间
        /// </summary>
        [SugarColumn(ColumnName = "end_time")]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 计费总时长（分钟）
        /// </summary>
        [SugarColumn(ColumnName = "total_minutes")]
        public int TotalMinutes { get; set; }
        /// <summary>
        /// 账单异常标识, 存储结账过程异常信
        /// </summary>
        [SugarColumn(ColumnName = "exception_flag")]
        public string ExceptionFlag { get; set; }
        /// <summary>
        /// 点评粉丝ID
        /// </summary>
        [SugarColumn(ColumnName = "fans_id")]
        public long FansId { get; set; }
        /// <summary>
        /// 会员卡id
        /// </summary>
        [SugarColumn(ColumnName = "member_id")]
        public long MemberId { get; set; }
        /// <summary>
        /// 卡券id
        /// </summary>
        [SugarColumn(ColumnName = "card_id")]
        public long CardId { get; set; }
        /// <summary>
        /// 会员等级id
        /// </summary>       
        [SugarColumn(ColumnName = "level_id")]
        public long LevelId { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        [SugarColumn(ColumnName = "level_name")]
        public string LevelName { get; set; }
        /// <summary>
        /// 卡券类型
        /// </summary>
        [SugarColumn(ColumnName = "card_type_id")]
        public long CardTypeId { get; set; }
        /// <summary>
        /// 卡券类型名称
        /// </summary>
        [SugarColumn(ColumnName = "card_type_name")]
        public string CardTypeName { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [SugarColumn(ColumnName = "member_name")]
        public string MemberName { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [SugarColumn(ColumnName = "card_no")]
        public string CardNo { get; set; }
        /// <summary>
        /// 会员手机号
        /// </summary>
        [SugarColumn(ColumnName = "member_mobile")]
        public string MemberMobile { get; set; }
        /// <summary>
        /// 卡权益卡券记录ID,erp_customer_card_id
        /// </summary>
        [SugarColumn(ColumnName = "equities_card_id")]
        public long EquitiesCardId { get; set; }
        /// <summary>
        /// 卡权益卡券记录名称
        /// </summary>
        [SugarColumn(ColumnName = "equities_card_name")]
        public string EquitiesCardName { get; set; }
        /// <summary>
        /// 会员卡信息
        /// </summary>
        [SugarColumn(ColumnName = "card_extra")]
        public string CardExtra { get; set; }
        /// <summary>
        /// 菜品是否确认称重, 0: 未确认, 1: 已确认
        /// </summary>
        [SugarColumn(ColumnName = "dish_confirm_weight_status")]
        public int DishConfirmWeightStatus { get; set; }
        /// <summary>
        /// 是否叫起, 0: 未叫起, 1: 已叫起
        /// </summary>
        [SugarColumn(ColumnName = "dish_wait_call_status")]
        public int DishWaitCallStatus { get; set; }
        /// <summary>
        /// 结账次数
        /// </summary>
        [SugarColumn(ColumnName = "resettle_count")]
        public int ResettleCount { get; set; }
        /// <summary>
        /// 上一次预打单操作人ID
        /// </summary>
        [SugarColumn(ColumnName = "last_pre_bill_staff_id")]
        public long LastPreBillStaffId { get; set; }
        /// <summary>
        /// 上一次预打单操作人
        /// </summary>
        [SugarColumn(ColumnName = "last_pre_bill_staff")]
        public string LastPreBillStaff { get; set; }
        /// <summary>
        /// 上一次预打单操作时间
        /// </summary>
        [SugarColumn(ColumnName = "last_pre_bill_time")]
        public DateTime LastPreBillTime { get; set; }
        /// <summary>
        /// 预打账次数
        /// </summary>
        [SugarColumn(ColumnName = "pre_bill_count")]
        public int PreBillCount { get; set; }
        /// <summary>
        /// 预打账打印次数
        /// </summary>
        [SugarColumn(ColumnName = "pre_bill_print_count")]
        public int PreBillPrintCount { get; set; }
        /// <summary>
        /// 下单次数（轻松点订单专用）
        /// </summary>
        [SugarColumn(ColumnName = "order_dish_times")]
        public int OrderDishTimes { get; set; }
        /// <summary>
        /// 赠送金额（当订单变成下述类型，会同时对会计流水中的相关金额重算，类型包括： 商品赠送, 退菜, 开启赠送模式后，卡消费卡充值禁止积分录入）
        /// </summary>
        [SugarColumn(ColumnName = "present_amount")]
        public decimal PresentAmount { get; set; }
        /// <summary>
        /// 备料金额
        /// </summary>
        [SugarColumn(ColumnName = "prepare_amount")]
        public decimal PrepareAmount { get; set; }
        /// <summary>
        /// 退菜金额
        /// </summary>
        [SugarColumn(ColumnName = "return_dish_amount")]
        public decimal ReturnDishAmount { get; set; }
        /// <summary>
        /// 是否调整：0：未调整，1：已调整
        /// </summary>
        [SugarColumn(ColumnName = "return_status")]
        public int ReturnStatus { get; set; }
        /// <summary>
        /// 商品原价总额 ， 商品原价总额
        /// </summary>
        [SugarColumn(ColumnName = "item_origin_sale_amount")]
        public decimal ItemOriginSaleAmount { get; set; }
        /// <summary>
        /// 商品实际消费金额
        /// </summary>
        [SugarColumn(ColumnName = "item_actual_amount")]
        public decimal ItemActualAmount { get; set; }
        /// <summary>
        /// 商品优惠金额
        /// </summary>
        [SugarColumn(ColumnName = "item_promo_amount")]
        public decimal ItemPromoAmount { get; set; }
        /// <summary>
        /// 商品收取优惠卡金额
        /// </summary>
        [SugarColumn(ColumnName = "item_pay_promo_amount")]
        public decimal ItemPayPromoAmount { get; set; }
        /// <summary>
        /// 商品总优惠金额
        /// </summary>
        [SugarColumn(ColumnName = "item_total_promo_amount")]
        public decimal ItemTotalPromoAmount { get; set; }
        /// <summary>
        /// 商品实际收入金额
        /// </summary>
        [SugarColumn(ColumnName = "item_income_amount")]
        public decimal ItemIncomeAmount { get; set; }
        /// <summary>
        /// 服务费原价总额
        /// </summary>
        [SugarColumn(ColumnName = "service_origin_amount")]
        public decimal ServiceOriginAmount { get; set; }
        /// <summary>
        /// 服务费优惠金额
        /// </summary>
        [SugarColumn(ColumnName = "service_promo_amount")]
        public decimal ServicePromoAmount { get; set; }
        /// <summary>
        /// 服务收取优惠卡金额
        /// </summary>
        [SugarColumn(ColumnName = "service_pay_promo_amount")]
        public decimal ServicePayPromoAmount { get; set; }
        /// <summary>
        /// 服务费实际消费金额
        /// </summary>
        [SugarColumn(ColumnName = "service_actual_amount")]
        public decimal ServiceActualAmount { get; set; }
        /// <summary>
        /// 服务费总优惠金额
        /// </summary>
        [SugarColumn(ColumnName = "service_total_promo_amount")]
        public decimal ServiceTotalPromoAmount { get; set; }
        /// <summary>
        /// 服务费实收收入金额
        /// </summary>
        [SugarColumn(ColumnName = "service_income_amount")]
        public decimal ServiceIncomeAmount { get; set; }
        /// <summary>
        /// 商品溢收
        /// </summary>
        [SugarColumn(ColumnName = "overflow_income_amount")]
        public decimal OverflowIncomeAmount { get; set; }
        /// <summary>
        /// 账单自动抹零金额
        /// </summary>
        [SugarColumn(ColumnName = "auto_roundoff_amount")]
        public decimal AutoRoundoffAmount { get; set; }
        /// <summary>
        /// 账单原价总额 ， 商品原价总额+服务费原价总额
        /// </summary>
        [SugarColumn(ColumnName = "total_origin_amount")]
        public decimal TotalOriginAmount { get; set; }
        /// <summary>
        /// 账单实际消费金额
        /// </summary>
        [SugarColumn(ColumnName = "total_actual_amount")]
        public decimal TotalActualAmount { get; set; }
        /// <summary>
        /// 非账单处理金额的总优惠金额
        /// </summary>
        [SugarColumn(ColumnName = "total_promo_amount_exclude_other")]
        public decimal TotalPromoAmountExcludeOther { get; set; }
        /// <summary>
        /// 账单总优惠金额，商品总优惠金额+服务费总优惠金额+账单处理优惠方式 ， 收权益卡的优惠包含在paid_promo_amount中
        /// </summary>
        [SugarColumn(ColumnName = "total_promo_amount")]
        public decimal TotalPromoAmount { get; set; }
        /// <summary>
        /// 账单实际收入, 实际收入,不含预存,不含应收挂账账单无抹零 ,整单有收银方式进行方式变化时，需要更新整单总实收品种 ，商品实际收入金额+服务实际收入金额+账单处理优惠方式+账单自动抹零
        /// </summary>
        [SugarColumn(ColumnName = "total_income_amount")]
        public decimal TotalIncomeAmount { get; set; }
        /// <summary>
        /// 账单收取优惠卡金额
        /// </summary>
        [SugarColumn(ColumnName = "paid_promo_amount")]
        public decimal PaidPromoAmount { get; set; }
        /// <summary>
        /// 账单收款总额
        /// </summary>
        [SugarColumn(ColumnName = "paid_amount")]
        public decimal PaidAmount { get; set; }
        /// <summary>
        /// 账单支付总金额-找零-离店储值-非原实收收款方式退款（订单处理中退款）
        /// </summary>
        [SugarColumn(ColumnName = "paid_income_amount")]
        public decimal PaidIncomeAmount { get; set; }
        /// <summary>
        /// 账单包厢费信息
        /// </summary>
        [SugarColumn(ColumnName = "service_fee_extra")]
        public string ServiceFeeExtra { get; set; }
        /// <summary>
        /// 跨营业日支付,　是否为跨营业日订单的标记.BooleanConsts.FALSE="否";BooleanConsts.TRUE="是"
        /// 		 
        /// </summary>
        [SugarColumn(ColumnName = "is_cross_day_pay")]
        public int IsCrossDayPay { get; set; }
        /// <summary>
        /// 原始应收税金
        /// </summary>
        [SugarColumn(ColumnName = "original_tax_amount")]
        public decimal OriginalTaxAmount { get; set; }
        /// <summary>
        /// 最终应收税金
        /// </summary>
        [SugarColumn(ColumnName = "final_tax_amount")]
        public decimal FinalTaxAmount { get; set; }
        /// <summary>
        /// 折扣 0.0-100
        /// </summary>
        [SugarColumn(ColumnName = "discount")]
        public decimal Discount { get; set; }
        /// <summary>
        /// 线上订单id集合
        /// </summary>
        [SugarColumn(ColumnName = "online_order_ids")]
        public string OnlineOrderIds { get; set; }
        /// <summary>
        /// 预订单id
        /// </summary>
        [SugarColumn(ColumnName = "book_order_id")]
        public long BookOrderId { get; set; }
        /// <summary>
        /// 预订单附加信息
        /// </summary>
        [SugarColumn(ColumnName = "book_order_extra")]
        public string BookOrderExtra { get; set; }
        /// <summary>
        /// 第三方订单附加信息
        /// </summary>
        [SugarColumn(ColumnName = "third_order_extra")]
        public string ThirdOrderExtra { get; set; }
        /// <summary>
        /// 第三方订单id
        /// </summary>
        [SugarColumn(ColumnName = "third_order_id")]
        public string ThirdOrderId { get; set; }
        /// <summary>
        /// 取消原因
        /// </summary>
        [SugarColumn(ColumnName = "cancel_reason")]
        public string CancelReason { get; set; }
        /// <summary>
        /// 取消原因id
        /// </summary>
        [SugarColumn(ColumnName = "cancel_reason_id")]
        public long CancelReasonId { get; set; }
        /// <summary>
        /// 取消用餐订单附加信息
        /// </summary>
        [SugarColumn(ColumnName = "cancel_extra")]
        public string CancelExtra { get; set; }
        /// <summary>
        /// 取消时间
        /// </summary>
        [SugarColumn(ColumnName = "cancel_time")]
        public DateTime CancelTime { get; set; }
        /// <summary>
        /// 最后订单锁定id
        /// </summary>
        [SugarColumn(ColumnName = "last_lock_staff_id")]
        public long LastLockStaffId { get; set; }
        /// <summary>
        /// 订单额外业务信息，用于存储不同特性的订单额外业务信息(json)-第三方订单存储推送信息
        /// </summary>
        [SugarColumn(ColumnName = "business_extra")]
        public string BusinessExtra { get; set; }
        /// <summary>
        /// 是否为试吃单
        /// </summary>
        [SugarColumn(ColumnName = "is_test")]
        public int IsTest { get; set; }
        /// <summary>
        /// 是否为批量勾兑订单
        /// </summary>
        [SugarColumn(ColumnName = "is_reconciliation")]
        public int IsReconciliation { get; set; }
        /// <summary>
        /// 终端机id
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 终端机名称
        /// </summary>
        [SugarColumn(ColumnName = "terminal_name")]
        public string TerminalName { get; set; }
        /// <summary>
        /// 结账终端机id
        /// </summary>
        [SugarColumn(ColumnName = "checkout_terminal_id")]
        public long CheckoutTerminalId { get; set; }
        /// <summary>
        /// 结账终端机名称
        /// </summary>
        [SugarColumn(ColumnName = "checkout_terminal_name")]
        public string CheckoutTerminalName { get; set; }
        /// <summary>
        /// 锁定状态, 0: 未锁定, 1: 已锁定
        /// </summary>
        [SugarColumn(ColumnName = "lock_status")]
        public int LockStatus { get; set; }
        /// <summary>
        /// 创建人Id
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建人名称
        /// </summary>
        [SugarColumn(ColumnName = "created_name")]
        public string CreatedName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// 状态标识符, 0: 失效, 1: 有效
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }


        /// <summary>
        /// Gives only the string columns listed below an empty string. Other string columns keep
        /// their null default, for example FlowNo, BrandNo, ChangeTableExtra, TableRemarkExtra and
        /// CancelReason. Numeric columns start at 0, DateTime columns at DateTime.MinValue, and
        /// OrderStatus at the enum's zero value. A maintainer adding a string column must decide
        /// whether it belongs in this list, because code that reads it from a new, unsaved instance
        /// gets null rather than "" if it is left out.
        /// </summary>
        public PosOrderInfo()
        {
            // Shop identity strings start empty, so a new order can be formatted or compared
            // without a null check before the shop is filled in.
            ShopCode = string.Empty;
            ShopName = string.Empty;
            SerialNumber = string.Empty;
            ConsumptionSerialNumber = string.Empty;
            SnackTakeNumber = string.Empty;
            GroupName = string.Empty;
            // The table and floor name strings, including the display name, start empty rather
            // than null. This covers orders that have no table assigned.
            TableName = string.Empty;
            FloorName = string.Empty;
            TableCardNo = string.Empty;
            DisplayTableName = string.Empty;
            OrderRemark = string.Empty;
            TableRemark = string.Empty;
            CheckoutStaffName = string.Empty;
            LastCheckoutStaffName = string.Empty;
            WaiterName = string.Empty;
            BusinessTimespanName = string.Empty;
            // ExceptionFlag starts empty, meaning no exception text has been recorded during
            // checkout.
            ExceptionFlag = string.Empty;
            CardTypeName = string.Empty;
            MemberName = string.Empty;
            CardNo = string.Empty;
            // The member contact and card strings start empty, which covers orders placed without
            // a member card.
            MemberMobile = string.Empty;
            CardExtra = string.Empty;
            CreatedName = string.Empty;
            TerminalName = string.Empty;
            // OnlineOrderIds starts empty, so a new order carries no linked online order ids.
            OnlineOrderIds = string.Empty;
            BookOrderExtra = string.Empty;
            ThirdOrderExtra = string.Empty;
            ThirdOrderId = string.Empty;
            // With BusinessExtra empty, reading BusinessExtraVm on a freshly built order takes the
            // blank branch. It returns a new, empty OrderBusinessExtraVModel instead of calling
            // the JSON parser.
            BusinessExtra = string.Empty;
            CookMenuName = string.Empty;
            // ServiceFeeExtra and CancelExtra start empty. ChangeTableExtra is not in this list,
            // so it stays null until assigned, and ChangeTableExtraVm handles that case.
            ServiceFeeExtra = string.Empty;
            CancelExtra = string.Empty;
        }
        /// <summary>
        /// Parsed form of the BusinessExtra JSON column. IsIgnore keeps SqlSugar from treating it
        /// as a column. IgnoreMember and the two JsonIgnore attributes leave it out of MessagePack,
        /// Newtonsoft.Json and System.Text.Json output, so serialised copies of the order carry
        /// only the raw BusinessExtra string. The property has no setter: to change the stored
        /// data, BusinessExtra itself must be rewritten.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [IgnoreMember]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public OrderBusinessExtraVModel BusinessExtraVm
        {
            // Result by case. Blank text gives a fresh empty model that is not cached. Valid JSON
            // is parsed once and reused. Malformed JSON throws. The JSON literal null gives null.
            get
            {
                // The cache check comes first, so after one successful parse BusinessExtra is not
                // looked at again. Editing it later has no effect on this property.
                if (_extraInfo == null)
                {
                    // Null, "" and whitespace-only text such as "   " all count as blank. This
                    // case returns before anything is cached.
                    if (string.IsNullOrWhiteSpace(BusinessExtra))
                    {
                        // Each blank read builds a new instance. Two reads in a row return two
                        // different objects, so fields set on the first one are lost when the
                        // property is read again.
                        return new OrderBusinessExtraVModel();
                    }
                    // Newtonsoft parses the whole string into the model. A parse error propagates
                    // to the caller, because this getter has no try block, unlike
                    // ChangeTableExtraVm. If the text is exactly the JSON literal null, the result
                    // is null: nothing usable is cached, the getter returns null, and the next
                    // read parses again.
                    _extraInfo = JsonConvert.DeserializeObject<OrderBusinessExtraVModel>(BusinessExtra);
                }
                // Returns the cached object itself, not a copy. Every caller that reads the
                // property after the first parse shares this one instance.
                return _extraInfo;
            }
        }

        /// <summary>
        /// 换桌信息（ChangeTableExtra 的 JSON 解析结果；为空或不是 JSON 时为 null）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [IgnoreMember]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public ChangeTableExtraVModel ChangeTableExtraVm
        {
            // Has no cache, so every read deserialises ChangeTableExtra again and returns a new
            // object. Changes made to the result are not kept by later reads and are never written
            // back to ChangeTableExtra. Callers that need several fields should read the property
            // once and keep the result.
            get
            {
                // ChangeTableExtra is not set to empty in the constructor, so on a new order it is
                // null. That case, along with empty and whitespace-only text, is caught here
                // before the parser is called.
                if (string.IsNullOrWhiteSpace(ChangeTableExtra))
                {
                    // A null result means no change-table data is present. Callers must check for
                    // null before using any member of the result.
                    return null;
                }
                // The try block turns bad stored text into a null result instead of an exception.
                // A damaged ChangeTableExtra therefore never stops the rest of the order from
                // loading or being shown.
                try
                {
                    // Text that parses to the JSON literal null also comes back as null here, so
                    // callers see the same result as for a blank column.
                    return JsonConvert.DeserializeObject<ChangeTableExtraVModel>(ChangeTableExtra);
                }
                catch (JsonException)
                {
                    // The catch covers Newtonsoft's JsonException, which JsonReaderException and
                    // JsonSerializationException derive from. Malformed text or a type mismatch
                    // therefore ends up as null. Exceptions of other types are not caught here.
                    return null;
                }
            }
        }
    }
}
