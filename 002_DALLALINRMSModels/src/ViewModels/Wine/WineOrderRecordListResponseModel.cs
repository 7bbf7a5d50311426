/*
 * Returns one page of operation records together with a count for each operation type. Each record
 * extends WineOrderRecordItem with the order number, operating organisation, customer details,
 * expiry time and remark.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Helpers;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineOrderRecordViewModel: WineOrderRecordItem
    {
        public string WineSaveOrderNumber { get; set; }

        public string OperOrgName { get; set; }

        public string CustomerName { get; set; }

        public string CustomerPhone { get; set; }

        public DateTime ExpireTime { get; set; }

        public string Remark { get; set; }
    }

    public class WineOrderRecordListSummaryResponseModel
    {
        public PagedList<WineOrderRecordViewModel> PagedList { get; set; }

        public List<OperateTypeCountItem> OperateTypeCountList { get; set; }

        public class OperateTypeCountItem
        {
            public WineSaveOperateType OperateType { get; set; }

            /// <summary>
            /// Appends the count to the display name, so a type displayed as "T" with Count 3 reads
            /// "T(3)".
            /// </summary>
            public string OperateTypeDesc => $"{OperateType.GetEnumDisplayName()}({Count})";

            public int Count { get; set; }
        }
    }
}
