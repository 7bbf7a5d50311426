namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// Opens a card of the given type and level for an existing member.
    /// </summary>
    public class MemberOpenCardParamModel
    {
        /// <summary>
        /// 会员Id
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 会员卡类型Id
        /// </summary>
        public long CardTypeId { get; set; }
        /// <summary>
        /// 会员卡等级Id
        /// </summary>
        public long CardLevelId { get; set; }
    }

    /// <summary>
    /// Quick open that takes only a mobile number and a name.
    /// </summary>
    public class FastOpenCardParamModel
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string MemberName { get; set; }
    }
}
