/*
 * Request naming a card and its old and new passwords for a password change.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    public class MemberCardUpdatePwdParamModel
    {
        public long CardId { get; set; }
        public string OldPwd { get; set; }
        public string NewPwd { get; set; }
    }
}
