using Microsoft.AspNetCore.Http;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        private const int TableOrderVersionHistoryLimit = 20;

        /// <summary>
        /// 按当前请求创建服务实例，请求之间不共享
        /// </summary>
        public static MPosService Instance(HttpRequest request)
        {
            return new MPosService(request);
        }

        protected MPosService(HttpRequest request)
        {
            _request = request;
        }
    }
}
