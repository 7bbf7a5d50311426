/*
 * Defers initialization entirely to BasePage and adds no state or behavior.
 */
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Report
{
    public partial class ReportSettingPage : BasePage
    {
        protected override Task OnInitializedAsync()
        {

            return base.OnInitializedAsync();
        }
    }
}
