/*
 * HTTP endpoints for an electronic menu, each tagged with an Api attribute that names its route.
 * Every handler except the test one gets a per-request service object from
 * EMenuService.Instance(Request) and hands it the request model. It then wraps any return value in
 * this.Success("ok", ...), or sends "ok" alone when the service call returns nothing. The handlers
 * keep no state between calls, so the service decides all business rules and any call order. The
 * sale-out update is the only handler that decodes its input itself, decompressing and parsing it
 * before the service sees it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class EMenuApi : BaseApi
    {

        /// <summary>
        /// Test endpoint for checking that the service is reachable; SkipAuthorize and SkipSign let
        /// it answer without authorization or a request signature.
        /// </summary>
        [Api("DALLALIN.EMenu.Test")]
        [SkipAuthorize]
        [SkipSign]
        public async Task<IActionResult> ReturnOk()
        {
            // Task.FromResult turns the synchronous Success result into a Task, so this handler
            // has the same async signature as the others.
            return await Task.FromResult<IActionResult>(this.Success("ok"));
        }

        [Api("DALLALIN.EMenu.VerifyPower")]
        public async Task<IActionResult> VerifyPower(PosOperateType operateType)
        {
            // The power check runs synchronously, and the flag it returns for the given operation
            // type is sent back as the response data.
            var flag = EMenuService.Instance(Request).VerifyPower(operateType);
            return this.Success("ok" , flag);
        }

        [Api("DALLALIN.EMenu.VerifyCardPwd")]
        public async Task<IActionResult> VerifyCardPwd([FromBody] VerifyCardPwdRequest requestData)
        {
            // The card password check result goes back to the caller unchanged as the data of the
            // success response.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).VerifyCardPwd(requestData);
            return this.Success("ok" , result);
        }
        /// <summary>
        /// 移交储值卡
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.TransferDeposit")]
        public async Task<IActionResult> TransferDeposit([FromBody] DepositOrderTransferParamModel requestData)
        {
            // The service's result for the stored-value card transfer is returned as the response
            // data.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).TransferDeposit(requestData);
            return this.Success("ok" , result);
        }
        /// <summary>
        /// 更新是否要勾选必点菜
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UpdateHasCheckMustDishStatus")]
        public async Task<IActionResult> UpdateHasCheckMustDishStatus([FromBody] UpdateHasCheckMustDishStatusRequest requestData)
        {
            // The caller gets only "ok" here, because the must-order dish status update returns no
            // data.
            await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).UpdateHasCheckMustDishStatus(requestData);
            return this.Success("ok");
        }
        /// <summary>
        /// 验证会员输入的验证码是否正确
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ValidMemberVerifyCode")]
        public async Task<IActionResult> ValidMemberVerifyCode([FromBody] ValidMemberVerifyCodeRequest requestData)
        {
            // The route is ValidMemberVerifyCode, but it calls the service method ValidVerifyCode;
            // its result is returned as the data.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).ValidVerifyCode(requestData);
            return this.Success("ok" , result);
        }
        /// <summary>
        /// 修改会员信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UpdateMember")]
        public async Task<IActionResult> UpdateMember([FromBody] MPosMemberEditRequest request)
        {
            // The value the member update returns is sent back to the client as the response data.
            var card = await EMenuService.Instance(Request).UpdateMember(request);
            return this.Success("ok" , card);
        }
        /// <summary>
        /// 更新套餐售罄数量
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UpdateSaleoutLeftNum")]
        public async Task<IActionResult> UpdateSaleoutLeftNum(CompressedDataRequest compressed)
        {
            // The payload arrives as a zstd-compressed string in compressed.data. It must be
            // decompressed to JSON text first, because deserializing the compressed string
            // directly would not yield the request model.
            var str = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            // The decompressed JSON is parsed with Newtonsoft into the request model before the
            // service is called.
            UpdateSaleoutLeftNumRequest requestData = JsonConvert.DeserializeObject<UpdateSaleoutLeftNumRequest>(str);
            await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).UpdateSaleoutLeftNum(requestData);
            return this.Success("ok");
        }

        /// <summary>
        /// 使用优惠券
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UseCoupons")]
        public async Task<IActionResult> UseCoupons([FromBody] MPosUseCouponsRequest requestData)
        {
            // The caller gets only "ok" here, because applying the coupons returns no data.
            await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).UseCoupons(requestData);
            return this.Success("ok");
        }
        /// <summary>
        /// 使用储值
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UseDeposit")]
        public async Task<IActionResult> UseDeposit([FromBody] MPosUseDepositRequest requestData)
        {
            // The result of the stored-value deduction is returned to the caller.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).UseDeposit(requestData);
            return this.Success("ok" , result);
        }
        /// <summary>
        /// 第三方验证KEY
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ThirdGroupCouponPrepare")]
        public async Task<IActionResult> ThirdGroupCouponPrepare([FromBody] ThirdGroupCouponPrepareRequest requestData)
        {
            // The prepare step's result is returned as the data of the success response.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).ThirdGroupCouponPrepare(requestData);
            return this.Success("ok" , result);
        }
        /// <summary>
        /// 第三方核销
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ThirdGroupCouponVerify")]
        public async Task<IActionResult> ThirdGroupCouponVerify(ThirdGroupCouponVerifyRequest requestData)
        {
            // Although the route is named Verify, it calls the service's ThirdGroupCouponPay
            // method, and the payment result becomes the response data.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).ThirdGroupCouponPay(requestData);
            return this.Success("ok" , result);
        }
        /// <summary>
        /// 演示订单切换
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ToggleTestOrder")]
        public async Task<IActionResult> ToggleTestOrder([FromBody] MPosToggleTestRequest requestData)
        {
            // The service's MPosToggleTestAsync result for the demo order toggle is returned as
            // the data.
            var result = await DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService.Instance(Request).MPosToggleTestAsync(requestData);
            return this.Success("ok" , result);
        }
    }
}
