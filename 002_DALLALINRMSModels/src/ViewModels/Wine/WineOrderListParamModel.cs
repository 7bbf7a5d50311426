/*
 * Extends BaseListParamModel with an optional keyword, a member id and a WineSaveOrderStatus for
 * the order list.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineOrderListParamModel : BaseListParamModel
    {
        public string? SearchKeyWord { get; set; }

        public long MemberId { get; set; }

        public WineSaveOrderStatus Status { get; set; }
    }
}
