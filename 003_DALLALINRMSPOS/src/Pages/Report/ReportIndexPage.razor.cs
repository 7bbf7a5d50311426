/*
 * Report index page that tracks the selected tab: OnTabChanged stores whatever value it receives,
 * and initialization defers entirely to BasePage.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Pages.Order;

namespace DALLALIN.RMS.POS.Pages.Report
{
    [Route("/report-index")]
    public partial class ReportIndexPage : BasePage
    {
        /// <summary>
        /// Currently selected tab, starting at 1; OnTabChanged overwrites it directly.
        /// </summary>
        private int TabIndex = 1;


        protected override Task OnInitializedAsync()
        {

            return base.OnInitializedAsync();
        }


        private void OnTabChanged(int val)
        {
            TabIndex = val;
        }
    }
}
