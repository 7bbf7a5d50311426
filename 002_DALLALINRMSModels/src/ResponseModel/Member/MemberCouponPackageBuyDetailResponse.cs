using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 优惠券包购买详情
    /// </summary>
    public class MemberCouponPackageBuyDetailResponse
    {
        /// <summary>
        /// 交易单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 充值单号
        /// </summary>
        public string VoucherNo { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 会员卡id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡等级
        /// </summary>
        public string CardLevelName { get; set; }
        /// <summary>
        /// 退款时间
        /// </summary>
        public DateTime? RefundTime { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime BuyDate { get; set; }

        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string CouponPackageName { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        public TerminalType SourceType { get; set; }

        /// <summary>
        /// 充值状态
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; }

        /// <summary>
        /// 总生成张数
        /// </summary>
        public long TotalCouponCount { get; set; }

        /// <summary>
        /// 已领张数
        /// </summary>
        public long UsedCouponCount { get; set; }

        /// <summary>
        /// 未领张数
        /// </summary>
        public long UnusedNumCouponCount { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreatedName { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public string? OrgName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Reason { get; set; }
    }
}
