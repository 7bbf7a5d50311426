/*
 * Serves a meal pickup screen through two endpoints that skip the authorization and handover
 * checks; each gets a service for the current request, awaits one call, and returns its result in
 * a success response marked "ok".
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MealPickupScreen;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public class MealPickupScreenApi : BaseApi
    {

        /// <summary>
        /// 获取配置信息 
        /// </summary>
        [Api("DALLALIN.MPOS.MealPickupScreen.GetConfig")]
        [SkipAuthorizeAttribute]
        [SkipHandover]
        public async Task<IActionResult> GetConfig( )
        {
            // The configuration comes from the terminal registration call, so every config request
            // also runs that registration.
            MealPickupScreenConfig data = await MealPickupScreenService.Instance(this.Request).RegisterTerminalAsync();

            return Success("ok", data);
        }
         

        /// <summary>
        /// 获取餐品信息 
        /// </summary>
        [Api("DALLALIN.MPOS.MealPickupScreen.GetMealPickupData")]
        [SkipAuthorizeAttribute]
        [SkipHandover]
        public async Task<IActionResult> GetMealPickupData()
        {
            // The returned model is passed through unchanged as the response data.
            MealPickupDataVModel data = await MealPickupScreenService.Instance(this.Request).LoadDataAsync();

            return Success("ok", data);
        }
 

    }
}
