/*
 * Adds nothing to BaseListParamModel; it only gives the inherited list parameters their own type.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineLabParamModel : BaseListParamModel
    {
    }
}
