/*
 * Result of updating a remaining-sale number: a confirmation flag and the decimal number.
 */
namespace DALLALIN.RMS.Models.ViewModels.Saleout
{
    public class UpdateLeftSaleNumResultViewModel
    {
        public bool IsConfirm { get; set; }
        public decimal Num { get; set; }
    }
}
