using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 购买权益卡记录
    /// </summary>
    public class MemberBuyEquitiesCardResponse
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
        /// 核销单号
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
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime BuyDate { get; set; }

        /// <summary>
        /// 权益卡名称
        /// </summary>
        public string EquitiesCardName { get; set; }
        /// <summary>
        /// 权益卡档位名称
        /// </summary>            
        public string GearPositionName { get; set; }
        /// <summary>
        /// 购买获得积分
        /// </summary>
        public int GiftScore { get; set; }
        /// <summary>
        /// 购买获赠的券
        /// </summary>
        public string GiftCoupon { get; set; }
        /// <summary>
        /// 执行状态
        /// </summary>
        public int ExecuteStatus { get; set; }
        /// <summary>
        /// 执行异常原因
        /// </summary>
        public string ExecuteErrorMsg { get; set; }
        /// <summary>
        /// 会员卡等级名称
        /// </summary>
        public string CardLevelName { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal PayAmount { get; set; }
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
        /// 创建人
        /// </summary>
        public string? CreatedName { get; set; }
        /// <summary>
        /// 退款人
        /// </summary>
        public string? RefundName { get; set; }

        /// <summary>
        /// 操作门店
        /// </summary>
        public string OrgName { get; set; }
    }
}
