using System.Threading.Tasks;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
}
