using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 实体卡注销对应的充值金额退款参数
    /// </summary>
    public class RevokeCardRechargeParam : BasePaymentParamModel
    {
        /// <summary>
        /// 订单流水号
        /// </summary>
        public string VoucherNo { get; set; }
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; } = 0;
        /// <summary>
        /// 会员Id
        /// </summary>
        public long MemberId { get; set; } = 0;
        /// <summary>
        /// 是否整单退款（礼品卡相关订单只能整单退款）,、注销会员卡时都按照整单退款，只筛选出来可以整单退款的订单进行退款。
        /// </summary>
        public bool IsEntireOrder { get; set; } = true;
        /// <summary>
        /// 是否退款全部金额（退款金额不能大于可退款总额）
        /// </summary>
        public bool IsRefundAllAmount { get; set; } = true;
        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; } = 0;
        /// <summary>
        /// 自有资金
        /// </summary>
        public decimal SelfAmount { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveAmount { get; set; }
        /// <summary>
        /// 退款积分
        /// </summary>
        public decimal RefundScore { get; set; }
        /// <summary>
        /// 退款原因
        /// </summary>
        public long ReasonId { get; set; } = 0;
        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// 原订单id,系统根据原订单，结合操作员权限，查可退款原单。webpos、收银线上默认值为0
        /// </summary>
        public long OrderId { get; set; }
    }
}
