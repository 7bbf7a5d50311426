/*
 * Two point-of-sale update requests: one with full member and card details, and one mobile-only
 * change keyed by member id.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    public class PosMemberUpdateViewModel
    {
        public long MemberId { get; set; }
        public string Mobile { get; set; }
        public long CardId { get; set; }
        public long CardLevelId { get; set; }
        /// <summary>
        /// No default list is created, so this is null unless the caller sends it.
        /// </summary>
        public List<long> TagIds { get; set; }
        public string MemberName { get; set; }
        public int Sex { get; set; }
        public DateTime? Birthday { get; set; }

        public string Address { get; set; }
    }

    public class PosMemberUpdateMobileViewModel
    {
        public long MemberId { get; set; }

        public string Mobile { get; set; }
    }

}
