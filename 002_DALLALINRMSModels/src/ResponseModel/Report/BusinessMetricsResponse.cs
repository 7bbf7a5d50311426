namespace DALLALIN.RMS.Models.ResponseModel.Report
{
    /// <summary>
    /// 经营指标响应数据对象
    /// </summary>
    public class BusinessMetricsTypeResponseModel 
    { 
        /// <summary>
        /// Identifies the metrics group. The name below carries the display text, so the two should
        /// be set together.
        /// </summary>
        public int MetricsTypeId { get; set; }
        /// <summary>
        /// Nullable: a group may be returned with an Id but no display name.
        /// </summary>
        public string? MetricsTypeName { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add detail rows or enumerate
        /// straight away. Serializers will emit an empty array when no metrics were added. Renaming
        /// this property changes the serialized field name that clients read.
        /// </summary>
        public List<BusinessMetricsDetialResponseModel> Detials { get; set; } = new List<BusinessMetricsDetialResponseModel>();
        /// <summary>
        /// Each entry repeats the detail shape under a take-type grouping. Starts empty so a group
        /// with no take-type split serializes as an empty array, not null.
        /// </summary>
        public List<BusinessMetricsTakeTypeResponseModel> TakeTypeList { get; set; } = new List<BusinessMetricsTakeTypeResponseModel>();
    }

    /// <summary>
    /// One take-type breakdown inside a metrics group, holding its own list of detail rows.
    /// </summary>
    public class BusinessMetricsTakeTypeResponseModel 
    {
        public int MetricsTakeTypeId { get; set; }
        public string? MetricsTakeTypeName { get; set; }
        /// <summary>
        /// Starts as an empty list, so a take type with no rows never exposes a null collection.
        /// </summary>
        public List<BusinessMetricsDetialResponseModel> Detials { get; set; } = new List<BusinessMetricsDetialResponseModel>();
    }

    /// <summary>
    /// A metric row held entirely as text. Values arrive preformatted, and consumers cannot do
    /// arithmetic on them without parsing first.
    /// </summary>
    public class BusinessMetricsDetialResponseModel
    {
        public string? MetricsName { get; set; }
        /// <summary>
        /// A string rather than a number, so any formatting, such as a percentage sign or fixed
        /// decimals, is applied before this value is set.
        /// </summary>
        public string? MetricsData { get; set; }
        /// <summary>
        /// Optional explanatory text shown alongside the metric. May be null.
        /// </summary>
        public string? MetricsDesc { get; set; }
    }

    /// <summary>
    /// 会员余额变化记录类型响应数据对象
    /// </summary>
    public class MemberBalanceChangeRecordTypeResponseModel
    {
        /// <summary>
        /// Non-nullable in declaration but has no initializer. It stays null until assigned, so
        /// callers should set it before serializing.
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// Groups records by type; TypeName gives the matching display text.
        /// </summary>
        public int TypeId { get; set; }
        /// <summary>
        /// Starts empty, so a type with no balance changes still serializes as an empty array.
        /// </summary>
        public List<MemberBalanceChangeRecordResponseModel> Records { get; set; } = new List<MemberBalanceChangeRecordResponseModel>();
    }

    /// <summary>
    /// 会员余额变化记录响应数据对象
    /// </summary>
    public class MemberBalanceChangeRecordResponseModel
    {
        /// <summary>
        /// Numeric source code. SourceTypeName carries its display text and should be kept
        /// consistent with it.
        /// </summary>
        public int SourceType { get; set; }
        /// <summary>
        /// Declared non-nullable with no initializer, so it is null until assigned.
        /// </summary>
        public string SourceTypeName { get; set; }
        /// <summary>
        /// Kept as its own field and not computed from SelfAmount and GiveAmount here. Any
        /// agreement between the three values depends on whoever fills them.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public decimal SelfAmount { get; set; }
        public decimal GiveAmount { get; set; }
        /// <summary>
        /// Number of bills contributing to this row. An int, so it holds whole counts only.
        /// </summary>
        public int BillCount { get; set; }
    }

    /// <summary>
    /// 营业发卡响应数据对象
    /// </summary>
    public class BusinessCreditResponseModel
    {
        /// <summary>
        /// 待还款数量
        /// </summary>
        public decimal PendingRepaymentAmount { get; set; }
        /// <summary>
        /// 收入数量
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 交易金额数量
        /// </summary>
        public decimal TransactionAmount { get; set; }
        /// <summary>
        /// 营业优惠券数量
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 营业推广优惠数量
        /// </summary>
        public decimal PromoAmount { get; set; }
    }

    /// <summary>
    /// 营业储值卡响应数据对象
    /// </summary>
    public class BusinessDepositResponseModel
    {
        /// <summary>
        /// 转存总额
        /// </summary>
        public decimal TransferAmount { get; set; }
        /// <summary>
        /// 领用总额
        /// </summary>
        public decimal ReceiveAmount { get; set; }
        /// <summary>
        /// 回收净值
        /// </summary>
        public decimal RefundAmount { get; set; }
        /// <summary>
        /// 消费总额
        /// </summary>
        public decimal ConsumptionAmount { get; set; }
    }

    /// <summary>
    /// 营业会员充值响应数据对象
    /// </summary>
    public class BusinessMemberRechargeResponseModel
    {
        /// <summary>
        /// 会员支付金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 会员退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }
        /// <summary>
        /// 会员充值赠送金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 会员余额
        /// </summary>
        public decimal Blance { get; set; }
        /// <summary>
        /// 实际收入金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 充值总账单数
        /// </summary>
        public int BillCount { get; set; }
    }

    /// <summary>
    /// 营业优惠统计响应数据对象
    /// </summary>
    public class BusinessPromoResponseModel
    {
        /// <summary>
        /// 营业优惠总额
        /// </summary>
        public decimal BusinessPromoAmount { get; set; }
        /// <summary>
        /// 营业推广优惠类型列表
        /// </summary>
        public List<BusinessPromoTypeResponseModel>PromoTypeList { get; set; }= new List<BusinessPromoTypeResponseModel>();
    }

    /// <summary>
    /// 营业推广优惠类型响应数据对象
    /// </summary>
    public class BusinessPromoTypeResponseModel
    {
        /// <summary>
        /// 推广类型名称
        /// </summary>
        public string? PromoTypeName { get; set; }
        /// <summary>
        /// 推广类型说明
        /// </summary>
        public string? PromoTypeDesc{ get; set; }
        /// <summary>
        /// 推广类型金额
        /// </summary>
        public decimal PromoTypeAmount { get; set; }
        /// <summary>
        /// 推广活动分组组内子项集合
        /// </summary>
        public List<BusinessPromoTypeGroupResponseModel> GroupList { get; set; } = new List<BusinessPromoTypeGroupResponseModel>();
    }

    /// <summary>
    /// 营业推广活动分组响应数据对象
    /// </summary>
    public class BusinessPromoTypeGroupResponseModel
    {
        /// <summary>
        /// Nullable group label. A group may be returned unnamed.
        /// </summary>
        public string? GroupName { get; set; }
        /// <summary>
        /// Stored independently of Details. It is not recalculated from the detail amounts in this
        /// type.
        /// </summary>
        public decimal GroupAmount { get; set; }
        /// <summary>
        /// Starts as an empty list, so a group without detail rows serializes as an empty array.
        /// </summary>
        public List<BusinessPromoTypeGroupDetailResponseModel> Details {get;set;} = new List<BusinessPromoTypeGroupDetailResponseModel>();
    }

    /// <summary>
    /// 营业推广活动分组组内子项响应数据对象
    /// </summary>
    public class BusinessPromoTypeGroupDetailResponseModel
    {
        /// <summary>
        /// 优惠名称
        /// </summary>
        public string? PromoName {get;set;}
        /// <summary>
        /// 原始流水号
        /// </summary>
        public int PromotionCode {get;set;}
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount{get;set;}
        /// <summary>
        /// Numeric promotion type code with no text field paired to it in this type.
        /// </summary>
        public int PromoType {get;set;}
        /// <summary>
        /// Optional display text for the item. May be null.
        /// </summary>
        public string? SelectName {get;set;}
    }

    /// <summary>
    /// 营业汇总收入响应数据对象
    /// </summary>
    public class BusinessSummaryIncomeResponseModel
    {
        /// <summary>
        /// 营业收入实际金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 营业菜品原价合计
        /// </summary>
        public decimal OrginAmount { get; set; }
        /// <summary>
        /// 优惠总金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 优惠比例
        /// </summary>
        public string? PromoRatio { get; set; }
        /// <summary>
        /// 享食银合计
        /// </summary>
        public string? OtherPay { get; set; }
        /// <summary>
        /// 顾客账单订单人数
        /// </summary>
        public int OrderCount { get; set; }
        /// <summary>
        /// 外卖堂食总金额
        /// </summary>
        public decimal TakeIncomeAmount {get;set;}
        /// <summary>
        /// 外卖桌台原始菜品金额
        /// </summary>
        public decimal TakeOrginAmount {get;set;}
        /// <summary>
        /// 外卖桌台优惠金额
        /// </summary>
        public decimal TakePromoAmount {get;set;}
        /// <summary>
        /// 外卖桌台人数
        /// </summary>
        public int TakePeopleNum {get;set;}
        /// <summary>
        /// 外卖桌台成交订单数
        /// </summary>
        public decimal TakeOrderCount {get;set;}
        /// <summary>
        /// 其他运营数据字符串
        /// </summary>
        public string TakeTableStr {get;set;}
    }

    /// <summary>
    /// 营业统计响应数据对象
    /// </summary>
    public class BusinessStatisticsResponseModel
    {
        /// <summary>
        /// 营业收入类型名称
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        ///营业收入类型实际金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 顾客数
        /// </summary>
        public int PeopleNum { get; set; }   
        /// <summary>
        /// 成交订单数
        /// </summary>
        public int OrderCount { get; set; }
        
    }

    /// <summary>
    /// 营业异常统计响应数据对象
    /// </summary>
    public class BusinessExceptionResponseModel
    {
        /// <summary>
        /// Nullable heading for a block of exception details.
        /// </summary>
        public string? TypeName { get; set; }
        /// <summary>
        /// Starts empty, so a type with no exceptions still yields an empty array instead of null.
        /// </summary>
        public List<BusinessExceptionDetailResponseModel> Details { get; set; } = new List<BusinessExceptionDetailResponseModel>();
    }

    /// <summary>
    /// 营业异常统计明细响应数据对象
    /// </summary>
    public class BusinessExceptionDetailResponseModel
    {
        /// <summary>
        /// Optional label for this exception row.
        /// </summary>
        public string? ExceptionTypeName { get; set; }
        /// <summary>
        /// Optional text placed before Count when displayed. Null means no prefix.
        /// </summary>
        public string? CountPrefix { get; set; }
        /// <summary>
        /// Decimal rather than int, so fractional quantities can be reported.
        /// </summary>
        public decimal Count { get; set; }
        /// <summary>
        /// Optional text placed before Amount when displayed, paired with Amount the same way
        /// CountPrefix pairs with Count.
        /// </summary>
        public string? AmountPrefix { get; set; } 
        public decimal Amount { get; set; } 
        /// <summary>
        /// Optional free-text note for the row.
        /// </summary>
        public string? Desc { get; set; }
    }
    /// <summary>
    /// 消费异常报表响应数据对象
    /// </summary>
    public class ConsumptionExceptionReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 异常类型
        /// </summary>
        public int ExceptionType { get; set; }
        /// <summary>
        /// 异常类型
        /// </summary>
        public string ExceptionTypeStr { get; set; }
        /// <summary>
        /// 异常金额
        /// </summary>
        public decimal ExceptionAmount { get; set; }
        /// <summary>
        /// 抹零原因
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public long OperatorId { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string OperatorName { get; set; }
        /// <summary>
        /// 授权人
        /// </summary>
        public string Authorizer { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperatorTime { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public string OperatorTimeStr { get; set; }
        /// <summary>
        /// 账单时间
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 账单时间
        /// </summary>
        public string BillDateStr { get; set; }
        /// <summary>
        /// 顾客账单的营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 营业原始价格
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
    }

    /// <summary>
    /// 菜品部门销售统计报表响应数据对象
    /// </summary>
    public class DepartmentSaleStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public long DepartmentId { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DepartmentName { get; set; } 
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }
        /// <summary>
        /// 菜品编码
        /// </summary>
        public string DishSerial { get; set; }
        /// <summary>
        /// 套餐标识
        /// </summary>
        public int PackageFlag { get; set; }
        /// <summary>
        /// 套餐名称
        /// </summary>
        public string PackageFlagName { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 经营分类
        /// </summary>
        public string DishTypeName { get; set; }
        /// <summary>
        /// 点菜份数
        /// </summary>
        public decimal DishNum { get; set; }
        /// <summary>
        /// 点菜金额
        /// </summary>
        public decimal DishAmount { get; set; }
        /// <summary>
        /// 销售份数
        /// </summary>
        public decimal SaleNum { get; set; }
        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal SaleAmount { get; set; }
        /// <summary>
        /// 退菜份数
        /// </summary>
        public decimal ReutrnNum { get; set; }
        /// <summary>
        /// 退菜金额
        /// </summary>
        public decimal ReutrnAmount { get; set; }
        /// <summary>
        /// 退菜率
        /// </summary>
        public string ReutrnRatio { get; set; }
        /// <summary>
        /// 赠送数量
        /// </summary>
        public decimal GiftNum { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiftAmount { get; set; }
        /// <summary>
        /// 菜品部门优惠金额 自留
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 菜品部门实收金额 自留
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 服务费收入
        /// </summary>
        public decimal ServiceIncomeAmount { get; set; }
    }

    /// <summary>
    /// 菜品综合统计报表响应数据对象
    /// </summary>
    public class DishComprehensiveStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 套餐标识
        /// </summary>
        public int PackageFlag { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }
        /// <summary>
        /// 大类
        /// </summary>
        public string DishBigTypeName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DishTypeName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string SpecName { get; set; }
        /// <summary>
        /// 销售数量(点单单位份数) 销售
        /// </summary>
        public decimal SaleOrderUnitNum { get; set; }
        /// <summary>
        /// 销售数量(销售份数) 销售
        /// </summary>
        public decimal SaleUnitNum { get; set; }
        /// <summary>
        /// 菜品标准销售额 销售
        /// </summary>
        public decimal SaleAmount { get; set; }
        /// <summary>
        /// 菜品平均单价 销售
        /// </summary>
        public decimal DishAvgPrice { get; set; }
        /// <summary>
        /// 点菜数量(点单单位份数) 点菜
        /// </summary>
        public decimal DishOrderUnitNum { get; set; }
        /// <summary>
        /// 点菜数量(销售份数) 点菜
        /// </summary>
        public decimal DishUnitNum { get; set; }
        /// <summary>
        /// 菜品点菜金额 点菜
        /// </summary>
        public decimal DishOrderAmount { get; set; }
        /// <summary>
        /// 菜品优惠金额 实收
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 菜品实收金额 实收
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 菜品实收占比 实收
        /// </summary>
        public string IncomeRatio { get; set; }
        /// <summary>
        /// 服务费收入 实收
        /// </summary>
        public decimal ServiceIncomeAmount { get; set; }
        /// <summary>
        /// 菜品销售额 平均价格分享
        /// </summary>
        public decimal SaleDishAmount { get; set; }
        /// <summary>
        /// 斋菜销售额 平均价格分享
        /// </summary>
        public decimal SaleFeedingAmount { get; set; }
        /// <summary>
        /// 做法加价销售额 平均价格分享
        /// </summary>
        public decimal SaleCookAmount { get; set; }
        /// <summary>
        /// 打包盒子费 平均价格分享
        /// </summary>
        public decimal SaleBoxAmount { get; set; }
        /// <summary>
        /// 赠菜数量(点单单位份数) 赠送
        /// </summary>
        public decimal GiftOrderUnitNum { get; set; }
        /// <summary>
        /// 赠菜数量(销售份数) 赠送
        /// </summary>
        public decimal GiftUnitNum { get; set; }
        /// <summary>
        /// 赠菜金额 赠送
        /// </summary>
        public decimal GiftAmount { get; set; }
        /// <summary>
        /// 退菜数量(点菜单位份数) 退菜
        /// </summary>
        public decimal ReturnOrderUnitNum { get; set; }
        /// <summary>
        /// 退菜数量(销售份数) 退菜
        /// </summary>
        public decimal ReturnUnitNum { get; set; }
        /// <summary>
        /// 退菜金额 退菜
        /// </summary>
        public decimal ReturnAmount { get; set; }
        /// <summary>
        /// 退菜率 退菜
        /// </summary>
        public string ReturnRatio { get; set; }
    }
    /// <summary>
    /// 菜品异常报表响应数据对象
    /// </summary>
    public class DishExceptionReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 异常类型
        /// </summary>
        public int ExceptionType { get; set; }
        /// <summary>
        /// 异常类型
        /// </summary>
        public string ExceptionTypeStr { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }
        /// <summary>
        /// 点菜数量
        /// </summary>
        public decimal DishNum { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        public decimal DishOriginAmount { get; set; }
        /// <summary>
        /// 异常金额
        /// </summary>
        public decimal ExceptionAmount { get; set; }
        /// <summary>
        /// 异常原因
        /// </summary>
        public string? Reason { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public long OperatorId { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string OperatorName { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 授权人
        /// </summary>
        public string Authorizer { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperatorTime { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public string OperatorTimeStr { get; set; }
        /// <summary>
        /// 账单时间
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 账单时间
        /// </summary>
        public string BillDateStr { get; set; }
    }

    /// <summary>
    /// 菜品估清统计报表响应数据对象
    /// </summary>
    public class DishSaleOutStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string? RowNum { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 菜品编码
        /// </summary>
        public string? DishSerial { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string? DishName { get; set; }
        /// <summary>
        /// 菜品分类ID
        /// </summary>
        public long DishTypeId { get; set; }
        /// <summary>
        /// 菜品分类名称
        /// </summary>
        public string? DishTypeName { get; set; } 
        /// <summary>
        /// 规格名称
        /// </summary>
        public string? SpecName { get; set; }
        /// <summary>
        /// 单位Id
        /// </summary>
        public long UnitId { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string? UnitName { get; set; }
         /// <summary>
        /// 估清类型(1自动估清 2手动估清 3工单估清)
        /// </summary>
        public int SaleOutType { get; set; }
        /// <summary>
        /// 估清类型描述(1自动估清 2手动估清 3工单估清)
        /// </summary>
        public string? SaleOutTypeStr { get; set; }
        /// <summary>
        /// 操作类型(1解除估清 2菜品估清)
        /// </summary>
        public int OperationType { get; set; }
        /// <summary>
        /// 估清数量
        /// </summary>
        public decimal TotalSaleOutNum { get; set; }
        /// <summary>
        /// 操作类型描述(1解除估清 2菜品估清)
        /// </summary>
        public string? OperationTypeStr { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public string? OperationTimeStr { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public long OperationId { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string? OperationName { get; set; }
    }

    /// <summary>
    /// 斋菜销售统计报表响应数据对象
    /// </summary>
    public class FeedingSaleStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 斋菜ID
        /// </summary>
        public long FeedingId { get; set; }
        /// <summary>
        /// 斋菜名称
        /// </summary>
        public string FeedingName { get; set; }
        /// <summary>
        /// 斋菜合计数量
        /// </summary>
        public decimal FeedingTotalNum { get; set; }
        /// <summary>
        /// 斋菜销售数量
        /// </summary>
        public decimal FeedingSaleNum { get; set; }
        /// <summary>
        /// 斋菜退菜数量
        /// </summary>
        public decimal FeedingReturnNum { get; set; }
        /// <summary>
        /// 斋菜销售金额
        /// </summary>
        public decimal FeedingSaleAmount { get; set; }
        /// <summary>
        /// 斋菜退菜金额
        /// </summary>
        public decimal FeedingReturnAmount { get; set; }
        /// <summary>
        /// 斋菜优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 斋菜实收价格
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 服务费收入
        /// </summary>
        public decimal ServiceIncomeAmount { get; set; }
        /// <summary>
        /// 斋菜单独销售数量
        /// </summary>
        public decimal AloneFeedingSaleNum { get; set; }
        /// <summary>
        /// 斋菜单独退菜数量
        /// </summary>
        public decimal AloneFeedingReturnNum { get; set; }
        /// <summary>
        /// 斋菜单独销售金额
        /// </summary>
        public decimal AloneFeedingSaleAmount { get; set; }
        /// <summary>
        /// 斋菜单独退菜金额
        /// </summary>
        public decimal AloneFeedingReturnAmount { get; set; }
        /// <summary>
        /// 斋菜单独优惠金额
        /// </summary>
        public decimal AlonePromoAmount { get; set; }
        /// <summary>
        /// 斋菜单独实收价格
        /// </summary>
        public decimal AloneIncomeAmount { get; set; }
        /// <summary>
        /// 斋菜单独服务费收入
        /// </summary>
        public decimal AloneServiceIncomeAmount { get; set; }
        /// <summary>
        /// 斋菜与菜品关联销售数量
        /// </summary>
        public decimal RelatedFeedingSaleNum { get; set; }
        /// <summary>
        /// 斋菜与菜品关联退菜数量
        /// </summary>
        public decimal RelatedFeedingReturnNum { get; set; }
        /// <summary>
        /// 斋菜与菜品关联销售金额
        /// </summary>
        public decimal RelatedFeedingSaleAmount { get; set; }
        /// <summary>
        /// 斋菜与菜品关联退菜金额
        /// </summary>
        public decimal RelatedFeedingReturnAmount { get; set; }
        /// <summary>
        /// 斋菜与菜品关联优惠金额
        /// </summary>
        public decimal RelatedPromoAmount { get; set; }
        /// <summary>
        /// 斋菜与菜品关联实收价格
        /// </summary>
        public decimal RelatedIncomeAmount { get; set; }
        /// <summary>
        /// 斋菜与菜品关联服务费收入
        /// </summary>
        public decimal RelatedServiceIncomeAmount { get; set; }
    }

    /// <summary>
    /// 厅面台位统计报表响应数据对象
    /// </summary>
    public class FloorTableStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 厅房ID
        /// </summary>
        public long FloorId { get; set; }
        /// <summary>
        /// 厅房名称
        /// </summary>
        public string FloorName { get; set; }
        /// <summary>
        /// 台位ID
        /// </summary>
        public long TableId { get; set; }
        /// <summary>
        /// 台位名称
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 可容纳人数
        /// </summary>
        public int TablePeopleNum { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 订单数
        /// </summary>
        public int OrderCount { get; set; }
        /// <summary>
        /// 菜品原始金额
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 营业人数
        /// </summary>
        public int PeopleNum { get; set; }
        /// <summary>
        /// 平均用餐时长
        /// </summary>
        public string AvgMinutesStr { get; set; }
        /// <summary>
        /// 优惠前台位均价
        /// </summary>
        public decimal BeforeDiscountTableAvgPrice { get; set; }
        /// <summary>
        /// 优惠后台位均价
        /// </summary>
        public decimal AfterDiscountTableAvgPrice { get; set; }
        /// <summary>
        /// 优惠前人均菜价
        /// </summary>
        public decimal BeforeDiscountPeopleAvgPrice { get; set; }
        /// <summary>
        /// 优惠后人均菜价
        /// </summary>
        public decimal AfterDiscountPeopleAvgPrice { get; set; }
        /// <summary>
        /// 开台率
        /// </summary>
        public string OpenTableRateStr { get; set; }
        /// <summary>
        /// 翻台率
        /// </summary>
        public string TurnoverRateStr { get; set; }
    }

    /// <summary>
    /// 赠菜菜品统计报表响应数据对象
    /// </summary>
    public class GiftDishStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 套餐标志
        /// </summary>
        public int PackageFlag { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }
        /// <summary>
        /// 菜品编码
        /// </summary>
        public string DishSerial { get; set; }
        /// <summary>
        /// 部门名称(点菜部门)
        /// </summary>
        public long DishTypeId { get; set; }
        /// <summary>
        /// 部门名称(点菜部门)
        /// </summary>
        public string DishTypeName { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public long SpecId { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecName { get; set; }
        /// <summary>
        /// 销售单位ID
        /// </summary>
        public long UnitId { get; set; }
        /// <summary>
        /// 销售单位
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 点菜单位Id
        /// </summary>
        public long OrderUnitId { get; set; }
        /// <summary>
        /// 点菜单位
        /// </summary>
        public string OrderUnitName { get; set; }
        /// <summary>
        /// 点菜数量(点单单位计量) 点菜
        /// </summary>
        public decimal DishOrderUnitNum { get; set; }
        /// <summary>
        /// 点菜数量(销售单位计量) 点菜
        /// </summary>
        public decimal DishUnitNum { get; set; }
        /// <summary>
        /// 赠送数量(点单单位计量) 赠送
        /// </summary>
        public decimal GiftOrderUnitNum { get; set; }
        /// <summary>
        /// 赠送数量(销售单位计量) 赠送
        /// </summary>
        public decimal GiftUnitNum { get; set; }
        /// <summary>
        /// 销售数量(点单单位计量) 销售
        /// </summary>
        public decimal SaleOrderUnitNum { get; set; }
        /// <summary>
        /// 销售数量(销售单位计量) 销售
        /// </summary>
        public decimal SaleUnitNum { get; set; }
        /// <summary>
        /// 原价金额 点菜
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 赠送金额 赠送
        /// </summary>
        public decimal GiftAmount { get; set; }
        /// <summary>
        /// 赠菜数量占比
        /// </summary>
        public string GiftNumRatio { get; set; }
        /// <summary>
        /// 赠菜金额占比
        /// </summary>
        public string GiftAmountRatio { get; set; }
        /// <summary>
        /// 赠菜占比
        /// </summary>
        public string GiftRatio { get; set; }
    }   
    
    /// <summary>
    /// 会员充值余额汇总报表响应数据对象
    /// </summary>
    public class MemRechargeBalanceSumarryReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 会员类型Id
        /// </summary>
        public int CardType { get; set; }
        /// <summary>
        /// 会员类型
        /// </summary>
        public string CardTypeName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveAmount { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal RechargeAmount { get; set; }
        /// <summary>
        /// 自用金额
        /// </summary>
        public decimal SelfAmount { get; set; }
    }

    /// <summary>
    /// 会员充值余额明细报表响应数据对象
    /// </summary>
    public class MemRechargeDetailReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 会员类型Id
        /// </summary>
        public int CardType { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 会员类型
        /// </summary>
        public string CardTypeName { get; set; }    
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 办卡门店ID
        /// </summary>
        public long OpenCardOrgId { get; set; }
        /// <summary>
        /// 办卡门店名称
        /// </summary>
        public string OpenCardOrgName { get; set; }
        /// <summary>
        /// 凭证编号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// 业务Id 变动余额营业编号 订单号Id 准备金营业入账营业ID
        /// </summary>
        public long BusinessId { get; set; }
        /// <summary>
        /// 业务类型 
        /// </summary>
        public int BusinessType { get; set; }
        /// <summary>
        /// 业务类型描述 
        /// </summary>
        public string BusinessTypeStr { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 操作门店Id
        /// </summary>
        public long OrgId { get; set; }
        /// <summary>
        /// 操作人ID/营业人员ID
        /// </summary>
        public long OperatorId { get; set; }
        /// <summary>
        /// 操作人名称/营业人员名称
        /// </summary>
        public string OperatorName { get; set; }
        /// <summary>
        /// 变动前赠送金额
        /// </summary>
        public decimal BeforeGiveAmount { get; set; }
        /// <summary>
        /// 变动前自用余额
        /// </summary>
        public decimal BeforeSelfBalance { get; set; }
        /// <summary>
        /// 变动赠送金额
        /// </summary>
        public decimal ChangeGiveAmount { get; set; }
        /// <summary>
        /// 变动自用余额
        /// </summary>
        public decimal ChangeSelfBalance { get; set; }
        /// <summary>
        /// 变动充值金额
        /// </summary>
        public decimal ChangeRechargeAmount { get; set; }
        /// <summary>
        /// 变动后赠送金额
        /// </summary>
        public decimal AfterGiveAmount { get; set; }
        /// <summary>
        /// 变动后自用余额
        /// </summary>
        public decimal AfterSelfBalance { get; set; }
        /// <summary>
        /// 变动后充值金额
        /// </summary>
        public decimal AfterRechargeAmount { get; set; }
        /// <summary>
        /// 操作时间 
        /// </summary>
        public DateTime OperatorTime { get; set; }
        /// <summary>
        /// 操作时间 
        /// </summary>
        public string OperatorTimeStr { get; set; }
    }    
   
    /// <summary>
    /// 套餐统计报表响应数据对象
    /// </summary>
    public class PackageStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 套餐名称
        /// </summary>
        public string PackageName { get; set; }
        /// <summary>
        /// 菜品分类名称
        /// </summary>
        public string DishTypeName { get; set; }
        /// <summary>
        /// 子菜名称
        /// </summary>
        public string ChildDishName { get; set; }
        /// <summary>
        /// 销售份数
        /// </summary>
        public decimal SaleNum { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal SaleAmount { get; set; }
    }

    /// <summary>
    /// 推广优惠报表响应数据对象
    /// </summary>
    public class PromoStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary> 
        public string RowNum { get; set; }
        /// <summary>
        /// 优惠费用类型名称
        /// </summary>
        public string PromotionCodeTypeName { get; set; }
        /// <summary>
        /// 优惠费用名称
        /// </summary>
        public string PromotionCodeName { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary> 
        public string ActivityName { get; set; }
        /// <summary>
        /// 优惠费用原始流水号
        /// </summary>
        public int PromotionCode { get; set; }
        /// <summary>
        /// 优惠金额 
        /// </summary> 
        public decimal PromoAmount { get; set; }
    }    
    
    /// <summary>
    /// 推广优惠明细报表响应数据对象
    /// </summary>
    public class PromoStatisticsDetailReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 桌台信息
        /// </summary>
        public string TableInfo { get; set; }
        /// <summary>
        /// 业务流水号
        /// </summary>
        public string FlowNo { get; set; }
        /// <summary>
        /// 菜品原价金额
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 账单类型
        /// </summary>
        public string OrderType { get; set; }
        /// <summary>
        /// 订单来源
        /// </summary>
        public string OrderSource { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDate { get; set; }
        /// <summary>
        /// 账单日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 账单类型
        /// </summary>
        public string OrderTypeStr { get; set; }
        /// <summary>
        /// 订单来源
        /// </summary>
        public string OrderSourceStr { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 账单日期
        /// </summary>
        public string BillDateStr { get; set; }
    }

    /// <summary>
    /// 退菜统计报表响应数据对象
    /// </summary>
    public class ReturnDishStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 套餐标志
        /// </summary>
        public int PackageFlag { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }
        /// <summary>
        /// 菜品编码
        /// </summary>
        public string DishSerial { get; set; }
        /// <summary>
        /// 部门名称(点菜部门)
        /// </summary>
        public long DishTypeId { get; set; }
        /// <summary>
        /// 部门名称(点菜部门)
        /// </summary>
        public string DishTypeName { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public long SpecId { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecName { get; set; }
        /// <summary>
        /// 销售单位ID
        /// </summary>
        public long UnitId { get; set; }
        /// <summary>
        /// 销售单位名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 点菜单位Id
        /// </summary>
        public long OrderUnitId { get; set; }
        /// <summary>
        /// 点菜单位名称
        /// </summary>
        public string OrderUnitName { get; set; }
        /// <summary>
        /// 点菜数量(点单单位计量) 点菜
        /// </summary>
        public decimal DishOrderUnitNum { get; set; }
        /// <summary>
        /// 点菜数量(销售单位计量) 点菜
        /// </summary>
        public decimal DishUnitNum { get; set; }
        /// <summary>
        /// 退菜数量(点单单位计量)
        /// </summary>
        public decimal ReturnOrderUnitNum { get; set; }
        /// <summary>
        /// 退菜数量(销售单位计量)
        /// </summary>
        public decimal ReturnUnitNum { get; set; }
        /// <summary>
        /// 销售数量(点单单位计量) 销售
        /// </summary>
        public decimal SaleOrderUnitNum { get; set; }
        /// <summary>
        /// 销售数量(销售单位计量) 销售
        /// </summary>
        public decimal SaleUnitNum { get; set; }
        /// <summary>
        /// 原价金额 点菜
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 退菜金额
        /// </summary>
        public decimal ReturnAmount { get; set; }
        /// <summary>
        /// 退菜数量占比
        /// </summary>
        public string ReturnNumRatio { get; set; }
        /// <summary>
        /// 退菜金额占比
        /// </summary>
        public string ReturnAmountRatio { get; set; }
        /// <summary>
        /// 退菜占比
        /// </summary>
        public string ReturnRatio { get; set; }
    }

    /// <summary>
    /// 规格销售统计报表响应数据对象
    /// </summary>
    public class SpecSaleStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }
        /// <summary>
        /// 点菜类型ID
        /// </summary>
        public long DishTypeId { get; set; }
        /// <summary>
        /// 点菜类型名称
        /// </summary>
        public string DishTypeName { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public long SpecId { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecName { get; set; }
        /// <summary>
        /// 销售数量
        /// </summary>
        public decimal SaleNum { get; set; }
        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal SaleAmount { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 退菜数量
        /// </summary>
        public decimal ReturnNum { get; set; }
        /// <summary>
        /// 退菜金额
        /// </summary>
        public decimal ReturnAmount { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 销售数量占比
        /// </summary>
        public string SaleNumRatio { get; set; }
    }   
    
    /// <summary>
    /// 三方券对账报表响应数据对象
    /// </summary>
    public class ThirdCouponReconciliationReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 第三方平台类型 1-美团 2-抖音 3-饿了么
        /// </summary>
        public int ThirdPlatformType { get; set; }
        /// <summary>
        /// 第三方平台名称
        /// </summary>
        public string ThirdPlatformName { get; set; }
        /// <summary>
        /// 第三方券项ID
        /// </summary>
        public string CouponItemId { get; set; }
        /// <summary>
        /// 第三方券项名称
        /// </summary>
        public string CouponItemName { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public long OrgId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime VerifyDate { get; set; }
        /// <summary>
        /// 券码
        /// </summary>
        public string CouponCode { get; set; }
        /// <summary>
        /// 核销记录数
        /// </summary>
        public decimal VerifyRecordNum { get; set; }
        /// <summary>
        /// 核销数量（张数）
        /// </summary>
        public decimal VerifyNum { get; set; }
        /// <summary>
        /// 券面额（不含税，单位：分）
        /// </summary>
        public decimal CouponFaceAmount { get; set; }
        /// <summary>
        /// 消费券抵扣金额
        /// </summary>
        public decimal CouponDeductAmount { get; set; }
        /// <summary>
        /// 商家出资金额（折扣）
        /// </summary>
        public decimal MerchantDiscountAmount { get; set; }
        /// <summary>
        /// 用户实付金额
        /// </summary>
        public decimal UserPayAmount { get; set; }
        /// <summary>
        /// 平台出资优惠金额
        /// </summary>
        public decimal PlatformPromoAmount { get; set; }
        /// <summary>
        /// 商家出资优惠（店铺优惠）
        /// </summary>
        public decimal MerchantPromoAmount { get; set; }
        /// <summary>
        /// 商家实得金额
        /// </summary>
        public decimal MerchantActualReceivedAmount { get; set; }
        /// <summary>
        /// 平台佣金
        /// </summary>
        public decimal PlatformCommissionAmount { get; set; }
        /// <summary>
        /// 预计商家实收金额
        /// </summary>
        public decimal EstimatedActualReceivedAmount { get; set; }
        /// <summary>
        /// 对账状态 1-未对账 2-已对账 3-对账异常
        /// </summary>
        public int ReconciliationStatus { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// 券售卖价
        /// </summary>
        public decimal CouponSalePrice { get; set; }
    }

    /// <summary>
    /// 三方券对账明细报表响应数据对象
    /// </summary>
    public class ThirdCouponReconciliationDetailReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 第三方平台类型 1-美团 2-抖音 3-饿了么
        /// </summary>
        public int ThirdPlatformType { get; set; }
        /// <summary>
        /// 第三方平台名称
        /// </summary>
        public string ThirdPlatformName { get; set; }
        /// <summary>
        /// 第三方券项ID
        /// </summary>
        public string CouponItemId { get; set; }
        /// <summary>
        /// 第三方券项名称
        /// </summary>
        public string CouponItemName { get; set; }
        /// <summary>
        /// 记录类型
        /// </summary>
        public long RecordType { get; set; }
        /// <summary>
        /// 记录类型描述
        /// </summary>
        public string RecordTypeStr { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime VerifyDate { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public string VerifyDateStr { get; set; }
        /// <summary>
        /// 核销操作人名称
        /// </summary>
        public string VerifyOperatorName { get; set; }
        /// <summary>
        /// 核销数量（张数）
        /// </summary>
        public decimal VerifyNum { get; set; }
        /// <summary>
        /// 券码
        /// </summary>
        public string CouponCode { get; set; }
        /// <summary>
        /// 券面额（不含税，单位：分）
        /// </summary>
        public decimal CouponFaceAmount { get; set; }
        /// <summary>
        /// 消费券抵扣金额
        /// </summary>
        public decimal CouponDeductAmount { get; set; }
        /// <summary>
        /// 用户实付金额
        /// </summary>
        public decimal UserPayAmount { get; set; }
        /// <summary>
        /// 平台出资优惠金额
        /// </summary>
        public decimal PlatformPromoAmount { get; set; }
        /// <summary>
        /// 商家出资优惠（折扣）
        /// </summary>
        public decimal MerchantPromoAmount { get; set; }
        /// <summary>
        /// 商家实得金额
        /// </summary>
        public decimal MerchantActualReceivedAmount { get; set; }
        /// <summary>
        /// 平台佣金
        /// </summary>
        public decimal PlatformCommissionAmount { get; set; }
        /// <summary>
        /// 预计商家实收金额
        /// </summary>
        public decimal EstimatedActualReceivedAmount { get; set; }
        /// <summary>
        /// 对账状态 1-未对账 2-已对账 3-对账异常
        /// </summary>
        public int ReconciliationStatus { get; set; }
        /// <summary>
        /// 对账状态描述 1-未对账 2-已对账 3-对账异常
        /// </summary>
        public string ReconciliationStatusStr { get; set; }
        /// <summary>
        /// 对账异常原因
        /// </summary>
        public string ReconciliationErrMsg { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// 券售卖价
        /// </summary>
        public decimal CouponSalePrice { get; set; }
        /// <summary>
        /// 消费ID
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 消费流水号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }
        /// <summary>
        /// 顾客账单 就餐状态 1待下单 2点单中 3已结账 4已退单 10未点单 状态判断是否堂食订单结束
        /// </summary>
        public DALLALIN.RMS.BusinessLogicCommon.Enums.DiningOrderStatus ConsumptionStatus { get; set; }
        /// <summary>
        /// 顾客账单 就餐状态 1待下单 2点单中 3已结账 4已退单 10未点单 状态判断是否堂食订单结束
        /// </summary>
        public string ConsumptionStatusStr { get; set; }
        /// <summary>
        /// 订单来源1线下堂食2三方点餐3线上商城 4线上闲时折扣
        /// </summary>
        public DALLALIN.RMS.BusinessLogicCommon.Enums.OrderSourceType OrderSource { get; set; }
        /// <summary>
        /// 订单来源1线下堂食2三方点餐3线上商城 4线上闲时折扣
        /// </summary>
        public string OrderSourceDesc { get; set; }

    }

    /// <summary>
    /// 时段业务统计报表响应数据对象
    /// </summary>
    public class TimeSpanBusinessStatisticsReportResponseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 营业时段ID
        /// </summary>
        public long BusinessTimespanId { get; set; }
        /// <summary>
        /// 营业时段名称
        /// </summary>
        public string? BusinessTimespanName { get; set; }
        /// <summary>
        /// 时间节点 有多个时间段
        /// </summary>
        public int PointTime { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public string? BusinessDateStr { get; set; }
        /// <summary>
        /// 时间段
        /// </summary>
        public string? TimeSpan { get; set; }
        /// <summary>
        /// 厅房id
        /// </summary>
        public long FloorId { get; set; }
        /// <summary>
        /// 厅房名称
        /// </summary>
        public string? FloorName { get; set; }
        /// <summary>
        /// 原始账单总金额
        /// </summary>
        public decimal OriginAmount { get; set; }
        /// <summary>
        /// 实收账单总金额 成交总金额
        /// </summary>
        public decimal IncomeAmount { get; set; }
        /// <summary>
        /// 优惠总金额 折扣总金额
        /// </summary>
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// 成交数量 顾客账单数量
        /// </summary>
        public int OrderCount { get; set; }
        /// <summary>
        /// 优惠前客单价
        /// </summary>
        public decimal BeforeDiscountOrderAvgPrice { get; set; }
        /// <summary>
        /// 优惠后客单价
        /// </summary>
        public decimal AfterDiscountOrderAvgPrice { get; set; }
        /// <summary>
        /// 厅房开台数量 台位被占数量
        /// </summary>
        public int RoomOpenTableCount { get; set; }
        /// <summary>
        /// 开台率(厅房开台数量/开台可用次数) 台位被占数量/台位可开台次数
        /// </summary>
        public string? OpenTableRateStr { get; set; }
        /// <summary>
        /// 翻台率(成交数量/开台可用次数) 顾客账单数量/台位可开台次数
        /// </summary>
        public string? TurnoverRateStr { get; set; }
        /// <summary>
        /// 原始账单总金额 90	厅房账单总金额
        /// </summary>
        public decimal RoomOriginAmount { get; set; }
        /// <summary>
        /// 实收账单总金额 成交总金额 91	堂食实收账单总金额
        /// </summary>
        public decimal RoomIncomeAmount { get; set; }
        /// <summary>
        /// 就餐人数 92	厅房就餐人数
        /// </summary>
        public int RoomPeopleNum { get; set; }
        /// <summary>
        /// 优惠前人均菜价
        /// </summary>
        public decimal RoomBeforeDiscountPeopleAvgPrice { get; set; }
        /// <summary>
        /// 优惠后人均菜价
        /// </summary>
        public decimal RoomAfterDiscountPeopleAvgPrice { get; set; }
        /// <summary>
        /// 原始账单总金额 93	外带账单总价格
        /// </summary>
        public decimal CustomerTakeOriginAmount { get; set; }
        /// <summary>
        /// 实收账单总金额 94	外带实收账单总价格
        /// </summary>
        public decimal CustomerTakeIncomeAmount { get; set; }
        /// <summary>
        /// 就餐人数 95	外带就餐人数
        /// </summary>
        public int CustomerTakePeopleNum { get; set; }
        /// <summary>
        /// 优惠前人均菜价
        /// </summary>
        public decimal CustomerTakeBeforeDiscountPeopleAvgPrice { get; set; }
        /// <summary>
        /// 优惠后人均菜价
        /// </summary>
        public decimal CustomerTakeAfterDiscountPeopleAvgPrice { get; set; }
    }
}
