using System.Threading.Tasks;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
    /// <summary>
    /// Marks an open bill as member-checked; the service is resolved per order context so the flag
    /// lands on that bill's handling.
    /// </summary>
    public async Task SetHasMemberChecked(MPosSetHasMemberCheckedRequest request) {

      // Order context type selects which consumption handling applies to this bill.
      var consumptionService = await this.GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
      await consumptionService.SetHasMemberChecked();
  }
}
