using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 充值详情
    /// </summary>
    public class MemberRechargeDetailResponse
    {
        /// <summary>
        /// 充值id
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// 充值单号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 业务类型  1收银台、2商户桌面端、3商户小程序
        /// </summary>
        public BusinessType BusinessType { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        public string CardFaceNumber { get; set; }

        /// <summary>
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡类型
        /// </summary>
        public string? CardTypeName { get; set; }

        /// <summary>
        /// 会员卡等级
        /// </summary>
        public string? LevelName { get; set; }

        /// <summary>
        /// 充值总金额
        /// </summary>
        public decimal TotalRechargeAmount { get; set; }

        /// <summary>
        /// 充值自有金额
        /// </summary>
        public decimal SelftAmount { get; set; }

        /// <summary>
        /// 充值赠送金额
        /// </summary>
        public decimal GiveAmount { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        public decimal GiveScore { get; set; }

        /// <summary>
        /// 门店自有金
        /// </summary>
        public decimal SettlementSelfAmount { get; set; }
        /// <summary>
        /// 门店赠送金
        /// </summary>
        public decimal SettlementGiveAmount { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string? PaymentPatternName { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperateTime { get; set; }

        /// <summary>
        /// 状态  1充值成功  2充值失败   3充值待执行
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; }
        /// <summary>
        /// 平台来源
        /// </summary>
        public TerminalType SourceType { get; set; }

        /// <summary>
        /// 操作门店
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// 操作人Id
        /// </summary>
        public long CreatedBy { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreatedName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 送券张数
        /// </summary>
        public int GiveCouponCount { get; set; }
        /// <summary>
        /// 已核销张数
        /// </summary>
        public int UsedCouponCount { get; set; }

        /// <summary>
        /// 冲正退还自有
        /// </summary>
        public decimal RefundSelfAmount { get; set; }
        /// <summary>
        /// 冲正退还赠送
        /// </summary>
        public decimal RefundGiveAmount { get; set; }

        /// <summary>
        /// 冲正退还积分
        /// </summary>
        public decimal RefundScore { get; set; }

        /// <summary>
        /// 冲正时间
        /// </summary>
        public DateTime? RefundTime { get; set; }
        /// <summary>
        /// 冲正送券
        /// {"RechargeGiveCoupon":[{"TemplateId":1,"TemplateName":"500减10"},{"GiveCount":2}]}
        /// </summary>
        public List<RechargeGiveCoupon> RefundGiveCoupons { get; set; }
        #region 子类
        /// <summary>
        /// Deserialized from the JSON shown on RefundGiveCoupons. Unlike the recharge response's
        /// type of the same name, it has no CouponTemplateName and no joined text property. The two
        /// nested types are distinct, so they cannot be assigned to each other without mapping.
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
            /// 赠送张数
            /// </summary>
            public int GiveCount { get; set; }
        }
        #endregion
    }
}
