/*
 * Names a deposit order and a consumption, each by id and serial number; IsBindConsumption starts
 * as 1.
 */
namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
    public record DepositBindConsumptionParamModel
    {
        public long DepositOrderId { get; set; }
        public string DepositSerial { get; set; }
        public long ConsumptionId { get; set; }
        public string ConsumptionSerialNumber { get; set; }

        public int IsBindConsumption { get; set; } = 1;
    }
}
