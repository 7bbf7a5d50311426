using MessagePack;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 消费支付表
/// </summary>
[SugarTable("pos_consumption_pay")]
public class PosConsumptionPayInfo : Model
{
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
    /// 支付模式唯一序列号
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_serial")]
    public string PaymentPatternSerial { get; set; }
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
    /// 汇率
    /// </summary>
    [SugarColumn(ColumnName = "exchange_rate")]
    public decimal ExchangeRate { get; set; }
    /// <summary>
    /// 支付单号
    /// </summary>
    [SugarColumn(ColumnName = "pay_no")]
    public string PayNo { get; set; }
    /// <summary>
    /// 消费单主键
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 消费单序列号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }
    /// <summary>
    /// 押金编号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_deposit_id")]
    public long ConsumptionDepositId { get; set; }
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
    /// 交易金额
    /// </summary>
    [SugarColumn(ColumnName = "total_paid_amount")]
    public decimal TotalPaidAmount { get; set; }
    /// <summary>
    /// 支付金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_amount")]
    public decimal PaidAmount { get; set; }
    /// <summary>
    /// 找零金额
    /// </summary>
    [SugarColumn(ColumnName = "change_amount")]
    public decimal ChangeAmount { get; set; }
    /// <summary>
    /// 支付促销金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_promo_amount")]
    public decimal PaidPromoAmount { get; set; }
    /// <summary>
    /// 支付收入金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_income_amount")]
    public decimal PaidIncomeAmount { get; set; }
    /// <summary>
    /// 本金
    /// </summary>
    [SugarColumn(ColumnName = "principal_paid_amount")]
    public decimal PrincipalPaidAmount { get; set; }
    /// <summary>
    /// 赠送金额
    /// </summary>
    [SugarColumn(ColumnName = "gift_paid_amount")]
    public decimal GiftPaidAmount { get; set; }
    /// <summary>
    /// 会员名字
    /// </summary>
    [SugarColumn(ColumnName = "member_name")]
    public string MemberName { get; set; }
    /// <summary>
    /// 会员编号
    /// </summary>
    [SugarColumn(ColumnName = "member_id")]
    public long MemberId { get; set; }
    /// <summary>
    /// 会员电话
    /// </summary>
    [SugarColumn(ColumnName = "member_mobile")]
    public string MemberMobile { get; set; }
    /// <summary>
    /// 是否礼品卡：0.否，1.是
    /// </summary>
    [SugarColumn(ColumnName = "is_gift_card")]
    public int IsGiftCard { get; set; }
    /// <summary>
    /// 会员卡编号
    /// </summary>
    [SugarColumn(ColumnName = "card_id")]
    public long CardId { get; set; }
    /// <summary>
    /// 卡类别编号
    /// </summary>
    [SugarColumn(ColumnName = "card_type_id")]
    public long CardTypeId { get; set; }
    /// <summary>
    /// 卡类别名称
    /// </summary>
    [SugarColumn(ColumnName = "card_type_name")]
    public string CardTypeName { get; set; }
    /// <summary>
    /// 卡号
    /// </summary>
    [SugarColumn(ColumnName = "card_no")]
    public string CardNo { get; set; }
    /// <summary>
    /// 卡额外信息
    /// </summary>
    [SugarColumn(ColumnName = "card_extra")]
    public string CardExtra { get; set; }
    /// <summary>
    /// 使用积分
    /// </summary>
    [SugarColumn(ColumnName = "used_score")]
    public decimal UsedScore { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "remark")]
    public string Remark { get; set; }
    /// <summary>
    /// 授信人编号
    /// </summary>
    [SugarColumn(ColumnName = "creditor_id")]
    public long CreditorId { get; set; }
    /// <summary>
    /// 授信人名称
    /// </summary>
    [SugarColumn(ColumnName = "creditor_name")]
    public string CreditorName { get; set; }
    /// <summary>
    /// 授信人电话
    /// </summary>
    [SugarColumn(ColumnName = "creditor_phone")]
    public string CreditorPhone { get; set; }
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
    /// 券号
    /// </summary>
    [SugarColumn(ColumnName = "coupon_no")]
    public string CouponNo { get; set; }
    /// <summary>
    /// 购买价
    /// </summary>
    [SugarColumn(ColumnName = "coupon_buy_amount")]
    public decimal CouponBuyAmount { get; set; }
    /// <summary>
    /// 券平台结算价格
    /// </summary>
    [SugarColumn(ColumnName = "coupon_platform_amount")]
    public decimal CouponPlatformAmount { get; set; }
    /// <summary>
    /// 券团购佣金
    /// </summary>
    [SugarColumn(ColumnName = "group_commiss_amount")]
    public decimal GroupCommissAmount { get; set; }
    /// <summary>
    /// 券抵价
    /// </summary>
    [SugarColumn(ColumnName = "overflow_income_amount")]
    public decimal OverflowIncomeAmount { get; set; }
    /// <summary>
    /// 支付条码
    /// </summary>
    [SugarColumn(ColumnName = "pay_barcode")]
    public string PayBarcode { get; set; }
    /// <summary>
    /// 支付账号
    /// </summary>
    [SugarColumn(ColumnName = "pay_account")]
    public string PayAccount { get; set; }
    /// <summary>
    /// 支付号MD5
    /// </summary>
    [SugarColumn(ColumnName = "pay_account_md5")]
    public string PayAccountMd5 { get; set; }
    /// <summary>
    /// 第三方交易号
    /// </summary>
    [SugarColumn(ColumnName = "third_trade_no")]
    public string ThirdTradeNo { get; set; }
    /// <summary>
    /// 成功时间
    /// </summary>
    [SugarColumn(ColumnName = "success_time")]
    public DateTime SuccessTime { get; set; }
    /// <summary>
    /// 支付状态
    /// </summary>
    [SugarColumn(ColumnName = "pay_status")]
    public DALLALIN.RMS.BusinessLogicCommon.Enums.PayStatus PayStatus { get; set; }
    /// <summary>
    /// 支付失败请求信息
    /// </summary>
    [SugarColumn(ColumnName = "pay_fail_msg")]
    public string PayFailMsg { get; set; }
    /// <summary>
    /// 退款次数
    /// </summary>
    [SugarColumn(ColumnName = "refund_times")]
    public int RefundTimes { get; set; }
    /// <summary>
    /// 已退总金额
    /// </summary>
    [SugarColumn(ColumnName = "refund_amount")]
    public decimal RefundAmount { get; set; }
    /// <summary>
    /// 已退本金
    /// </summary>
    [SugarColumn(ColumnName = "refund_principal_amount")]
    public decimal RefundPrincipalAmount { get; set; }
    /// <summary>
    /// 已退赠送
    /// </summary>
    [SugarColumn(ColumnName = "refund_gift_amount")]
    public decimal RefundGiftAmount { get; set; }
    /// <summary>
    /// 上一次退款时间
    /// </summary>
    [SugarColumn(ColumnName = "last_refund_time")]
    public DateTime LastRefundTime { get; set; }
    /// <summary>
    /// 是否线上支付：0.否，1.是
    /// </summary>
    [SugarColumn(ColumnName = "is_from_online")]
    public int IsFromOnline { get; set; }
    /// <summary>
    /// 是否押金单关联支付单:0.否，1.是
    /// </summary>
    [SugarColumn(ColumnName = "is_for_deposit")]
    public int IsForDeposit { get; set; }
    /// <summary>
    /// 关联线上交易编号
    /// </summary>
    [SugarColumn(ColumnName = "online_trade_id")]
    public long OnlineTradeId { get; set; }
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
    /// 业务信息
    /// </summary>
    [SugarColumn(ColumnName = "business_extra")]
    public string BusinessExtra { get; set; }
    /// <summary>
    /// 支付模式信息
    /// </summary>
    [SugarColumn(ColumnName = "payment_pattern_extra")]
    public string PaymentPatternExtra { get; set; }
    /// <summary>
    /// 是否对账
    /// </summary>
    [SugarColumn(ColumnName = "is_reconciliation")]
    public int IsReconciliation { get; set; }
    /// <summary>
    /// 是否测试数据
    /// </summary>
    [SugarColumn(ColumnName = "is_test")]
    public int IsTest { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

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
    /// 更新时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }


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

    /// <summary>
    /// 支付模式信息模型
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    [IgnoreMember]
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public PaymentPatternExtraVModel PaymentPatternExtraVm
    {
        // Lazily parses PaymentPatternExtra into a model and keeps it for later reads. The model
        // is ignored by the database, by both JSON serializers and by MessagePack, so it is never
        // stored or sent. Edits made to the returned object are not written back into
        // PaymentPatternExtra.
        get
        {
            // The cache is checked only for null. Once a model is cached, later changes to
            // PaymentPatternExtra are not picked up by this property for the life of the instance.
            if (_paymentPatternExtraVm == null)
            {
                // A null, empty or whitespace-only string is treated as "no extra data" rather
                // than passed to the JSON parser.
                if (string.IsNullOrWhiteSpace(PaymentPatternExtra))
                {
                    // This empty model is deliberately not cached. Each call with blank
                    // PaymentPatternExtra returns a new instance, so changes made to it are lost
                    // on the next read. If PaymentPatternExtra is filled in later, the next read
                    // still parses it.
                    return new PaymentPatternExtraVModel();
                }

                // Text that is not valid JSON makes this getter throw, and nothing is cached, so
                // every later read throws again.
                _paymentPatternExtraVm =
                    JsonConvert.DeserializeObject<PaymentPatternExtraVModel>(PaymentPatternExtra);
            }

            // Covers text that parses to null, such as the JSON literal null. Without this step
            // the getter would return null for such text.
            if (_paymentPatternExtraVm == null)
            {
                // Unlike the blank-string case, this empty model is cached. Later reads return the
                // same instance, even if PaymentPatternExtra changes afterwards.
                _paymentPatternExtraVm = new PaymentPatternExtraVModel();
            }

            // Never null. Callers can read members of the result without a null check.
            return _paymentPatternExtraVm;
        }
    }

    /// <summary>
    /// 是否有效的订单记录，如果支付标记为成功，则表示有效，反之，此单无效（虽然有支付记录，但是已退款）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    [IgnoreMember]
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public bool IsSuccessPay => PayStatus == DALLALIN.RMS.BusinessLogicCommon.Enums.PayStatus.Success || PayStatus == DALLALIN.RMS.BusinessLogicCommon.Enums.PayStatus.PaySuccess;

    /// <summary>
    /// Backing cache for PaymentPatternExtraVm. It is null until the first successful read, and
    /// only that getter assigns it.
    /// </summary>
    private PaymentPatternExtraVModel? _paymentPatternExtraVm;
}
