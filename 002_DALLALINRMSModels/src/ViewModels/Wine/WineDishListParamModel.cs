/*
 * Extends BaseListParamModel with a WineDishScene scenario and an optional nullable search
 * keyword.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineDishListParamModel : BaseListParamModel
    {
        public WineDishScene UseScenario { get; set; }

        public string? SearchKeyWord { get; set; }
    }
}
