using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 充值
    /// </summary>
    public class MemberRechargeParamModel: BasePaymentParamModel
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }
        /// <summary>
        /// 充值、开卡金额（含赠送、不含发票）
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 充值、开卡赠送余额
        /// </summary>
        public decimal GiftAmount { get; set; }
        /// <summary>
        /// 充值、开卡赠送积分
        /// </summary>
        public decimal GiftScore { get; set; }
        /// <summary>
        /// 充值、开卡发票金额
        /// </summary>
        public decimal InvoiceAmount { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaidIncomeAmount { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public long StaffId { get; set; }
        /// <summary>
        /// 开单备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 不需赠送
        /// </summary>
        public bool IsNoGift { get; set; } 
        /// <summary>
        /// 销售人员
        /// </summary>
        public long SalerId { get; set; }
        /// <summary>
        /// 参与活动ID
        /// </summary>
        public long ActivityId { get; set; } 
        /// <summary>
        /// 柜台编号
        /// </summary>
        public long TapPositionId { get; set; } 
        /// <summary>
        /// 充值渠道
        /// </summary>
        public int PayType { get; set; }
        /// <summary>
        /// 卡充值赠送
        /// </summary>
        public List<CardRechargeGiveParamModel> GiveList { get; set; }
        /// <summary>
        /// 名义金额
        /// </summary>
        public decimal NominalFee { get; set; }
        /// <summary>
        /// 是否开卡
        /// </summary>
        public bool IsOpenCard { get; set; }
        /// <summary>
        /// 开卡时礼品卡ID
        /// </summary>
        public long GiftCardTemplateId { get; set; }
    }

    /// <summary>
    /// 卡充值赠送配置
    /// </summary>
    public class CardRechargeGiveParamModel
    {
        /// <summary>
        ///充值赠送类型
        /// </summary>
        public RechargeGiveType GiveType { get; set; }
        /// <summary>
        /// 关联ID
        /// 例如优惠券包id
        /// </summary>
        public long RelId { get; set; }
        /// <summary>
        /// 赠送数量
        /// </summary>
        public decimal GiveCount { get; set; }
    }
}
