/*
 * Extends BaseListParamModel with a time range, customer and dish names, an operation type and an
 * int cross-store flag for listing operation records.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineOrderRecordListParamModel : BaseListParamModel
    {
        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public string CustomerName { get; set; }

        public string DishName { get; set; }

        public WineSaveOperateType OperateType { get; set; }

        public int IsCross { get; set; }
    }
}
