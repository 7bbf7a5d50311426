/*
 * Declares an empty class: no fields, and its parameterless constructor does nothing.
 */
namespace DALLALIN.RMS.POS.Pages.PreOrderMenu
{
    public class EditPreOrderMenuDialogResult
    {
        public EditPreOrderMenuDialogResult()
        {

        }

    }
}
