/*
 * Exposes the ordering-terminal operations (cloud shop binding, staff and member login, member
 * cards and recharge, table opening, order operations, meal preparation, coupons and consumption
 * history) as API actions. Each action passes the current Request to EMenuService.Instance, awaits
 * one service method with the request model unchanged, and hands its result to Success with the
 * message "ok". The actions keep no state of their own and need no call order among themselves.
 * The Skip attributes differ per action and mark which checks that action is exempt from.
 */
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.MPos;
using System.Threading.Tasks;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// 点餐端API接口处理类
    /// </summary>
    public partial class EMenuApi : BaseApi
    {
        /// <summary>
        /// 云端绑定
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.GetShopInfoFromCloud")]
        [SkipAuthorize]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> GetShopInfoFromCloud(GetShopInfoFromCloudRequest request)
        {
            // This is the only action here that carries SkipSign as well as SkipAuthorize and
            // SkipHandover, so it is the one reached before the terminal has any binding or login.
            var result = await EMenuService.Instance(Request).GetShopInfoFromCloud(request);
            // The service result goes back unchanged as the payload; every action in this class
            // uses the same literal "ok" message.
            return Success("ok", result);
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.Login")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> Login(LoginRequest requestData)
        {
            // Skips authorization and handover but not the signature check, so the caller must
            // already sign requests. The service method called is LoginAsync, not Login.
            var result = await EMenuService.Instance(Request).LoginAsync(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// 3.4 获取可用的储值活动列表
        /// </summary>
        /// <param name="cardLevelId"></param>
        /// <param name="cardTypeId"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.GetStoredValueActivityList")]
        public async Task<IActionResult> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
        {
            // Takes two plain long ids instead of a request model and forwards them in the same
            // order: card level first, then card type.
            var result = await EMenuService.Instance(Request).GetStoredValueActivityList(cardLevelId, cardTypeId);
            return Success("ok", result);
        }

        /// <summary>
        /// 会员登录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.MemberLogin")]
        public async Task<IActionResult> MemberLogin(MemberLoginRequest requestData)
        {
            // Carries no Skip attributes, so the member login runs under the normal authorization,
            // handover and signature checks.
            var result = await EMenuService.Instance(Request).MemberLogin(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 会员开卡
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.MemberOpenCard")]
        public async Task<IActionResult> MemberOpenCard(MposMemberOpenCardRequest request)
        {
            // The MPos card-opening request model goes to the service as is, so this action shares
            // its input shape with the MPos side.
            var result = await EMenuService.Instance(Request).MemberOpenCard(request);
            return Success("ok", result);
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.MemberRecharge")]
        public async Task<IActionResult> MposMemberRecharge(MPosMemberRechargeRequest request)
        {
            // The C# method is named MposMemberRecharge, but the Api attribute registers it as
            // "DALLALIN.EMenu.MemberRecharge", and it calls the service's MemberRecharge.
            var result = await EMenuService.Instance(Request).MemberRecharge(request);
            return Success("ok", result);
        }

        /// <summary>
        /// 开台
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.OpenTable")]
        public async Task<IActionResult> OpenTable(AddOrderVModel requestData)
        {
            // Opening a table takes the full AddOrderVModel order view model, not a dedicated
            // table request.
            var result = await EMenuService.Instance(Request).OpenTable(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 订单操作（转台、拆桌、催单、预结、结算银联支付）
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.OrderOperation")]
        public async Task<IActionResult> OrderOperation(OrderOperationRequest requestData)
        {
            // One endpoint covers several order actions (table transfer, table split, rush order,
            // pre-settlement, UnionPay settlement); the service picks among them from the
            // OrderOperationRequest contents.
            var result = await EMenuService.Instance(Request).OrderOperation(requestData);
            return Success("ok", result);
        }


        /// <summary>
        /// 4.14 备餐
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.PrepareAmount")]
        public async Task<IActionResult> PrepareAmount(PrepareAmountRequest requestData)
        {
            // Forwards the meal-preparation request to the service's PrepareAmount and returns
            // what it gives back.
            var result = await EMenuService.Instance(Request).PrepareAmount(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 4.15 推消息给小程序待领优惠券
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.PushCoupon")]
        public async Task<IActionResult> PushCoupon(MPosPushCouponRequest request)
        {
            // Forwards the coupon push request to the service, which handles the message to the
            // mini program.
            var result = await EMenuService.Instance(Request).PushCoupon(request);
            return Success("ok", result);
        }

        /// <summary>
        /// 核销优惠卷（券码列表）
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryAndSaveCoupons")]
        public async Task<IActionResult> QueryAndSaveCoupons(MPosQueryAndSaveCouponsRequest requestData)
        {
            // Calls the async-suffixed QueryAndSaveCouponsAsync, which takes the coupon code list
            // in the request.
            var result = await EMenuService.Instance(Request).QueryAndSaveCouponsAsync(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 获取会员的消费记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryConsumeList")]
        public async Task<IActionResult> QueryConsumeList(MPosMemberPageRequest request)
        {
            // Uses the same paged MPosMemberPageRequest as QueryMemberCouponList below; both
            // differ only in the service method they call.
            var result = await EMenuService.Instance(Request).QueryConsumeList(request);
            return Success("ok", result);
        }

        /// <summary>
        /// 查询会员卡包卷列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<IActionResult> QueryMemberCouponList(MPosMemberPageRequest request)
        {
            // Carries no Api attribute, so this action has no "DALLALIN.EMenu" name of its own,
            // unlike every other action here.
            var result = await EMenuService.Instance(Request).QueryMemberCouponList(request);
            return Success("ok", result);
        }
    }
}
