/*
 * Handles the MPos-facing EMenu endpoints: dish configuration, pre-order menus, order submission,
 * temporary add-on lists, base-data sync, payment and member lookups. Each handler gets an
 * EMenuService for the current HTTP request, awaits one service call, and wraps any result in a
 * Success response with the message "ok". Only the two SaveSaleout handlers receive a compressed
 * body, which they Zstd-decompress and JSON-deserialize before calling the service. The other
 * handlers take models that arrive already bound. No handler catches exceptions, so failures in
 * decompression, parsing or the service propagate to the pipeline that invoked the method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

using DALLALIN.RMS.Common;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// 另一套系统-MPos 使用的接口
    /// </summary>
    public partial class EMenuApi : BaseApi
    {
        #region 储存餐厅-菜品配置信息
        /// <summary>
        /// 储存餐厅-菜品配置相关信息
        /// </summary>
        /// <param name="compressed"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SaveSaleout")]
        public async Task<IActionResult> SaveSaleout(CompressedDataRequest compressed)
        {
            // compressed.data must hold Zstd-encoded JSON, so the sender and this handler have to
            // agree on both the encoding and the SaveSaleoutRequest shape.
            string requestJson = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            // Newtonsoft returns null when the text is the JSON literal null, and that null
            // reaches the service unchanged; malformed JSON throws instead.
            var requestData = JsonConvert.DeserializeObject<SaveSaleoutRequest>(requestJson);
            // Awaiting here means the "ok" reply is sent only after the service call finishes
            // without throwing.
            await EMenuService.Instance(this.Request).SaveSaleout(requestData);
            return Success("ok");
        }
        /// <summary>
        /// 储存餐厅-菜品配置相关信息
        /// </summary>
        /// <param name="compressed"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SaveSaleouts")]
        public async Task<IActionResult> SaveSaleouts(CompressedDataRequest compressed)
        {
            // Follows the same decompress-then-deserialize path as SaveSaleout, differing only in
            // the target type and the service method it feeds.
            string requestJson = CompressUtil.UnCompressByZstdEncoding(compressed.data);
            var requestData = JsonConvert.DeserializeObject<SaveSaleoutsRequest>(requestJson);
            await EMenuService.Instance(this.Request).SaveSaleouts(requestData);
            return Success("ok");
        }
        #endregion

        #region 储存提前结单菜单
        /// <summary>
        /// 储存提前结单菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SavePreOrderMenu")]
        public async Task<IActionResult> SavePreOrderMenu(PosPreorderMenuInfo model)
        {
            // Unlike the compressed handlers, the model arrives already bound, and the caller gets
            // back only the message.
            await EMenuService.Instance(this.Request).SavePreOrderMenuInfo(model);
            return Success("ok");
        }
        #endregion

        #region 提交订单
        /// <summary>
        /// 提交订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SubmitOrder")]
        public async Task<IActionResult> SubmitOrder(SubmitOrderRequest requestData)
        {
            // The service result becomes the response payload. Because its type is inferred, a
            // change to the service's return type changes the response body without any edit here.
            var result = await EMenuService.Instance(this.Request).SubmitOrder(requestData);
            return Success("ok", result);
        }
        #endregion

        #region 储存/获取临时加菜清单
        /// <summary>
        /// 储存/获取临时加菜清单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SaveTempCookingList")]
        public async Task<IActionResult> SaveTempCookingList(SaveTempCookingListRequest requestData)
        {
            // The region title covers both storing and fetching the temporary list through this
            // one call, and whatever the service returns goes back to the caller.
            SaveTempCookingListResult result = await EMenuService.Instance(this.Request).SaveTempCookingList(requestData);
            return Success("ok", result);
        }
        #endregion

        #region 同步菜谱相关
        /// <summary>
        /// 同步菜谱列表
        /// 同步菜谱分组列表
        /// 同步餐厅-菜品信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SyncBaseData")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> SyncBaseData(BaseDataCacheSyncRequest requestData)
        {
            // Only this handler carries SkipAuthorize and SkipHandover, so checks that those
            // attributes switch off in the pipeline do not apply to base-data sync.
            BaseDataCacheSyncResult result = await EMenuService.Instance(this.Request).SyncBaseData(requestData);
            return Success("ok", result);
        }
        #endregion

        #region 支付相关
        /// <summary>
        /// 提交支付
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SettlePay")]
        public async Task<IActionResult> SettlePay(MPosSettlePayRequest requestData)
        {
            // The payment outcome from the service is returned as-is inside the Success envelope.
            // The handler adds no checks on the request before forwarding it.
            MPosSettlePayResult result = await EMenuService.Instance(this.Request).SettlePay(requestData);
            return Success("ok", result);
        }
        #endregion

        #region 会员相关
        /// <summary>
        /// 根据手机号，查询会员信息
        /// </summary>
        /// <param name="mobile"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SearchMemberByMobile")]
        public async Task<IActionResult> SearchMemberByMobile(string mobile)
        {
            // The mobile value is forwarded without trimming or format checks, so any
            // normalization must happen in the service.
            MemberResponse result = await EMenuService.Instance(this.Request).SearchMemberByMobile(mobile);
            return Success("ok", result);
        }
        /// <summary>
        /// 查询会员的电子卡信息
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SearchMemberCard")]
        public async Task<IActionResult> SearchMemberCard(SearchMemberCardRequest requestData)
        {
            // The card list is returned as the service builds it, so an empty list reaches the
            // caller as an empty payload rather than as an error.
            List<CardVModel> result = await EMenuService.Instance(this.Request).SearchMemberCard(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// 发送会员验证码
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SendMemberVerifyCode")]
        public async Task<IActionResult> SendMemberVerifyCode(SendMemberVerifyCodeRequest requestData)
        {
            SendMemberVerifyCodeResult result = await EMenuService.Instance(this.Request).SendMemberVerifyCode(requestData);
            return Success("ok", result);
        }
        /// <summary>
        /// 设置已点击会员的标志
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SetHasMemberChecked")]
        public async Task<IActionResult> SetHasMemberChecked(MPosSetHasMemberCheckedRequest requestData)
        {
            // Only a flag is set, so the response carries the message without data.
            await EMenuService.Instance(this.Request).SetHasMemberChecked(requestData);
            return Success("ok");
        }
        /// <summary>
        /// 扫会员码时的准备操作
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ScanCouponPrepare")]
        public async Task<IActionResult> ScanCouponPrepare(MPosScanCouponPrepareRequest requestData)
        {
            // The route name is ScanCouponPrepare while the service method is
            // MPosScanCouponPrepare, so renaming one does not rename the other.
            var result = await EMenuService.Instance(this.Request).MPosScanCouponPrepare(requestData);
            return Success("ok", result);
        }
        #endregion
    }
}
