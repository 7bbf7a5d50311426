/*
 * Holds what moving a deposit from an origin consumption to an aim consumption needs: each of the
 * three orders by id and serial.
 */
namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    public class DepositChangeConsumptionParamModel
    {
        public long DepositOrderId { get; set; }
        public string DepositSerial { get; set; }
        public long OriginConsumptionId { get; set; }
        public string OriginConsumptionSerialNumber { get; set; }

        public long AimConsumptionId { get; set; }
        public string AimConsumptionSerialNumber { get; set; }
    }
}
