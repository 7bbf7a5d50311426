/*
 * Carries the dining table chosen in the dialog, or null if none.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Pages.Snack
{
    public class SelectTableForBrandNoDialogResult
    {
        public BiDiningTableInfo? SelectedTable { get; set; }
    }
}
