/*
 * Exposes mobile POS operations for coupons, deposits, members, sold-out counts and test orders as
 * API handlers. Each handler builds a fresh MPosService bound to the current request, awaits one
 * service call, and wraps any result in a Success response with message "ok"; handlers whose
 * service call returns nothing send only the message. No handler catches exceptions, so service
 * failures propagate to the caller.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiHandles;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi:BaseApi
    {
        /// <summary>
        /// Returns the order logic result of paying with a third-party group coupon.
        /// </summary>
        [Api("DALLALIN.MPOS.ThirdGroupCouponVerify")]
        public async Task<IActionResult> ThirdGroupCouponVerify(ThirdGroupCouponVerifyRequest requestData)
        {
            OrderLogicResult rsp = await MPosService.Instance(this.Request).ThirdGroupCouponPay(requestData);
            return Success("ok",rsp);
        }

        [Api("DALLALIN.MPOS.ToggleTestOrder")]
        public async Task<IActionResult> ToggleTestOrder(MPosToggleTestRequest requestData)
        {
            var rsp = await MPosService.Instance(this.Request).MPosToggleTestAsync(requestData);
            return Success("ok",rsp);
        }

        /// <summary>
        /// Transfers a deposit order and returns the service result as data.
        /// </summary>
        [Api("DALLALIN.MPOS.TransferDeposit")]
        public async Task<IActionResult> TransferDeposit(DepositOrderTransferParamModel requestData)
        {
            var rsp = await MPosService.Instance(this.Request).TransferDeposit(requestData);
            return Success("ok",rsp);
        }

        /// <summary>
        /// Only confirms completion; the service call yields no data.
        /// </summary>
        [Api("DALLALIN.MPOS.UpdateHasCheckMustDishStatus")]
        public async Task<IActionResult> UpdateHasCheckMustDishStatus(UpdateHasCheckMustDishStatusRequest requestData)
        {
            await MPosService.Instance(this.Request).UpdateHasCheckMustDishStatus(requestData);
            return Success("ok");
        }

        [Api("DALLALIN.MPOS.UpdateMember")]
        public async Task<IActionResult> UpdateMember(MPosMemberEditRequest request)
        {
            var rsp = await MPosService.Instance(this.Request).UpdateMember(request);
            return Success("ok", rsp);
        }

        [Api("DALLALIN.MPOS.UpdateSaleoutLeftNum")]
        public async Task<IActionResult> UpdateSaleoutLeftNum(CompressedDataRequest compressed)
        {
            // The sold-out update arrives as a Zstd-compressed string in data; it is decompressed
            // to JSON before being deserialized, unlike the other handlers, which bind their
            // request type directly.
            var decompressJson = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            // JSON that is literally null deserializes to a null request, which is passed on
            // unchanged.
            var request = JsonConvert.DeserializeObject<UpdateSaleoutLeftNumRequest>(decompressJson);
            await MPosService.Instance(this.Request).UpdateSaleoutLeftNum(request);
            return Success("ok");
        }

        [Api("DALLALIN.MPOS.UseCoupons")]
        public async Task<IActionResult> UseCoupons(MPosUseCouponsRequest requestData)
        {
            await MPosService.Instance(this.Request).UseCoupons(requestData);
            return Success("ok");
        }

        [Api("DALLALIN.MPOS.UseDeposit")]
        public async Task<IActionResult> UseDeposit(MPosUseDepositRequest requestData)
        {
            OrderLogicResult rsp = await MPosService.Instance(this.Request).UseDeposit(requestData);
            return Success("ok",rsp);
        }
        
        /// <summary>
        /// Handler name and service method differ: this calls ValidVerifyCode.
        /// </summary>
        [Api("DALLALIN.MPOS.ValidMemberVerifyCode")]
        public async Task<IActionResult> ValidMemberVerifyCode(ValidMemberVerifyCodeRequest requestData)
        {
            var rsp = await MPosService.Instance(this.Request).ValidVerifyCode(requestData);
            return Success("ok", rsp);
        }

        /// <summary>
        /// Returns the service's card-password verification result as data.
        /// </summary>
        [Api("DALLALIN.MPOS.VerifyCardPwd")]
        public async Task<IActionResult> VerifyCardPwd(VerifyCardPwdRequest requestData)
        {
            var rsp = await MPosService.Instance(this.Request).VerifyCardPwd(requestData);
            return Success("ok", rsp);
        }

    }
}
