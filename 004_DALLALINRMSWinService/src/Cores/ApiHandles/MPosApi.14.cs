using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Api;
using DALLALIN.RMS.Models.ViewModels.Common;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiHandles;
using DALLALIN.RMS.WinService.Cores.ApiBiz;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi:BaseApi
    {
        /// <summary>
        /// Endpoints in this partial class only forward to a service built per call from the
        /// current request, so checks based on request headers happen inside the service.
        /// </summary>
        public async Task<IActionResult> ThirdGroupCouponVerify(ThirdGroupCouponVerifyRequest requestData)
        {
            OrderLogicResult rsp = await MPosService.Instance(this.Request).ThirdGroupCouponVerify(requestData);
            return Success("ok",rsp);
        }

        /// <summary>
        /// The toggled order is whatever the service returns, and it is wrapped as the payload of
        /// an "ok" response.
        /// </summary>
        public async Task<IActionResult> ToggleTestOrder(MPosToggleTestRequest requestData)
        {
            var rsp = await MPosService.Instance(this.Request).ToggleTestOrder(requestData);
            return Success("ok",rsp);
        }

        public async Task<IActionResult> TransferDeposit(DepositOrderTransferParamModel requestData)
        {
            var rsp = await MPosService.Instance(this.Request).TransferDeposit(requestData);
            return Success("ok",rsp);
        }

        public async Task<IActionResult> UpdateHasCheckMustDishStatus(UpdateHasCheckMustDishStatusRequest requestData)
        {
            await MPosService.Instance(this.Request).UpdateHasCheckMustDishStatus(requestData);
            return Success("ok");
        }

        public async Task<IActionResult> UpdateMember(MPosMemberEditRequest request)
        {
            var rsp = await MPosService.Instance(this.Request).UpdateMember(request);
            return Success("ok", rsp);
        }

        /// <summary>
        /// The body is Zstandard-compressed JSON. It must be decompressed before deserializing,
        /// since model binding only sees the compressed data field.
        /// </summary>
        public async Task<IActionResult> UpdateSaleoutLeftNum(CompressedDataRequest compressed)
        {
            var decompressJson = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            // If the JSON literal is "null" the request is null, and it is still passed on to the
            // service unchecked.
            var request = JsonConvert.DeserializeObject<UpdateSaleoutLeftNumRequest>(decompressJson);
            await MPosService.Instance(this.Request).UpdateSaleoutLeftNum(request);
            return Success("ok");
        }

        public async Task<IActionResult> UseCoupons(MPosUseCouponsRequest requestData)
        {
            await MPosService.Instance(this.Request).UseCoupons(requestData);
            return Success("ok");
        }

        /// <summary>
        /// Stored value is applied through the service, and its order result is returned to the
        /// terminal.
        /// </summary>
        public async Task<IActionResult> UseDeposit(MPosUseDepositRequest requestData)
        {
            OrderLogicResult rsp = await MPosService.Instance(this.Request).UseDeposit(requestData);
            return Success("ok",rsp);
        }
        
        public async Task<IActionResult> ValidMemberVerifyCode(ValidMemberVerifyCodeRequest requestData)
        {
            var rsp = await MPosService.Instance(this.Request).ValidMemberVerifyCode(requestData);
            return Success("ok", rsp);
        }

        public async Task<IActionResult> VerifyCardPwd(VerifyCardPwdRequest requestData)
        {
            var rsp = await MPosService.Instance(this.Request).VerifyCardPwd(requestData);
            return Success("ok", rsp);
        }

        /// <summary>
        /// VerifyPower is synchronous on the service, so nothing here is awaited. Success still
        /// reports "ok" with a false value when the right is missing.
        /// </summary>
        public async Task<IActionResult> VerifyPower(PosOperateType operateType)
        {
            bool success = MPosService.Instance(this.Request).VerifyPower(operateType);
            return Success("ok", success);
        }
    }
}
