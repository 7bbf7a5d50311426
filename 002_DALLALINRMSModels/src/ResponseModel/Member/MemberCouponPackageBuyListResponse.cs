using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 优惠券包购买列表
    /// </summary>
    public class MemberCouponPackageBuyListResponse
    {
        /// <summary>
        /// 主键id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 购买单号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardFaceNumber { get; set; }

        /// <summary>
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 优惠券包名称
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// 购买金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperateTime { get; set; }

        /// <summary>
        /// 充值状态
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        public TerminalType SourceType { get; set; }

        /// <summary>
        /// 操作人Id
        /// </summary>
        public long CreatedBy { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreatedName { get; set; }

        /// <summary>
        /// 创保单时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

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
