using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员卡余额流水
    /// </summary>
    public class MemberCardBalanceFlowResponse
    {
        /// <summary>
        /// 余额类型
        /// </summary>
        public BalanceAccountType BalanceAccountType { get; set; }

        /// <summary>
        /// 余额类型描述
        /// </summary>
        public string BalanceAccountTypeStr { get => BalanceAccountType.GetDescription(); }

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
        /// 变更前金额
        /// </summary>
        public decimal PreBalance { get; set; }

        /// <summary>
        /// 本次变更金额
        /// </summary>
        public decimal ChangeMoney { get; set; }

        /// <summary>
        /// 变更后金额
        /// </summary>
        public decimal AfterBalance { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string? CreatedName { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime CreatedOn { get; set; }
    }
}
