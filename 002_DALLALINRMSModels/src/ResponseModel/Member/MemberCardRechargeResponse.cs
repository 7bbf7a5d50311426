using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员卡充值
    /// </summary>
    public class MemberCardRechargeResponse
    {
        /// <summary>
        /// 主键id
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 充值单号
        /// </summary>
        public string VoucherNo { get; set; }

        /// <summary>
        /// 退款单号
        /// </summary>
        public string RefundVoucherNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 会员卡id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 充值前积分
        /// </summary>
        public decimal CardScore { get; set; }
        /// <summary>
        /// 会员卡类型名称
        /// </summary>
        public string CardTypeName { get; set; }
        /// <summary>
        /// 会员卡等级名称
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 充值前余额
        /// </summary>
        public decimal PreAmount { get; set; }
        /// <summary>
        /// 充值前自有余额
        /// </summary>
        public decimal PreSeftAmount { get; set; }
        /// <summary>
        /// 充值前赠送金余额
        /// </summary>
        public decimal PreGiftAmount { get; set; }

        /// <summary>
        /// 充值时间
        /// </summary>
        public DateTime RechargeDate { get; set; }

        /// <summary>
        /// 充值总金额
        /// </summary>
        public decimal RechargeAmount { get; set; }
        /// <summary>
        /// 充值自有金额
        /// </summary>
        public decimal RechargeSelfAmount { get; set; }
        /// <summary>
        /// 充值赠送金
        /// </summary>
        public decimal RechargeGiftAmount { get; set; }

        /// <summary>
        /// 充值总金额
        /// </summary>
        public decimal RechargeTotalAmount { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiftAmount { get; set; }

        /// <summary>
        /// 充值后余额
        /// </summary>
        public decimal AfterAmount { get; set; }
        /// <summary>
        /// 充值后自有余额
        /// </summary>
        public decimal AfterSeftAmount { get; set; }
        /// <summary>
        /// 充值后赠送金余额
        /// </summary>
        public decimal AfterGiftAmount { get; set; }

        /// <summary>
        /// 充值前积分
        /// </summary>
        public decimal PreScore { get; set; }
        /// <summary>
        /// 赠送积分
        /// </summary>
        public decimal GiftScore { get; set; }
        /// <summary>
        /// 充值后积分
        /// </summary>
        public decimal AfterScore { get; set; }

        /// <summary>
        /// 充值赠送的券描述
        /// </summary>
        public string GiftCoupon { get; set; }

        /// <summary>
        /// 赠送券数量
        /// </summary>
        public int GiveCouponCount { get; set; }
        /// <summary>
        /// 已核销券数量
        /// </summary>
        public int UsedCouponCount { get; set; }
        /// <summary>
        /// 充值方式
        /// </summary>
        public BusinessType RechargeType { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        public TerminalType SourceType { get; set; }

        /// <summary>
        /// 充值状态
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// 门店自有金
        /// </summary>
        public decimal SettlementSelfAmount { get; set; }
        /// <summary>
        /// 门店赠送金
        /// </summary>
        public decimal SettlementGiveAmount { get; set; }

        /// <summary>
        /// 操作门店
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// 操作人Id
        /// </summary>
        public long CreateBy { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreateName { get; set; }

        /// <summary>
        /// 执行状态
        /// </summary>
        public int ExecuteStatus { get; set; }

        /// <summary>
        /// 执行异常原因
        /// </summary>
        public string ExecuteErrorMsg { get; set; }
        /// <summary>
        /// 退款自有金
        /// </summary>
        public decimal RefundSelfAmount { get; set; }
        /// <summary>
        /// 退款赠送金
        /// </summary>
        public decimal RefundGiveAmount { get; set; }
        /// <summary>
        /// 退款积分
        /// </summary>
        public decimal RefundScore { get; set; }
        /// <summary>
        /// 退款时间
        /// </summary>
        public DateTime? RefundTime { get; set; }
        /// <summary>
        /// 赠券:
        /// {
        ///  "RechargeGiveCoupon":[
        ///  {
        ///   "TemplateId":1,
        ///   "GiveCount":2,
        ///   "CouponTemplateName":""
        /// }]
        ///}
        /// </summary>
        public List<RechargeGiveCoupon> RefundGiveCoupons { get; set; }
        /// <summary>
        /// 退款赠券拼接
        /// </summary>
        public string RefundGiveCouponsStr
        {
            // Computed on every read from RefundGiveCoupons and never stored, so changing the list
            // changes the text at once. Nothing here marks it to be skipped when serialized, so it
            // goes out with the response alongside the list.
            get
            {
                // Starts empty, so a null or empty RefundGiveCoupons list yields an empty string
                // rather than null.
                var couponStr = string.Empty;
                // Both the null check and the count check are needed: the list is not initialised
                // here, so a response built without coupons leaves it null.
                if (RefundGiveCoupons != null && RefundGiveCoupons.Count > 0)
                {
                    // Items keep their list order. Duplicate templates are not merged, so two
                    // entries for one template appear twice.
                    foreach (var item in RefundGiveCoupons)
                    {
                        // Adds a separator only once something has been written. A first item
                        // whose text is whitespace would make the next item skip its comma.
                        if (!string.IsNullOrWhiteSpace(couponStr))
                        {
                            couponStr += ",";
                        }
                        // Uses TemplateName, not CouponTemplateName, with a full-width colon. For
                        // example, TemplateName "满100减10" with GiveCount 2, then a second item
                        // "饮品券" with GiveCount 1, give "满100减10：2,饮品券：1". A null TemplateName
                        // leaves only "：2".
                        couponStr += $"{item.TemplateName}：{item.GiveCount}";
                    }
                }
                // Never returns null, so callers can display the result without a null check.
                return couponStr;
            }
        }
        /// <summary>
        /// 退款备注
        /// </summary>
        public string Remark { get; set; }
        #region 子类
        /// <summary>
        /// A nested type used for RefundGiveCoupons. It carries both TemplateName and
        /// CouponTemplateName, and only TemplateName feeds RefundGiveCouponsStr, so a source that
        /// fills only CouponTemplateName shows blank names.
        /// </summary>
        public class RechargeGiveCoupon
        {
            /// <summary>
            /// 优惠券模板id
            /// </summary>
            public long TemplateId { get; set; }
            /// <summary>
            /// 优惠券模板名称
            /// </summary>
            public string TemplateName { get; set; }

            /// <summary>
            /// 优惠券模板名称
            /// </summary>
            public string CouponTemplateName { get; set; }

            /// <summary>
            /// 赠送张数
            /// </summary>
            public int GiveCount { get; set; }
        }

        /// <summary>
        /// 支付单
        /// </summary>
        public class PayPaymentRecordInfo
        {
            /// <summary>
            /// 主键
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// 收款门店
            /// </summary>
            public long OrgId { get; set; }
            /// <summary>
            /// 收款门店名称
            /// </summary>
            public string? ShopName { get; set; }

            /// <summary>
            /// 门店编码
            /// </summary>
            public string? ShopCode { get; set; }
            /// <summary>
            /// 外部订单号
            /// </summary>
            public string TradeNo { get; set; }

            /// <summary>
            /// 业务类型（枚举BusinessType）
            /// </summary>
            public int BusinessType { get; set; }
            /// <summary>
            /// 业务Id
            /// </summary>
            public long BusinessId { get; set; }

            /// <summary>
            /// 业务单号
            /// </summary>
            public string BusinessNumber { get; set; }

            /// <summary>
            /// 支付方式
            /// </summary>
            public long PaymentPatternId { get; set; }

            /// <summary>
            /// 支付方式名称
            /// </summary>
            public string? PaymentPatternName { get; set; }

            /// <summary>
            /// 支付方式类型(线上、线下和账户抵扣)
            /// </summary>
            public int PaymentPatternType { get; set; }

            /// <summary>
            /// 支付账户类型（抵扣支付类型时使用）
            /// </summary>
            public long PaymentAccountType { get; set; }
            /// <summary>
            /// 锦好付分配的appid
            /// </summary>
            public string? JhfMerchantCode { get; set; }
            /// <summary>
            /// 支付收款渠道主体(付款码/余额抵扣:卡号，微信收款码：微信号等等)
            /// </summary>
            public string? PayAccountMd5 { get; set; }
            /// <summary>
            /// 支付类型（微信、支付宝、现金、付款码、3方聚合码、内部账户、外部账户）
            /// </summary>
            public int PayType { get; set; }

            /// <summary>
            /// 支付状态（未验证、支付中、支付超时、支付成功、支付失败） 
            /// </summary>
            public int PayStatus { get; set; }

            /// <summary>
            /// 支付码
            /// </summary>
            public string? PayBarcode { get; set; }
            /// <summary>
            /// 订单金额
            /// </summary>
            public decimal PayAmount { get; set; }

            /// <summary>
            /// 优惠金额
            /// </summary>
            public decimal PayDiscountAmount { get; set; }

            /// <summary>
            /// 支付金额
            /// </summary>
            public decimal PayActualAmount { get; set; }

            /// <summary>
            /// 支付渠道单号
            /// </summary>
            public string? ThirdTradeNo { get; set; }


            /// <summary>
            /// 合作方应用回调地址
            /// </summary>
            public string? ReturnUrl { get; set; }

            /// <summary>
            /// 支付渠道交易时间
            /// </summary>
            public DateTime TradeTime { get; set; }

            /// <summary>
            /// 是否在支付渠道存在该交易信息 0:可能已经存在 1:确保存在
            /// </summary>
            public int NeedSearch { get; set; }

            /// <summary>
            /// 重试次数
            /// </summary>
            public int RetrySearchCount { get; set; }

            /// <summary>
            /// 累计退款金额
            /// </summary>
            public decimal RefundAmount { get; set; }
            /// <summary>
            /// 终端ID
            /// </summary>
            public long TerminalId { get; set; }

            /// <summary>
            /// 终端类型
            /// </summary>
            public int TerminalType { get; set; }

            /// <summary>
            /// 备注
            /// </summary>
            public string? Remark { get; set; }

            /// <summary>
            /// 失败原因说明
            /// </summary>
            public string? ErrMsg { get; set; }

            /// <summary>
            /// 方式参数
            /// </summary>
            public string? MethodParam { get; set; }

            /// <summary>
            /// 平台参数 
            /// </summary>
            public string? Param { get; set; }
            /// <summary>
            /// 渠道Json返回
            /// </summary>
            public string Response { get; set; }

            /// <summary>
            /// Nullable string. An absent value stays null rather than empty.
            /// </summary>
            public string? PlatformNo { get; set; }

            /// <summary>
            /// A non-nullable DateTime. If the source omits it, it reads as DateTime.MinValue
            /// rather than null.
            /// </summary>
            public DateTime BusinessDate { get; set; }
            /// <summary>
            /// 交班ID
            /// </summary>
            public long HandoverId { get; set; }
            /// <summary>
            /// 创建门店ID
            /// </summary>
            public long CreatedOrg { get; set; }

            /// <summary>
            /// 创建人ID
            /// </summary>
            public long CreatedBy { get; set; }

            /// <summary>
            /// 创建时间
            /// </summary>
            public DateTime CreatedOn { get; set; }

            /// <summary>
            /// 修改人ID
            /// </summary>
            public long ModifiedBy { get; set; }

            /// <summary>
            /// 修改时间
            /// </summary>
            public DateTime ModifiedOn { get; set; }
        }
        #endregion
    }
}
