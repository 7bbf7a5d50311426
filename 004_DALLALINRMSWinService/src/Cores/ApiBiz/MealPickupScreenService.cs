/*
 * Serves the meal pickup screen's API: one method builds the screen's terminal configuration from
 * shop settings and the cached offline config, the other fetches the items to display. Each
 * instance is built per HTTP request through the static factory, which keeps the request in
 * _request.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MealPickupScreen;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 叫号屏
    /// </summary>
    public class MealPickupScreenService : BaseWebApiServiceFacade
    {
        public static MealPickupScreenService Instance(HttpRequest request)
        {
            return new MealPickupScreenService(request);
        }

        private MealPickupScreenService(HttpRequest b)
        {
            _request = b;
        }

        /// <summary>
        /// 叫号屏配置
        /// </summary>
        internal async Task<MealPickupScreenConfig> RegisterTerminalAsync()
        {
            return new MealPickupScreenConfig() 
            { 
                Mac = DataCache.Instance.OfflineConfig.ApiRunFlag,
                ShopCode = ShopConfig.Instance.ShopCode,
                ShopName = ShopConfig.Instance.ShopName,
                ShopKey = ShopConfig.Instance.ShopKey,
                OrgId = ShopConfig.Instance.OrgId,
                BrandId = ShopConfig.Instance.BrandId,
                LocalHost = $"http://{DataCache.Instance.OfflineConfig.ServiceIPList?.FirstOrDefault()}:{DataCache.Instance.OfflineConfig.WebAPIPort}"
            };
        }
        
        /// <summary>
        /// 获取信息
        /// </summary>
        internal async Task<MealPickupDataVModel> LoadDataAsync()
        {
            // A new TakeNumberService is created on every call.
            return await new TakeNumberService().GetMealPickupScreenItems();
        }
    }
}
