/*
 * Input for creating a member with a card. It combines personal details, tag ids, card type and
 * level, and an optional card password.
 */
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    public class MemberCardCreateParamModel
    {
        public string Mobile { get; set; }
        public string MemberName { get; set; }
        public int Sex { get; set; }
        public DateTime? Birthday { get; set; }
        /// <summary>
        /// Defaults to 1 when the caller omits it.
        /// </summary>
        public int BirthdayType { get; set; } = 1;

        public string Address { get; set; }
        /// <summary>
        /// No list is created here, so this stays null unless supplied.
        /// </summary>
        public List<long> TagIds { get; set; }

        /// <summary>
        /// 会员卡类型Id
        /// </summary>
        public long CardTypeId { get; set; }
        /// <summary>
        /// 会员卡等级Id
        /// </summary>
        public long CardLevelId { get; set; }
        /// <summary>
        /// 会员充值卡密码
        /// </summary>
        public string? Password { get; set; }

        public string Remark { get; set; }
    }
}
