/*
 * Gives deposit records a display name by turning the stored numeric deposit type into its enum
 * description.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class ConsumptionDepositData
{
    /// <summary>
    /// 押金/订金类型名称（如：消费押金、预订订金）
    /// </summary>
    public string GetDepositTypeName()
    {
        return ((DepositType)DepositType).GetDescription();
    }
}
