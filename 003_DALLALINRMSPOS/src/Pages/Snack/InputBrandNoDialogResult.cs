/*
 * Carries the pickup number from InputBrandNoDialog back to its caller.
 */
namespace DALLALIN.RMS.POS.Pages.Snack
{
    public class InputBrandNoDialogResult
    {
        public string? BrandNo { get; set; }
    }
}
