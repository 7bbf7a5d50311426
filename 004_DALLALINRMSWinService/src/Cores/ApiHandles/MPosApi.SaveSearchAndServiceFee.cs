/*
 * HTTP POST endpoints for a mobile POS terminal, covering pre-orders, sales-out records, snack
 * orders, temporary cooking lists, coupon scanning, member lookup and verification, queue-number
 * calls, service fees and grouped dish saves. Every handler works the same way. It gets the
 * MPosService instance for the current Request, awaits one service method, and wraps the outcome
 * in Success with the message "ok". Two saleout handlers differ: they take a compressed body,
 * Zstd-decompress it to JSON text, and deserialize that with Newtonsoft before calling the
 * service. The handlers share no state and need no call order.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// MPos终端点餐/审单/会员/取号相关接口
    /// </summary>
    public partial class MPosApi : BaseApi
    {
        /// <summary>
        /// 保存预点单菜品列表
        /// </summary>
        [Api("DALLALIN.MPOS.SavePreOrderMenu")]
        [HttpPost("/Microsoft/Api/MPos/PosPreorderMenuInfo/Save")]
        public async Task<IActionResult> PosPreorderMenuSave(PosPreorderMenuInfo model)
        {
            // The service call returns nothing that is passed on, so the client only gets the "ok"
            // message once the save has finished.
            await MPosService.Instance(Request).SavePreOrderMenuInfo(model);
            return Success("ok");
        }

        /// <summary>
        /// 保存销售出品单
        /// </summary>
        [Api("DALLALIN.MPOS.SaveSaleout")]
        [HttpPost("/Microsoft/Api/MPos/Sales/Saleout/Save")]
        public async Task<IActionResult> SaveSaleout([FromBody] CompressedDataRequest compressed)
        {
            // The body's data field holds Zstd-encoded text. It must be decompressed before JSON
            // parsing, because the parser cannot read the compressed form.
            var jsonData = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            // Deserialization uses Newtonsoft rather than the framework's model binding, because
            // the binder only sees the compressed wrapper, not this inner request shape.
            var request = JsonConvert.DeserializeObject<SaveSaleoutRequest>(jsonData);
            await MPosService.Instance(Request).SaveSaleout(request);
            return Success("ok");
        }

        /// <summary>
        /// 批量保存销售出品单
        /// </summary>
        [Api("DALLALIN.MPOS.SaveSaleouts")]
        [HttpPost("/Microsoft/Api/MPos/Sales/Saleout/Saves")]
        public async Task<IActionResult> SaveSaleouts([FromBody] CompressedDataRequest compressed)
        {
            // This runs the same decompress-then-parse pipeline as the single saleout save. The
            // only difference is the batch request type and the batch service method.
            var jsonData = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            var request = JsonConvert.DeserializeObject<SaveSaleoutsRequest>(jsonData);
            await MPosService.Instance(Request).SaveSaleouts(request);
            return Success("ok");
        }

        /// <summary>
        /// 保存随口单数据
        /// </summary>
        /// <remarks>
        /// 成功时 data 为 SaveSnackOrderResult。
        /// </remarks>
        [Api("DALLALIN.MPOS.SaveSnackOrder")]
        [HttpPost("/Microsoft/Api/MPos/Sales/SnackOrder/Save")]
        public async Task<IActionResult> SaveSnackOrder(SaveSnackOrderRequest requestData)
        {
            // The service's SaveSnackOrderResult becomes the response data, as the remarks state.
            var result = await MPosService.Instance(Request).SaveSnackOrder(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 保存暂叫清单
        /// </summary>
        /// <remarks>
        /// 成功时 data 为 SaveTempCookingListResult。
        /// </remarks>
        [Api("DALLALIN.MPOS.SaveTempCookingList")]
        [HttpPost("/Microsoft/Api/MPos/Sales/TempCookingList/Save")]
        public async Task<IActionResult> SaveTempCookingList(SaveTempCookingListRequest requestData)
        {
            // The SaveTempCookingListResult is returned as data unchanged.
            var result = await MPosService.Instance(Request).SaveTempCookingList(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 扫码优惠券预处理
        /// </summary>
        [Api("DALLALIN.MPOS.ScanCouponPrepare")]
        [HttpPost("/Microsoft/Api/MPos/Sales/MPosScanCouponPrepare")]
        public async Task<IActionResult> MPosScanCouponPrepare(MPosScanCouponPrepareRequest requestData)
        {
            // Whatever the service prepares for the scanned coupon is returned directly as the
            // response data.
            var result = await MPosService.Instance(Request).MPosScanCouponPrepare(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 根据手机号查询会员
        /// </summary>
        [Api("DALLALIN.MPOS.SearchMemberByMobile")]
        [HttpPost("/Microsoft/Api/MPos/Sales/SearchMemberByMobile")]
        public async Task<IActionResult> SearchMemberByMobile(string mobile)
        {
            // The mobile number arrives as a simple parameter, not inside a request model. The
            // found member, whatever the service returns, becomes the response data.
            var  member = await MPosService.Instance(Request).SearchMemberByMobile(mobile);
            return Success("ok", member);
        }

        /// <summary>
        /// 根据会员查询会员卡
        /// </summary>
        [Api("DALLALIN.MPOS.SearchMemberCard")]
        [HttpPost("/Microsoft/Api/MPos/Sales/SearchMemberCard")]
        public async Task<IActionResult> SearchMemberCard(SearchMemberCardRequest requestData)
        {
            // The member card lookup result is passed through untouched.
            var result = await MPosService.Instance(Request).SearchMemberCard(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 取号通知搜索
        /// </summary>
        [HttpPost("/Microsoft/Api/MPos/MposTakeNumberSearch")]
        public async Task<IActionResult> MposTakeNumberSearch(MposTakeNumberSearchRequest requestData)
        {
            // The search is handled by GetTakeNumberCallList, so the response data is the call
            // list built from the request's criteria.
            var result = await MPosService.Instance(Request).GetTakeNumberCallList(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 发送会员验证码
        /// </summary>
        [Api("DALLALIN.MPOS.SendMemberVerifyCode")]
        [HttpPost("/Microsoft/Api/MPos/Member/SendMemberVerifyCode")]
        public async Task<IActionResult> SendMemberVerifyCode(SendMemberVerifyCodeRequest requestData)
        {
            // The service's result for the verification-code send is returned as data.
            var result = await MPosService.Instance(Request).SendMemberVerifyCode(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 服务费操作
        /// </summary>
        [Api("DALLALIN.MPOS.ServiceFeeOperation")]
        [HttpPost("/Microsoft/Api/MPos/OP1012ServiceFeeOperation")]
        public async Task<IActionResult> ServiceFeeOperation(ServiceFeeOperationRequest requestData)
        {
            // The service-fee operation route maps to CreateOrderServiceFee, and the created fee
            // result is returned as data.
            var result = await MPosService.Instance(Request).CreateOrderServiceFee(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 分项/加单落库（OP1030SetGroupSaveOrderDishRange）
        /// </summary>
        [Api("DALLALIN.MPOS.SetGroupSaveOrderDishRange")]
        [HttpPost("/Microsoft/Api/MPos/OP1030SetGroupSaveOrderDishRange")]
        public async Task<IActionResult> SetGroupSaveOrderDishRange(SetGroupSaveOrderDishRangeRequest requestData)
        {
            // The result of the grouped dish-range save is returned as the response data.
            var result = await MPosService.Instance(Request).SetGroupSaveOrderDishRange(requestData);
            return Success("ok", result);
        }

        /// <summary>
        /// 设置会员已识卡标记
        /// </summary>
        [Api("DALLALIN.MPOS.SetHasMemberChecked")]
        [HttpPost("/Microsoft/Api/MPos/Pos/SetHasMemberChecked")]
        public async Task<IActionResult> SetHasMemberChecked(MPosSetHasMemberCheckedRequest request)
        {
            // Only the "ok" message is sent back after the member-checked flag is set, with no
            // data payload.
            await MPosService.Instance(Request).SetHasMemberChecked(request);
            return Success("ok");
        }
    }
}
