/*
 * Carries a batch id and a count for a batch operation.
 */
namespace DALLALIN.RMS.Models.ParamModel.Expiry
{
    public class ExpiryBatchOperationParamModel
    {
        public long BatchId { get; set; }
        public int Num { get; set; }
    }
}
