/*
 * Pairs a wine-save order's id and number with its WineSaveOrderStatus.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WinSaveResponseModel
    {
        public long WineSaveOrderId { get; set; }

        public string WineSaveOrderNumber { get; set; }

        public WineSaveOrderStatus Status { get; set; }
    }
}
