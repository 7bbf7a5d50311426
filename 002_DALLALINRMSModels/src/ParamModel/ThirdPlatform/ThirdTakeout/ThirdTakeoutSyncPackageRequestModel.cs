/*
 * Paged request that adds one event id, SinceEventId, to the base list parameters.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    public class ThirdTakeoutSyncPackageRequestModel : BaseListParamModel
    {
        public long SinceEventId { get; set; }
    }
}
