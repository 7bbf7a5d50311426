/*
 * Result of a sale-out request: a confirmation flag and an integer sale-out type.
 */
namespace DALLALIN.RMS.Models.ViewModels.Saleout
{
    public class RequestSaleoutResultViewModel
    {
        public bool IsConfirm { get; set; }
        public int SaleoutType { get; set; }
    }
}
