/*
 * Finds the newest valid consumption carrying a given serial number. Blank input returns null
 * without querying.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Dals
{
    public partial class OrderBusiness
    {
        /// <summary>
        /// 按消费单流水号取最新的有效消费单（扫描押金小票时，小票上的押金单号即消费单流水号），没有时返回 null
        /// </summary>
        public PosConsumptionInfo GetConsumptionBySerialNumber(string serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return null;
            }
            // If several valid consumptions share the serial number, ordering newest first makes
            // the latest created one win; First yields null when there is none.
            return GetDb().Queryable<PosConsumptionInfo>()
                .Where(t => t.SerialNumber == serialNumber && t.StatusCode == 1)
                .OrderByDescending(t => t.CreatedOn)
                .First();
        }
    }
}
