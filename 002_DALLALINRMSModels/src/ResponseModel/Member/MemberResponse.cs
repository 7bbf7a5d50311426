/*
 * Carries a member's Id and name together with a list of card-type dropdown options for that
 * member.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    public class MemberResponse
    {
        /// <summary>
        /// 会员信息
        /// </summary>
        public long MemberId { get; set; }
        public string MemberName { get; set; }
        /// <summary>
        /// 价卡类型
        /// </summary>
        public List<DropDownResponseVModel> CardTypes { get; set; }
    }
}
