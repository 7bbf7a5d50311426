using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员卡积分流水
    /// </summary>
    public class MemberCardScoreFlowResponse
    {
        /// <summary>
        /// 业务类型 充值、购买权益卡、退款...
        /// </summary>
        public BusinessType BusinessType { get; set; }

        /// <summary>
        /// 业务类型描述
        /// </summary>
        public string BusinessTypeStr { get => BusinessType.GetDescription(); }

        /// <summary>
        /// 业务表Id
        /// </summary>
        public long BusinessId { get; set; }

        /// <summary>
        /// 业务表单号
        /// </summary>
        public string BusinessNo { get; set; }

        /// <summary>
        /// 是否增加 1：增加  0：扣减
        /// </summary>
        public int IsAdd { get; set; }

        /// <summary>
        /// 变更前积分
        /// </summary>
        public decimal PreScore { get; set; }

        /// <summary>
        /// 本次变更积分
        /// </summary>
        public decimal ChangeScore { get; set; }

        /// <summary>
        /// 变更后积分
        /// </summary>
        public decimal AfterScore { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreatedName { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
