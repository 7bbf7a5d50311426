using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 消费支付退款表
/// </summary>
[SugarTable("pos_consumption_pay_refund")]
public class PosConsumptionPayRefundInfo : Model
{
    #region 属性成员

    /// <summary>
    /// 主键
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    /// 品牌编号
    /// </summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }
    /// <summary>
    /// 机构编号，数字越小级别越高
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    /// 门店代码
    /// </summary>
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }

    /// <summary>
    /// 门店名称
    /// </summary>
    [SugarColumn(ColumnName = "shop_name")]
    public string ShopName { get; set; }

    /// <summary>
    /// 支付表编号
    /// </summary>
    [SugarColumn(ColumnName = "payment_id")]
    public long PaymentId { get; set; }

    /// <summary>
    /// 消费编号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 消费单序列号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>
    [SugarColumn(ColumnName = "business_date")]
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 交接班表
    /// </summary>
    [SugarColumn(ColumnName = "handover_id")]
    public long HandoverId { get; set; }

    /// <summary>
    /// 支付模式类别：1现金，2储值卡，3礼卷，4优惠券，5折扣，6礼品卡，7积分，8第三方支付
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_type")]
    public DALLALIN.RMS.BusinessLogicCommon.Enums.PaymentPatternType PaymentPatternType { get; set; }

    /// <summary>
    /// 账款类别，为系统字典，见会计科目分类
    /// </summary>
    [SugarColumn(ColumnName = "payment_account_type")]
    public long PaymentAccountType { get; set; }

    /// <summary>
    /// 支付模式编号，优惠券/礼券编号，卡类别编号，折扣编号
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_id")]
    public long PaymentPatternId { get; set; }

    /// <summary>
    /// 支付模式名称
    /// </summary>
    [SugarColumn(ColumnName = "payment_name")]
    public string PaymentName { get; set; }

    /// <summary>
    /// 支付模式子名称
    /// </summary>
    [SugarColumn(ColumnName = "payment_sub_name")]
    public string PaymentSubName { get; set; }

    /// <summary>
    /// 券面值金额
    /// </summary>
    [SugarColumn(ColumnName = "coupon_face_amount")]
    public decimal CouponFaceAmount { get; set; }

    /// <summary>
    /// 券成本价
    /// </summary>
    [SugarColumn(ColumnName = "coupon_cost_price")]
    public decimal CouponCostPrice { get; set; }

    /// <summary>
    /// 券成本小计
    /// </summary>
    [SugarColumn(ColumnName = "coupon_cost_amount")]
    public decimal CouponCostAmount { get; set; }

    /// <summary>
    /// 券销售价
    /// </summary>
    [SugarColumn(ColumnName = "coupon_charge_price")]
    public decimal CouponChargePrice { get; set; }

    /// <summary>
    /// 券销售小计
    /// </summary>
    [SugarColumn(ColumnName = "coupon_charge_amount")]
    public decimal CouponChargeAmount { get; set; }

    /// <summary>
    /// 券数量
    /// </summary>
    [SugarColumn(ColumnName = "coupon_counts")]
    public int CouponCounts { get; set; }

    /// <summary>
    /// 券号
    /// </summary>
    [SugarColumn(ColumnName = "coupon_no")]
    public string CouponNo { get; set; }

    /// <summary>
    /// 券编号
    /// </summary>
    [SugarColumn(ColumnName = "coupon_id")]
    public long CouponId { get; set; }

    /// <summary>
    /// 券名称
    /// </summary>
    [SugarColumn(ColumnName = "coupon_name")]
    public string CouponName { get; set; }

    /// <summary>
    /// 券类型(1.抵金券 2.礼品券)
    /// </summary>
    [SugarColumn(ColumnName = "coupon_type")]
    public int CouponType { get; set; }

    /// <summary>
    /// 退款总金额
    /// </summary>
    [SugarColumn(ColumnName = "refund_amount")]
    public decimal RefundAmount { get; set; }

    /// <summary>
    /// 退款本金
    /// </summary>
    [SugarColumn(ColumnName = "refund_principal_amount")]
    public decimal RefundPrincipalAmount { get; set; }

    /// <summary>
    /// 退款赠送
    /// </summary>
    [SugarColumn(ColumnName = "refund_gift_amount")]
    public decimal RefundGiftAmount { get; set; }

    /// <summary>
    /// 退款交易号
    /// </summary>
    [SugarColumn(ColumnName = "refund_trade_no")]
    public string RefundTradeNo { get; set; }

    /// <summary>
    /// 第三方退款交易号
    /// </summary>
    [SugarColumn(ColumnName = "third_trade_no")]
    public string ThirdTradeNo { get; set; }

    /// <summary>
    /// 退款状态（1.退款中 2.退款成功 3.退款失败）
    /// </summary>
    [SugarColumn(ColumnName = "refund_status")]
    public DALLALIN.RMS.BusinessLogicCommon.Enums.RefundStatus RefundStatus { get; set; }

    /// <summary>
    /// 退款时间
    /// </summary>
    [SugarColumn(ColumnName = "trade_time")]
    public DateTime TradeTime { get; set; }

    /// <summary>
    /// 退款失败原因
    /// </summary>
    [SugarColumn(ColumnName = "fail_msg")]
    public string FailMsg { get; set; }

    /// <summary>
    /// 创建人编号
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    /// 创建人姓名
    /// </summary>
    [SugarColumn(ColumnName = "created_name")]
    public string CreatedName { get; set; }

    /// <summary>
    /// 授权人编号
    /// </summary>
    [SugarColumn(ColumnName = "auth_id")]
    public long AuthId { get; set; }

    /// <summary>
    /// 授权人名称
    /// </summary>
    [SugarColumn(ColumnName = "auth_name")]
    public string AuthName { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 客户端标识
    /// </summary>
    [SugarColumn(ColumnName = "terminal_id")]
    public long TerminalId { get; set; }

    /// <summary>
    /// 客户端标识名称
    /// </summary>
    [SugarColumn(ColumnName = "terminal_name")]
    public string TerminalName { get; set; }

    /// <summary>
    /// 是否删除(1.正常，9.删除)
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

    #endregion
}
