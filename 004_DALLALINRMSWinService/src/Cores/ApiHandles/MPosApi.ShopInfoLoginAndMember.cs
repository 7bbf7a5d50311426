/*
 * Exposes shop-info, login, pending-order and member endpoints of the MPosApi controller, each
 * registered under a dotted name through the Api attribute. Every action follows the same path: it
 * builds an MPosService instance from the current Request, awaits one service call with its
 * arguments passed through unchanged, and wraps the returned data in Success with the message
 * "ok". No action catches exceptions or holds state of its own. Apart from the service call, the
 * actions differ only in which Skip attributes they carry.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi : BaseApi
    {

        /// <summary>
        /// This action carries SkipHandover and SkipSign but not SkipAuthorize, unlike
        /// GetShopInfoFromCloud and InitShopInfoByLAN, which carry all three.
        /// </summary>
        [Api("DALLALIN.MPOS.GetShopInfoForSwitch")]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> GetShopInfoForSwitch()
        {
            // It takes no input, and whatever the service returns becomes the response data
            // unchanged.
            var res = await MPosService.Instance(Request).GetShopInfoForSwitch();
            return Success("ok", res);
        }

        /// <summary>
        /// 远程结账用户信息获取
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetShopInfoFromCloud")]
        [SkipAuthorize]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> GetShopInfoFromCloud(GetShopInfoFromCloudRequest request)
        {
            // The request model goes straight to the service with no checks here, so any
            // validation has to happen inside the service.
            var res = await MPosService.Instance(Request).GetShopInfoFromCloud(request);
            return Success("ok", res);
        }
        /// <summary>
        /// 挂单数量统计查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSnackHangOrderCount")]
        public async Task<IActionResult> GetSnackHangOrderCount(SnackHangOrderCountRequest requestData)
        {
            var res = await MPosService.Instance(Request).GetSnackHangOrderCount(requestData);
            return Success("ok", res);
        }
        /// <summary>
        /// 挂单列表查询
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSnackHangOrderList")]
        public async Task<IActionResult> GetSnackHangOrderList(SnackHangOrderListRequest requestData)
        {
            var res = await MPosService.Instance(Request).GetSnackHangOrderList(requestData);
            return Success("ok", res);
        }
        /// <summary>
        /// 获取当前可用的储值活动
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetStoredValueActivityList")]
        public async Task<IActionResult> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
        {
            // Both ids arrive as separate parameters rather than in a request model, and they
            // reach the service in the same order.
            var res = await MPosService.Instance(Request).GetStoredValueActivityList(cardLevelId, cardTypeId);
            return Success("ok", res);
        }

        [Api("DALLALIN.MPOS.InitShopInfoByLAN")]
        [SkipAuthorize]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> InitShopInfoByLAN()
        {
            // The action name and the service method name differ: the action calls the service's
            // async LAN variant.
            var res = await MPosService.Instance(Request).GetInitShopInfoByLANAsync();
            return Success("ok", res);
        }

        /// <summary>
        /// 员工登录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.Login")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> Login(LoginRequest requestData)
        {
            // Login carries SkipAuthorize and SkipHandover but not SkipSign, so unlike the three
            // shop-info actions it is not marked to skip signing.
            var res = await MPosService.Instance(Request).LoginAsync(requestData);
            return Success("ok", res);
        }
        /// <summary>
        /// 会员卡登录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.MemberLogin")]
        public async Task<IActionResult> MemberLogin(MemberLoginRequest requestData)
        {
            // MemberLogin and MemberOpenCard carry no Skip attributes at all, the same as the
            // pending-order and stored-value actions.
            var res = await MPosService.Instance(Request).MemberLogin(requestData);
            return Success("ok", res);
        }
        /// <summary>
        /// 会员开卡
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.MemberOpenCard")]
        public async Task<IActionResult> MemberOpenCard(MposMemberOpenCardRequest request)
        {
            var res = await MPosService.Instance(Request).MemberOpenCard(request);
            return Success("ok", res);
        }
    }
}
