/*
 * Paged query for one card's account flows, filtered by business type and a begin-to-end time
 * window.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    public class QueryAccountFlowPageListParamModel : BaseListParamModel
    {
        public long CardId { get; set; }

        public BusinessType BusinessType { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
