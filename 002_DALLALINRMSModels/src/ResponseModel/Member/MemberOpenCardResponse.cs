using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员开卡
    /// </summary>
    public class MemberOpenCardResponse
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string CardLevelName { get; set; }

        /// <summary>
        /// 会员卡等级ID
        /// </summary>
        public long CardLevelId { get; set; }

        /// <summary>
        /// 会员类型Id
        /// </summary>
        public long CardTypeId { get; set; }

        /// <summary>
        /// 会员类型名称
        /// </summary>
        public string CardTypeName { get; set; }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 会员手机号码
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 开卡门店Id
        /// </summary>
        public long OpenCardOrgId { get; set; }
        /// <summary>
        /// 开卡门店名称
        /// </summary>
        public string OpenCardOrgName { get; set; }

        /// <summary>
        /// 是否跳转到充值页面
        /// true：充值，false：不充值
        /// </summary>
        public bool IsGoRecharge { get; set; }
    }
}
