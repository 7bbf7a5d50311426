using Microsoft.AspNetCore.Components;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

[Route("/table-index")]
public partial class DiningTablePage : DALLALIN.RMS.POS.Components.Cores.BasePage, DALLALIN.RMS.POS.Cores.IOrderDishInteractive
{
}
