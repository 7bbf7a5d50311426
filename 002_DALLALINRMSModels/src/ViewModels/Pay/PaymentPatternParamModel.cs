/*
 * Record pairing payment patterns with a string array; its equality compares these by reference.
 */
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Pay
{
    public record class PaymentPatternParamModel
    {
        public List<BiPaymentPatternInfo> Patterns { set; get; }

        public string[] UpdateProperties { set; get; }
    }
}
