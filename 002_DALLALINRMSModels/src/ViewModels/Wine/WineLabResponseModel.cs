/*
 * Returns expiry label options and location options as two lists, each null unless assigned.
 */
namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineLabResponseModel
    {
        public List<WineExpiredLabParamModel> ExpiredLabItems { get; set; }

        public List<WineLocationParamModel> LocationItems { get; set; }
    }
}
