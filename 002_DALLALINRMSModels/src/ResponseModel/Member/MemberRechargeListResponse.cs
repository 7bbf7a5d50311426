using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Models.Enums.Invoice;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Recharge order row for the member recharge list. Amounts are decimals in the order's
    /// currency; AfterAmount, SelfAmount and SettlementSelfAmount apply to member stored-value and
    /// points cards, while gift card recharges carry no value for them.
    /// </summary>
    public class MemberRechargeListResponse
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 充值订单号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public BusinessType BusinessType { get; set; }

        /// <summary>
        /// 订单类型Str
        /// </summary>
        public string BusinessTypeStr => BusinessType.GetDescription();

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNumber { get; set; }

        /// <summary>
        /// 支付状态  0：未支付、1：已经支付、2：已关闭、3：已退款
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; }

        /// <summary>
        /// 渠道
        /// </summary>
        public TerminalType SourceType { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal TotalRechargeAmount { get; set; }

        /// <summary>
        /// 到账金额。会员储值卡、积分卡需要；礼品卡储值无该项目
        /// </summary>
        public decimal AfterAmount { get; set; }

        /// <summary>
        /// 自营金额 (会员储值卡、积分卡需要；礼品卡储值无该项目)
        /// </summary>
        public decimal SelfAmount { get; set; }


        /// <summary>
        /// 结算自营金额  (会员储值卡、积分卡需要；礼品卡储值无该项目)
        /// </summary>
        public decimal SettlementSelfAmount { get; set; }

        /// <summary>
        /// 收款时间
        /// </summary>
        public DateTime OperateTime { get; set; }

        /// <summary>
        /// 发票类型
        /// </summary>
        public int InvoiceType { get; set; }

        /// <summary>
        /// 发票状态
        /// </summary>
        public InvoiceStatus InvoiceStatus { get; set; }

        /// <summary>
        /// 销售人员ID
        /// </summary>
        public long SaleId { get; set; }

        /// <summary>
        /// 销售名称
        /// </summary>
        public string SalesName { get; set; }

        /// <summary>
        /// 领卡时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 充值方式（POS 的交易类型：储值充值、售礼品卡、礼品卡充值 ...）
        /// </summary>
        public BusinessType RechargeType { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// 支付方式类型（PaymentPatternType）
        /// </summary>
        public int PaymentPatternType { get; set; }
    }
}
