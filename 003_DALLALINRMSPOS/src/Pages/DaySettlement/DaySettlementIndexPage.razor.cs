/*
 * Holds the day-settlement screen's selected tab index and returns to the navigation menu; the tab
 * switch only stores the index.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.DaySettlement;

[Route("/daysettlement-index")]

public partial class DaySettlementIndexPage : BasePage
{
    int tabIndex = 0;

    void GoHome()
    {
        NavigateToPage("navigation-menu");
    }

    void OnSwitchTab(int tab)
    {
        tabIndex = tab;
    }
}
