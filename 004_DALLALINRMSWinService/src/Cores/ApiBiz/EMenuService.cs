/*
 * Gives the e-menu a per-request MPosService subclass, creatable only through its static Instance
 * factory.
 */
using Microsoft.AspNetCore.Http;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public class EMenuService:MPosService
    {
        public static new EMenuService Instance(HttpRequest request){
            return new EMenuService(request);
        }

        private EMenuService(Microsoft.AspNetCore.Http.HttpRequest by) : base(by)
        {
        }
    }
}
