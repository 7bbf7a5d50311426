using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 购买权益卡详情
    /// </summary>
    public class MemberBuyEquitiesCardDetailResponse
    {
        /// <summary>
        /// 交易单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 核销单号
        /// </summary>
        public string VoucherNo { get; set; }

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
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡等级
        /// </summary>
        public string CardLevelName { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime BuyDate { get; set; }

        /// <summary>
        /// 权益卡名称
        /// </summary>
        public string EquitiesCardName { get; set; }

        /// <summary>
        /// 权益卡等级名称
        /// </summary>            
        public string GearPositionName { get; set; }

        /// <summary>
        /// 退款时间
        /// </summary>
        public DateTime? RefundTime { get; set; }
        /// <summary>
        /// 权益卡天数
        /// </summary>
        public long Days { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        public TerminalType SourceType { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreatedName { get; set; }

        /// <summary>
        /// 操作门店
        /// </summary>
        public string OrgName { get; set; }
    }
}
