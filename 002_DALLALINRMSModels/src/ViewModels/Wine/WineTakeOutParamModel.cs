/*
 * Describes a take-out request for a wine-save order, identified by its id and number. It carries
 * a business number, a remark, and per-line quantities keyed by the saved dish line's id.
 */
namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public record WineTakeOutParamModel
    {
        public long WineSaveOrderId { get; set; }

        public string WineSaveOrderNumber { get; set; }

        public string BusinessNo { get; set; }

        public string Remark { get; set; }

        public List<WineTakeOutDishItem> WineTakeOutDishItems { get; set; }
    }

    public class WineTakeOutDishItem
    {
        public long WineSaveOrderDishId { get; set; }

        public long DishId { get; set; }

        public string DishName { get; set; }

        public decimal TakeOutQuantity { get; set; }

        public int IsOpeningBottle { get; set; }
    }
}
